/// <summary>
/// The pieces a lock is built from; the numbers index ElementList._pieces.
/// </summary>
public enum ElementType
{
	Gate,
	Valve,
	Wall
}
