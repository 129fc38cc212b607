using UnityEngine;

namespace BELMEZA.Minigame
{
	// A feather of the dancer's costume, plucked by a drag (through TouchCamera) of pluckDistance from where it was
	// pressed; a plucked feather is complete and gone.
	public class SambaFeather : MonoBehaviour, IDWDraggable, IDWDragConditionCanDrag
	{
		[SerializeField] private float pluckDistance = 1f;

		private bool complete;
		private Vector3 pressedAt;

		public bool IsComplete() => complete;
		public bool CanDrag() => !complete;

		public void OnDragBegin(Vector3 startPos, TouchCamera dragCamera) => pressedAt = startPos;

		public void OnDragUpdate(Vector3 pos)
		{
			if (complete || Vector3.Distance(pos, pressedAt) < pluckDistance)
				return;
			complete = true;
			gameObject.SetActive(false);
		}

		public void OnDragEnd(Vector3 pos) { }
		public bool AutoMove() => false;
		public bool IsSlippy() => false;
	}
}
