/*
 * Forwards drag callbacks and drag-condition queries from this object to components on another
 * GameObject chosen by RegisterDragEventRedirect. Each of the four interfaces is looked up and
 * stored separately, so a target can supply some and leave the rest null, and every method checks
 * only its own reference. With nothing registered, drags do nothing, IsValidDrag returns true and
 * the other queries return false.
 */
using UnityEngine;

public class DragEventListener : MonoBehaviour, IDWDraggable, IDWDragConditionValidDrag, IDWDragConditionEnd, IDWDragConditionCanDrag {

	//References to whatever we want to redirect to
	IDWDraggable redirectDragsTo;
    IDWDragConditionValidDrag redirectValidTo;
	IDWDragConditionEnd redirectShouldEnd;
	IDWDragConditionCanDrag redirectCanDrag;
	

	/// <summary>
	/// Calling this again replaces all four references, and an interface the new object lacks
	/// becomes null instead of keeping the old target.
	/// </summary>
	public void RegisterDragEventRedirect(GameObject _toObject)
	{
		//subscribe as the drag component of this object only redirect drags
		redirectDragsTo = _toObject.GetComponent<IDWDraggable>();
        redirectValidTo = _toObject.GetComponent<IDWDragConditionValidDrag>();
        redirectShouldEnd = _toObject.GetComponent <IDWDragConditionEnd>();
        redirectCanDrag = _toObject.GetComponent<IDWDragConditionCanDrag>();
    }

	public void UnregisterDragEventRedirect()
	{
		redirectDragsTo = null;
		redirectValidTo = null;
		redirectShouldEnd = null;
		redirectCanDrag = null;
	}
    
	public void OnDragBegin(Vector3 _startPos,TouchCamera _dragCamera) 
	{
		if (redirectDragsTo != null) redirectDragsTo.OnDragBegin(_startPos,_dragCamera);
	}

	public void OnDragUpdate(Vector3 _pos)
	{
		if (redirectDragsTo != null) redirectDragsTo.OnDragUpdate(_pos);
	}

	public void OnDragEnd(Vector3 _pos)
	{
		if (redirectDragsTo != null) redirectDragsTo.OnDragEnd(_pos);
	}

    public bool AutoMove()
    {
        if (redirectDragsTo != null) return redirectDragsTo.AutoMove();
        return false;
    }

    public bool IsSlippy()
    {
        if (redirectDragsTo != null) return redirectDragsTo.IsSlippy();
        return false;
    }

    public bool IsValidDrag(Vector3 _pos)
	{
        if (redirectValidTo != null) return redirectValidTo.IsValidDrag(_pos);
        return true;
    }

	public bool ShouldDragEnd()
	{
		if (redirectShouldEnd != null) return redirectShouldEnd.ShouldDragEnd();
		return false;
	}

	public bool CanDrag()
	{
		if (redirectCanDrag != null) return redirectCanDrag.CanDrag();
		return false;
	}
}
