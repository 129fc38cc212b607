using UnityEngine;

namespace BELMEZA.Minigame
{
	// A saucer's tractor beam: its light reaches down from the saucer (this object) halfWidth either side of it, and
	// lifts a cow up to the saucer in BeamTime. Turned off, the light retracts over the drop time.
	public class SpaceAbductionBeam : MonoBehaviour
	{
		[SerializeField] private GameObject beamLight;
		[SerializeField] private float halfWidth = 0.6f;

		private float dropTime;

		public float BeamTime { get; private set; }

		public void Init(float beamTime, float dropTime)
		{
			BeamTime = beamTime;
			this.dropTime = dropTime;
		}

		public void TurnOn() => beamLight.SetActive(true);
		public void TurnOff() => Invoke("Retracted", dropTime);
		private void Retracted() => beamLight.SetActive(false);

		public bool Holds(Vector3 point) => Mathf.Abs(point.x - transform.position.x) <= halfWidth;
	}
}
