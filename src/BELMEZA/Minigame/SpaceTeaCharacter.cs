/*
 * Each frame the bean's velocity grows by acceleration·deltaTime toward the target, capped at
 * maxVelocity, and it moves by that velocity; the velocity carries over, so it can coast past the
 * target and swing back.
 */
using UnityEngine;

namespace BELMEZA.Minigame
{
	// The bean, floating after the tea (its target) with its acceleration, speed capped.
	public class SpaceTeaCharacter : MonoBehaviour
	{
		private float acceleration, maxVelocity;
		private Transform target;
		private Vector3 velocity;

		public void Init(float acceleration, float maxVelocity, Transform target)
		{
			this.acceleration = acceleration;
			this.maxVelocity = maxVelocity;
			this.target = target;
		}

		private void Update()
		{
			// Until Init gives a target, Update does nothing.
			if (!target)
				return;
			Vector3 dir = target.position - transform.position;
			// Ignoring z keeps the pull on screen; at the target itself the normalized direction
			// is zero, so no pull is added.
			dir.z = 0f;
			velocity = Vector3.ClampMagnitude(velocity + dir.normalized * acceleration * Time.deltaTime, maxVelocity);
			transform.position += velocity * Time.deltaTime;
		}
	}
}
