using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace BELMEZA.Minigame
{
	/// <summary>
	/// The game fails on the first bean that steps forward to step 3 or beyond. Time-up wins.
	/// </summary>
	public class MinigameTrainSafetyStayingBehind : MiniGame
	{
		[SerializeField] private StayingBehindBean[] beans;
		[SerializeField] private Utility.ScaledFloat initialIdleDelayMin;
		[SerializeField] private Utility.ScaledFloat idleDelayMin;
		[SerializeField] private Utility.ScaledFloat initialIdleDelayMax;
		[SerializeField] private Utility.ScaledFloat idleDelayMax;
		[SerializeField] private Utility.ScaledFloat animSpeed;
		[SerializeField] private Animator trainAnimator;
		[SerializeField] GameObject bloodSplat;
		private StayingBehindBean failedBean = null;

		protected override void InitGame()
		{
			base.InitGame();

			//Initialize
			bloodSplat.SetActive(false);

			initialIdleDelayMin.UpdateScaling( GameStateManager.Instance.Difficulty );
			idleDelayMin.UpdateScaling( GameStateManager.Instance.Difficulty );

			initialIdleDelayMax.UpdateScaling( GameStateManager.Instance.Difficulty );
			idleDelayMax.UpdateScaling( GameStateManager.Instance.Difficulty );

			animSpeed.UpdateScaling( GameStateManager.Instance.Difficulty ) ;

			foreach( StayingBehindBean bean in beans )
			{
				bean.Init( new Vector2( initialIdleDelayMin.CurrentVal, initialIdleDelayMax.CurrentVal), new Vector2( idleDelayMin.CurrentVal, idleDelayMax.CurrentVal) );
				bean.animator.speed  = animSpeed.CurrentVal;
				// Each handler passes its own bean, so the callbacks can tell which bean moved.
				bean.onStepBegin    += (currentStep, forward) => OnStepBegin( bean, currentStep, forward );
				bean.onStepComplete += (currentStep, forward) => OnStepComplete( bean, currentStep, forward );
			}

		}

		private void OnStepBegin(StayingBehindBean stepBean, int currentStep, bool forward)
		{
			// After one bean has failed, later steps are ignored, so only the first offender
			// counts.
			if( failedBean != null )
			{
				return;
			}

			if( forward && currentStep >= 3 )
			{
				//YOU FAILED GREAT SIR
				failedBean = stepBean;
				failedBean.disableInput = true;
				GameFailed();

				foreach( StayingBehindBean bean in beans )
				{
					if( bean == stepBean )
					{
						continue;
					}


					// Other beans freeze at once. The failing bean keeps moving so its current
					// step can complete and trigger the train in OnStepComplete.
					bean.disableMovement = true;
				}
			}
		}

		private void OnStepComplete(StayingBehindBean stepBean, int currentStep, bool forward)
		{
			if( failedBean == stepBean )
			{
				// The failing bean stops only once its step has finished, and then the train
				// arrives.
				failedBean.disableMovement = true;
				trainAnimator.SetTrigger("Train");
			}
		}

		protected override bool TimeUpWasGameWon()
		{
			return true;
		}

		public void ShowDeathAnim(string beanName)
		{
			foreach( StayingBehindBean bean in beans )
			{
				// Only the bean that failed plays the death animation, even if other names match.
				if (bean.beanName == beanName && failedBean == bean) {
					failedBean.animator.SetTrigger ("Death");
					StartCoroutine (ShowBloodSplat());
				}
			}
		}

		public void ShowDeathIdleAnims()
		{
			// Trigger the idle anim because the animation gets queued up until the idle time limit is reached.
			failedBean.animator.SetTrigger("DeathIdle");
		}

		IEnumerator ShowBloodSplat()
		{
			//To address an issue where the particle would show up for an instant in the previous spot and then be corrected. We call this code twice. One to get out the possible bug. The second that makes sure it is in the right place based on the previous location. 
			if (failedBean.bloodPool != null) {
				failedBean.bloodPool.SetActive (true);
			}
				
			bloodSplat.SetActive (true);
			bloodSplat.transform.position = new Vector3(1000, 0 ,0);

			yield return null;

			bloodSplat.transform.position  = failedBean.touchableObject.transform.position;
		}
	}
}
