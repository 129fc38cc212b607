using UnityEngine;

namespace BELMEZA.Minigame
{
	// Moves its object every frame at MoveSpeed (units a second) along a fixed direction.
	public class ConstantMove : MonoBehaviour
	{
		[SerializeField] private Vector3 direction = Vector3.up;

		public float MoveSpeed { get; set; }

		private void Update()
		{
			transform.position += direction * (MoveSpeed * Time.deltaTime);
		}
	}
}
