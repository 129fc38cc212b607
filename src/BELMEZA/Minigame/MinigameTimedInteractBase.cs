/*
 * Runs a timing-bar minigame. The marker time sweeps from 0 up to barTime and back down, over and
 * over. When the configured gesture is detected, the subclass decides the outcome in OnTouchBar,
 * usually through IsBarInCenter. Total game time is set to fit floor(2 × counts) sweeps.
 */
using BELMEZA.Minigame;
using UnityEngine;
using UnityEngine.UI;

namespace BELMEZA.Minigame
{
	public abstract class MinigameTimedInteractBase : MiniGame
	{
		[SerializeField] private Utility.ScaledFloat barTime;
		[SerializeField] private Utility.ScaledFloat innerBarTime;
		[SerializeField] private Utility.ScaledFloat numBarCounts;

		[SerializeField] private Slider progressBar;
		[SerializeField] private Image innerBarImage;

		[SerializeField] private GestureTypes interactType;

		private float currentBarTime;
		private bool movingUp = true;

		protected override void InitGame( )
		{
			base.InitGame( );
			barTime.UpdateScaling( GameStateManager.Instance.Difficulty );
			innerBarTime.UpdateScaling( GameStateManager.Instance.Difficulty );
			numBarCounts.UpdateScaling( GameStateManager.Instance.Difficulty );

			// The inner zone is scaled by innerBarTime/barTime so it matches the window that
			// IsBarInCenter tests; a 2 s bar with a 0.5 s window gives a quarter of the width.
			innerBarImage.rectTransform.localScale = new Vector2( innerBarImage.rectTransform.localScale.x * innerBarTime.CurrentVal / barTime.CurrentVal, 1 );
			// With barTime 1.5 and counts 2.3, floor(4.6) = 4 sweeps, so the game lasts 6 s.
			TotalGameTime.fromVal = TotalGameTime.toVal = barTime.CurrentVal * Mathf.Floor( numBarCounts.CurrentVal * 2 );
		}

		protected override void StartGame( )
		{
			base.StartGame( );
			currentBarTime = 0;
			TouchGestures.instance.ResetGestures( );
		}

		public override void UpdateGamePlay( )
		{
			base.UpdateGamePlay( );
			UpdateBar( );

			// Gestures are polled every frame, and a single matching gesture calls OnTouchBar.
			if( TouchGestures.instance.UpdateGestures( ) == interactType )
				OnTouchBar( );
		}

		/// <summary>
		/// This is an open window around half the sweep; with bar 2 and inner 0.5 it is true for
		/// 0.75 &lt; t &lt; 1.25.
		/// </summary>
		protected bool IsBarInCenter( ) => currentBarTime > barTime.CurrentVal / 2f - innerBarTime.CurrentVal / 2f && currentBarTime < barTime.CurrentVal / 2f + innerBarTime.CurrentVal / 2f;

		private void UpdateBar( )
		{
			//move bar up and down
			if( movingUp )
			{
				// Direction flips only at the bounds, and the value is not clamped, so for one
				// frame it can sit slightly past barTime or below 0.
				currentBarTime += Time.deltaTime;
				if( currentBarTime >= barTime.CurrentVal )
					movingUp = false;
			}
			else
			{
				currentBarTime -= Time.deltaTime;
				if( currentBarTime <= 0 )
					movingUp = true;
			}

			// Normalised to 0..1 for the slider.
			progressBar.value = currentBarTime / barTime.CurrentVal;
		}

		//subclasses
		protected abstract void OnTouchBar( );
	}
}
