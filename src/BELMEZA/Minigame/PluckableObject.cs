using UnityEngine;

namespace BELMEZA.Minigame
{
	// Something the player pulls off with a drag: pulled past pluckDistance (world units) from where the press began, it is plucked.
	public class PluckableObject : MonoBehaviour
	{
		public delegate void OnPluckedF(PluckableObject plucked);
		public OnPluckedF OnPluckedDelegate;

		[SerializeField] private float pluckDistance = 1f;

		private bool complete;
		private Vector3 pressWorld;

		public bool IsComplete()
		{
			return complete;
		}

		private Vector3 PointerWorld()
		{
			Vector3 p = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			p.z = transform.position.z;
			return p;
		}

		private void OnMouseDown()
		{
			pressWorld = PointerWorld();
		}

		private void OnMouseDrag()
		{
			if (complete || Vector3.Distance(PointerWorld(), pressWorld) < pluckDistance)
				return;
			complete = true;
			if (OnPluckedDelegate != null)
				OnPluckedDelegate(this);
			Observers.minigame.Dispatch(new MinigameObserver.PluckFeather() { feather = this });
		}
	}
}
