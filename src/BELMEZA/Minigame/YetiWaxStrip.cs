using UnityEngine;

namespace BELMEZA.Minigame
{
	// A wax strip on the yeti: dragged ripDistance away from where it sticks, it comes off and is gone; let go sooner,
	// it sticks back in place.
	public class YetiWaxStrip : DraggableObject
	{
		[SerializeField] private float ripDistance = 1.5f;

		private Vector3 home;
		private bool ripped;

		public bool IsComplete() => ripped;

		protected override void OnMouseDown()
		{
			home = transform.position;
			base.OnMouseDown();
		}

		protected override void OnMouseDrag()
		{
			base.OnMouseDrag();
			if (ripped || Vector3.Distance(transform.position, home) < ripDistance)
				return;
			ripped = true;
			gameObject.SetActive(false);
		}

		private void OnMouseUp()
		{
			if (!ripped)
				transform.position = home;
		}
	}
}
