using UnityEngine;

// What a TouchCamera drags: the object's drag callbacks and the conditions it may answer (DragEventListener relays them).
public interface IDWDraggable
{
	void OnDragBegin(Vector3 _startPos, TouchCamera _dragCamera);
	void OnDragUpdate(Vector3 _pos);
	void OnDragEnd(Vector3 _pos);
	bool AutoMove();
	bool IsSlippy();
}

public interface IDWDragConditionValidDrag
{
	bool IsValidDrag(Vector3 _pos);
}

public interface IDWDragConditionEnd
{
	bool ShouldDragEnd();
}

public interface IDWDragConditionCanDrag
{
	bool CanDrag();
}
