using SwissArmyKnife;

/// <summary>
/// Holds a piece while it is dragged.
/// </summary>
public class DraggingCanvas : Singleton<DraggingCanvas>
{
}
