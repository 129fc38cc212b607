using UnityEngine;

namespace BELMEZA.Minigame
{
	// A ring that closes over totalTime, then may be tapped (its collider, through touchCamera) for clickableTime plus
	// extraTime of grace: a tap in that window succeeds, a tap before it fails, no tap times out. It hides once resolved.
	public class KumbayaIndicator : MonoBehaviour
	{
		public delegate void OnIndicatorF(KumbayaIndicator indicator);
		public OnIndicatorF OnSuccessDelegate, OnFailDelegate, OnTimedOutDelegate;
		public TouchCamera touchCamera;

		private float timer, closeTime, endTime;

		public bool IsCountingDown { get; private set; }
		public bool IsClickable => IsCountingDown && timer >= closeTime;

		public void Show(float totalTime, float clickableTime, float extraTime)
		{
			gameObject.SetActive(true);
			timer = 0f;
			closeTime = totalTime;
			endTime = totalTime + clickableTime + extraTime;
			IsCountingDown = true;
		}

		private void Update()
		{
			if (!IsCountingDown)
				return;
			timer += Time.deltaTime;
			if (Input.GetMouseButtonDown(0) && GetComponent<Collider2D>().OverlapPoint(touchCamera.Get3DPos(Input.mousePosition)))
				Resolve(IsClickable ? OnSuccessDelegate : OnFailDelegate);
			else if (timer > endTime)
				Resolve(OnTimedOutDelegate);
		}

		private void Resolve(OnIndicatorF result)
		{
			TapAnimOver();
			if (result != null)
				result(this);
		}

		public void TapAnimOver()
		{
			IsCountingDown = false;
			gameObject.SetActive(false);
		}
	}
}
