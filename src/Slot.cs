using UnityEngine;

/// <summary>
/// A place of the lock that holds at most one piece. While a piece is dragged over it, it shows
/// where the piece would land.
/// </summary>
public class Slot : MonoBehaviour
{
	public BuildingDragger _piece;
	public GameObject _highlight;

	public void OnDragObjectIn(ElementType type)
	{
		_highlight.SetActive(true);
	}

	public void OnDragObjectOut()
	{
		_highlight.SetActive(false);
	}

	/// <summary>
	/// Takes a new piece of the dropped type, in place of the one it held.
	/// </summary>
	public void OnDropObject(ElementType type)
	{
		OnDragObjectOut();
		if (_piece)
		{
			Destroy(_piece.gameObject);
		}

		GameObject piece = Instantiate(FindObjectOfType<ElementList>()._pieces[(int) type]);
		piece.transform.SetParent(transform);
		piece.transform.localPosition = Vector3.zero;
		_piece = piece.GetComponent<BuildingDragger>();
		_piece.slot = this;
	}

	public void OnPullObject()
	{
		Destroy(_piece.gameObject);
		_piece = null;
	}
}
