using System;
using UnityEngine;

namespace BELMEZA.Minigame
{
	public enum ClimbingState
	{
		AtTarget,
		Jumping,
	}

	// A climber: jumps straight to the target it is given at its speed, facing away from the trunk, and reports each
	// landing once.
	public class ClimbingCharacter : MonoBehaviour
	{
		public Action OnCharacterLandedDelegate;

		private float speed, trunkX;
		private Vector3 target;

		public ClimbingState ClimbingState { get; private set; }

		public void Init(MinigameOutdoorsClimbing game, float speed, float spawnX)
		{
			this.speed = speed;
			trunkX = spawnX;
			ClimbingState = ClimbingState.AtTarget;
		}

		public void SetTargetLocation(Vector3 target)
		{
			this.target = target;
			ClimbingState = ClimbingState.Jumping;
			Vector3 s = transform.localScale;
			transform.localScale = new Vector3(target.x < trunkX ? -Mathf.Abs(s.x) : Mathf.Abs(s.x), s.y, s.z);
		}

		private void Update()
		{
			if (ClimbingState != ClimbingState.Jumping)
				return;
			transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
			if (transform.position != target)
				return;
			ClimbingState = ClimbingState.AtTarget;
			if (OnCharacterLandedDelegate != null)
				OnCharacterLandedDelegate();
		}
	}
}
