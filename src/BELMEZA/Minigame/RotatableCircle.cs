using System;
using UnityEngine;

namespace BELMEZA.Minigame
{
	// A wheel turned by dragging round its centre: a press on its collider takes hold, and each drag step turns it by
	// the pointer's change of angle about the centre (counter-clockwise positive) and reports that angle. Steps the
	// direction does not allow (any while Stuck, clockwise ones when CCW) and steps once it is complete turn nothing.
	public class RotatableCircle : MonoBehaviour
	{
		public enum RotateDirection { Both, CCW, Stuck }

		public Action<float> OnRotatedDelegate;
		public RotateDirection RotationDir { get; set; }

		private bool complete;
		private float lastAngle;

		public void Complete()
		{
			complete = true;
		}

		public bool Allows(float degrees)
		{
			return !complete && degrees != 0f && (RotationDir == RotateDirection.Both || RotationDir == RotateDirection.CCW && degrees > 0f);
		}

		private void OnMouseDown()
		{
			lastAngle = PointerAngle();
		}

		private void OnMouseDrag()
		{
			float angle = PointerAngle();
			float degrees = Mathf.DeltaAngle(lastAngle, angle);
			lastAngle = angle;
			if (!Allows(degrees))
				return;
			transform.Rotate(0f, 0f, degrees);
			if (OnRotatedDelegate != null)
				OnRotatedDelegate(degrees);
		}

		private float PointerAngle()
		{
			Vector3 offset = Camera.main.ScreenToWorldPoint(Input.mousePosition) - transform.position;
			return Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg;
		}
	}
}
