using UnityEngine;

namespace BELMEZA.Minigame
{
	// The alien that pops out of a plucked polyp: it hangs on the finger (through touchCam) while it is down, then
	// floats off and is gone after a few seconds.
	public class ExtractionAlien : MonoBehaviour
	{
		public TouchCamera touchCam;

		[SerializeField] private float floatSpeed = 2f;
		[SerializeField] private float lifeTime = 3f;

		private bool released;

		private void Start() => Destroy(gameObject, lifeTime);

		private void Update()
		{
			released |= !Input.GetMouseButton(0);
			if (released)
				transform.position += Vector3.up * floatSpeed * Time.deltaTime;
			else
			{
				Vector3 p = touchCam.Get3DPos(Input.mousePosition);
				transform.position = new Vector3(p.x, p.y, transform.position.z);
			}
		}
	}
}
