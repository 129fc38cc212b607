using UnityEngine;

namespace BELMEZA.Minigame
{
	// A branch of the climbing tree; the character lands on its landing spot.
	public class ClimbingBranch : MonoBehaviour
	{
		[SerializeField] private Transform landing;

		public Vector3 GetTargetLocation() => landing.position;
	}
}
