/*
 * Runs a tap-to-fill minigame: each click that is not over UI adds a fixed gain to a progress
 * value, and every other frame drains it at a difficulty-scaled friction rate. The game is won
 * once progress goes past 1. Each frame the value is copied to a slider and to the Animator float
 * "Progress". Two thresholds split the range into three bands, and a sound plays whenever progress
 * crosses from one band into another, found by comparing this frame's value with the last. Running
 * out of time counts as a loss.
 */
using System;
using BELMEZA.Minigame;
using UnityEngine;
using UnityEngine.UI;

namespace BELMEZA.Minigame
{
    public class MiniGameTapBase : MiniGame
    {
        protected enum AnimStates
        {
            Idle = 0,
            State1 = 1,
            State2 = 2,
            State3 = 3,
        }

        [Header("Hierarchy")]
		[SerializeField] protected Animator charAnim;
		[SerializeField] private Utility.ScaledFloat friction;
		[SerializeField] private Slider tapProgressBar;

		[Header("Gameplay")]
		[SerializeField] private float barGainPerTap = 0.05f;

        protected float progress;
		protected AnimStates animState;

        [SerializeField]
        public string progressAudio1;
        public float progressAudioFloat1 = 0.33f;
        public string progressAudio2;
        public float progressAudioFloat2 = 0.7f;
        public string progressAudio3;
        private float previousProgress = 0;

        protected override void InitGame( )
        {
			base.InitGame( );
			// Resets both the logic value and the slider, so a new round starts empty.
			progress = tapProgressBar.value = 0;

			//attempt to set idle anim
			if( charAnim != null )
				charAnim.SetFloat( "Progress", progress );
		}

		protected override void StartGame( )
		{
			base.StartGame( );
			// Friction is rescaled when play starts, so the drain rate follows the current
			// difficulty.
			friction.UpdateScaling( GameStateManager.Instance.Difficulty );
		}

		public override void UpdateGamePlay( )
		{
			base.UpdateGamePlay( );

			if( Input.GetMouseButtonDown( 0 ) && !ExtensionMethods.IsOverUI( ) )
			{
				// There is no clamp on this branch, so progress can pass 1, and the strict > 1
				// test relies on that; with the default gain of 0.05 it takes more than 20 net
				// taps from zero, because frames without a tap drain in between.
				progress += barGainPerTap;
				if( progress > 1f )
					GameSucceeded( );
			}
			else
			{
				// Drain applies only on frames with no new tap, and the clamp keeps the value in
				// 0..1; for example, friction 0.5 at 60 fps removes about 0.0083 per frame.
				progress = Mathf.Clamp( progress - friction.CurrentVal * Time.deltaTime, 0, 1 );
			}

			tapProgressBar.value = progress;

			//attempt to set anim based on progress
			if( charAnim != null )
				charAnim.SetFloat( "Progress", progress );

            // Falling to or below the first threshold (default 0.33) from above it plays the first
            // sound once.
            if (progress <= progressAudioFloat1 && previousProgress > progressAudioFloat1) {
                AudioController.Play(progressAudio1);
            }

            // Play the fast fillings sound when entering the middle range
            if (progress >= progressAudioFloat1 && progress <= progressAudioFloat2) {
                // The middle sound plays only on the frame progress enters [0.33, 0.7] from either
                // side, not on every frame it stays there.
                if (previousProgress < progressAudioFloat1 || previousProgress > progressAudioFloat2) {
                    AudioController.Play(progressAudio2);
                }
            }

            // Rising to or past the second threshold (default 0.7) from below it plays the third
            // sound once per crossing.
            if (progress >= progressAudioFloat2 && previousProgress < progressAudioFloat2) {
                AudioController.Play(progressAudio3);
            }

            // Keeping the last value is what makes all three checks fire on crossings only.
            previousProgress = progress;
        }

		/// <summary>
		/// Time running out is a loss.
		/// </summary>
		protected override bool TimeUpWasGameWon( ) => false;

    }
}
