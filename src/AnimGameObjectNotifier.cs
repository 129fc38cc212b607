/*
 * Deactivates the GameObject carrying this component when DisableGameObject is called.
 */
using UnityEngine;

public class AnimGameObjectNotifier : MonoBehaviour {
	public void DisableGameObject() {
		gameObject.SetActive(false);
	}
}
