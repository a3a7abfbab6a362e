/// <summary>
/// The numbers index CodeInterpreter._settingsPerState.
/// </summary>
public enum ProgramState
{
	Editing,
	Running,
	Finished,
	Error
}
