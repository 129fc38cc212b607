using UnityEngine;

namespace BELMEZA.Minigame
{
	// The marshmallow on its stick, turning at SpinSpeed degrees a second.
	public class Marshmallow : MonoBehaviour
	{
		[SerializeField] private float spinSpeed = 90f;

		public float SpinSpeed
		{
			get { return spinSpeed; }
			set { spinSpeed = value; }
		}

		private void Update()
		{
			transform.Rotate(Vector3.forward, spinSpeed * Time.deltaTime);
		}
	}
}
