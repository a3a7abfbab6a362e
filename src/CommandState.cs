/// <summary>
/// Where a command block is; a block in the bag starts with the default value.
/// </summary>
public enum CommandState
{
	InBag,
	Dragged,
	InProgram
}
