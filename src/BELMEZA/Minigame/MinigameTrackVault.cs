/*
 * Runs a vault minigame on the timed bar: a single touch decides the game, winning inside the
 * centre window and failing outside it. The goal starts 16 units to the right. During the outro it
 * slides back at 8 units/s, then snaps into place and fires the Success or Fail trigger.
 */
using BELMEZA.Minigame;
using UnityEngine;

namespace BELMEZA.Minigame
{
	public class MinigameTrackVault : MinigameTimedInteractBase
	{
		[SerializeField] private Transform goal;
		[SerializeField] private Animator character;

		private float goalFinalX;
		private float goalMoveSpeed = 8f;

		protected override void InitGame( )
		{
			base.InitGame( );
			goalFinalX = goal.position.x;
			// At 8 units/s this 16-unit offset takes about 2 seconds of outro to close.
			goal.position += Vector3.right * 16f;
		}

		public override void OutroUpdate( )
		{
			base.OutroUpdate();
			if (goal.position.x > goalFinalX) {
				goal.position -= Vector3.right * goalMoveSpeed * Time.deltaTime;
				// The snap removes any overshoot, and after it the outer check fails, so the
				// trigger fires only once.
				if (goal.position.x < goalFinalX) {
					goal.position = new Vector3(goalFinalX, goal.position.y, goal.position.z);

					if (bIsVictory)
					{
						character.SetTrigger("Success");
					} else
                    {
						character.SetTrigger("Fail");
					}
				}
			}
		}

		// Used as an animation event
		public void CharacterFinishedCycle() {
			
		}

		// Temp fix the sound (because this sound was also playing when vault start)
		protected override void ShowOutroDefeat()
        {
			// Both outcomes play the same sound and do not call the base.
			AudioController.Play("Vault_Swipe");
        }

		protected override void ShowOutroVictory() {
			AudioController.Play("Vault_Swipe");
		}

        protected override void OnTouchBar( )
		{
            // Any touch outside the window fails at once, so there is only one attempt.
            if (IsBarInCenter())
            {
                GameSucceeded();
			}
			else {
				GameFailed();
			}
		}
	}
}
