using UnityEngine;

/// <summary>
/// The list of pieces the pupil builds the lock with; pieces can be moved while it is shown.
/// </summary>
public class ElementList : MonoBehaviour
{
	/// <summary>
	/// The piece each ElementType is made from, in the order of the enum.
	/// </summary>
	public GameObject[] _pieces;

	public static bool isBuilding
	{
		get { return FindObjectOfType<ElementList>() != null; }
	}
}
