using UnityEngine;

// The touch input of the camera it sits on: taps on world objects (TouchableObject) go through only while it is
// enabled, so disabling it (OverworldLogic.TryBlockInput) makes the map untappable.
// It also drags: a press on a 2D collider whose object is IDWDraggable (and allows it: CanDrag, IsValidDrag) begins a
// drag; the object hears each move on the play plane (z = 0) and the end (release, ShouldDragEnd or EndCurrentDrag).
// An AutoMove object is carried by the finger.
public class TouchCamera : MonoBehaviour
{
	private IDWDraggable drag;
	private Transform dragged;
	private Vector3 grabOffset;

	public Vector3 Get3DPos(Vector3 screenPos)
	{
		Ray ray = GetComponent<Camera>().ScreenPointToRay(screenPos);
		return Mathf.Abs(ray.direction.z) < 1e-6f ? ray.origin : ray.origin - ray.direction * (ray.origin.z / ray.direction.z);
	}

	private void Update()
	{
		Vector3 pos = Get3DPos(Input.mousePosition);
		if (Input.GetMouseButtonDown(0) && drag == null && !ExtensionMethods.IsOverUI())
			BeginDrag(pos);
		else if (drag != null && Input.GetMouseButton(0))
		{
			if (drag.AutoMove())
				dragged.position = pos + grabOffset;
			drag.OnDragUpdate(pos);
			if (drag is IDWDragConditionEnd end && end.ShouldDragEnd())
				EndCurrentDrag();
		}
		if (Input.GetMouseButtonUp(0))
			EndCurrentDrag();
	}

	private void BeginDrag(Vector3 pos)
	{
		foreach (Collider2D c in FindObjectsOfType<Collider2D>())
		{
			IDWDraggable d = c.isActiveAndEnabled && c.OverlapPoint(pos) ? c.GetComponent<IDWDraggable>() : null;
			if (d == null || d is IDWDragConditionCanDrag can && !can.CanDrag() || d is IDWDragConditionValidDrag valid && !valid.IsValidDrag(pos))
				continue;
			drag = d;
			dragged = c.transform;
			grabOffset = dragged.position - pos;
			d.OnDragBegin(pos, this);
			return;
		}
	}

	public void EndCurrentDrag()
	{
		IDWDraggable d = drag;
		drag = null;
		if (d != null)
			d.OnDragEnd(Get3DPos(Input.mousePosition));
	}

	private void OnDisable()
	{
		EndCurrentDrag();
	}
}
