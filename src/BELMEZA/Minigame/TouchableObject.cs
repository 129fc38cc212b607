using UnityEngine;

namespace BELMEZA.Minigame
{
	// An object tapped through its collider: a press and release on it (OnMouseUpAsButton) calls OnInteract while it is
	// Interactable, the main camera's TouchCamera (if it has one) is enabled and no UI is under the pointer.
	public class TouchableObject : MonoBehaviour
	{
		[SerializeField] private bool interactable = true;

		public bool Interactable
		{
			get { return interactable; }
			set { interactable = value; }
		}

		protected virtual void Awake()
		{
		}

		protected virtual void OnInteract()
		{
		}

		// The interaction, at once and without the tap's conditions.
		public void ForceInteract()
		{
			OnInteract();
		}

		private void OnMouseUpAsButton()
		{
			Camera cam = Camera.main;
			TouchCamera touch = cam != null ? cam.GetComponent<TouchCamera>() : null;
			if (interactable && (touch == null || touch.enabled) && !ExtensionMethods.IsOverUI())
				OnInteract();
		}
	}
}
