using System;
using UnityEngine;

namespace BELMEZA.Minigame
{
	// A bean on the platform. After a random idle it steps forward, towards the platform's edge, one step at a time,
	// idling between steps; a press on it (its touchableObject collider) sends it a step back. A step takes stepTime at
	// the animator's speed. onStepBegin and onStepComplete report the step moved to and whether it was forward.
	// disableMovement freezes it where it is; disableInput ignores presses.
	public class StayingBehindBean : MonoBehaviour
	{
		public Animator animator;
		public string beanName;
		public GameObject bloodPool;
		public Collider2D touchableObject;
		public bool disableInput;
		public bool disableMovement;
		public Action<int, bool> onStepBegin;
		public Action<int, bool> onStepComplete;

		[SerializeField] private Vector3 stepOffset = new Vector3(0f, -1f, 0f);
		[SerializeField] private float stepTime = 0.4f;

		private Vector2 idleDelayRange;
		private Vector3 home;
		private float idleLeft;
		private float at;
		private int step;
		private bool forward;

		public void Init(Vector2 initialIdleDelayRange, Vector2 idleDelayRange)
		{
			this.idleDelayRange = idleDelayRange;
			idleLeft = UnityEngine.Random.Range(initialIdleDelayRange.x, initialIdleDelayRange.y);
			home = transform.localPosition;
			at = step = 0;
		}

		private void Update()
		{
			if (disableMovement)
				return;
			if (at != step)
			{
				at = Mathf.MoveTowards(at, step, Time.deltaTime * animator.speed / stepTime);
				transform.localPosition = home + stepOffset * at;
				if (at == step)
				{
					idleLeft = UnityEngine.Random.Range(idleDelayRange.x, idleDelayRange.y);
					if (onStepComplete != null)
						onStepComplete(step, forward);
				}
			}
			else if ((idleLeft -= Time.deltaTime) <= 0f)
				BeginStep(step + 1, true);
		}

		private void OnMouseDown()
		{
			if (!disableInput && !disableMovement && step > 0)
				BeginStep(step - 1, false);
		}

		private void BeginStep(int to, bool isForward)
		{
			step = to;
			forward = isForward;
			animator.SetTrigger(isForward ? "StepForward" : "StepBack");
			if (onStepBegin != null)
				onStepBegin(step, isForward);
		}
	}
}
