/// <summary>
/// What the pupil wrote, kept for the report.
/// </summary>
public static class Register
{
	public static string _pupilComent;
}
