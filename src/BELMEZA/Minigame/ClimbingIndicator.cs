using System;
using UnityEngine;

namespace BELMEZA.Minigame
{
	// The node to tap next: shown, a tap on its collider (through touchCamera) hides it and reports the click.
	public class ClimbingIndicator : MonoBehaviour
	{
		public Action OnClickedDelegate;
		public TouchCamera touchCamera;

		public void Show() => gameObject.SetActive(true);
		public void Hide() => gameObject.SetActive(false);

		private void Update()
		{
			if (Input.GetMouseButtonDown(0) && GetComponent<Collider2D>().OverlapPoint(touchCamera.Get3DPos(Input.mousePosition)))
			{
				Hide();
				if (OnClickedDelegate != null)
					OnClickedDelegate();
			}
		}
	}
}
