using UnityEngine;

namespace BELMEZA.Minigame
{
	// Something the player drags with a finger: from a press on its collider it follows the pointer in the main
	// camera's plane, along the axes marked 1.
	public class DraggableObject : MonoBehaviour
	{
		[SerializeField] private Vector3 axes = Vector3.one;

		private Vector3 grab;

		private static Vector3 PointerWorld() => Camera.main.ScreenToWorldPoint(Input.mousePosition);

		protected virtual void OnMouseDown()
		{
			grab = transform.position - PointerWorld();
		}

		protected virtual void OnMouseDrag()
		{
			Vector3 position = transform.position;
			transform.position = position + Vector3.Scale(PointerWorld() + grab - position, axes);
		}
	}
}
