/*
 * Lets the player drag a placed building element between slots with the mouse, but only while
 * ElementList.isBuilding is true. On press the object is moved under the dragging canvas and
 * enlarged. While dragging, it follows the cursor at a fixed distance from the camera and tells
 * each slot as the cursor enters or leaves it. On release it drops into a different slot, is
 * removed when over the bin, or else returns to its original parent, position and scale, with the
 * static previousSlot tracking the hovered slot across all three handlers.
 */
using UnityEngine;
using SwissArmyKnife;

public class BuildingDragger : MonoBehaviour
{
    public LayerMask slotLayer;
    const float CAMERA_DISTANCE = 1f;
    const float SCALE_MULTIPLIER = 2f;
    public ElementType type;


    private Slot _slot;
    public Slot slot
    {
        set { _slot = value; }
    }

    private Vector3 _originPos, _offset;
    private static Slot previousSlot;
    private Transform _originParent;

    public void OnMouseDown()
    {
        if (!ElementList.isBuilding)
            return;

        _originParent = transform.parent;

        transform.SetParent(DraggingCanvas.Instance.transform);

        transform.localScale = Vector3.one * SCALE_MULTIPLIER;

        _originPos = transform.position;

        Vector3 center = gameObject.GetComponentInChildren<MeshRenderer>().bounds.center;

        _offset = _originPos - center;

        previousSlot = _slot;
        previousSlot.OnDragObjectIn(type);

    }

    public void OnMouseDrag()
    {
        if (!ElementList.isBuilding)
            return;

        // The ray point one unit from the camera plus _offset, which is pivot minus mesh centre,
        // keeps the mesh centre under the cursor.
        transform.position = Camera.main.ScreenPointToRay(Input.mousePosition).GetPoint(CAMERA_DISTANCE) + _offset;

        Slot currentSlot = Finder.GetComponentUnderMouse<Slot>(slotLayer);
        if (currentSlot != previousSlot)
        {
            if (previousSlot)
                previousSlot.OnDragObjectOut();

            if (currentSlot)
                currentSlot.OnDragObjectIn(type);

            previousSlot = currentSlot;
        }
    }

    public void OnMouseUp()
    {
        if (!ElementList.isBuilding)
            return;


        if (previousSlot)
        {
            if (previousSlot != _slot)
            {
                previousSlot.OnDropObject(type);
                _slot.OnPullObject();
                return;
            }
            else
            {
                previousSlot.OnDragObjectOut();
            }
        }

        if (Bin.Instance.cursorIsOnBin)
        {
            _slot.OnPullObject();
            return;
        }

        transform.SetParent(_originParent);
        transform.position = _originPos;
        transform.localScale = Vector3.one;
    }
}
