/*
 * Runs a steadiness game that records the y accelerometer reading at StartGame as a baseline and
 * measures each frame's deviation from it. Deviation bands pick one of three wobble states, which
 * set the animator's Wobble integer and choose the single nervous audio loop that plays. A
 * deviation above maxWobble fails, surviving to time-up wins, and all three loops are stopped on
 * success or failure.
 */
using UnityEngine;
using BELMEZA.Utility;

namespace BELMEZA.Minigame
{
    public class MiniGameMedievalBlackSmithery : MiniGame
    {
        [Header("Blacksmithery")]
        [SerializeField] Animator characterAnim;
        /// <summary>
        /// Names passed to AudioController to play and stop the three nervous loops.
        /// </summary>
        [SerializeField] private string audioNervousState1 = "BlindBlacksmithery_SFX_Gameplay_Nervous Bones_LOOP_1Low";
        [SerializeField] private string audioNervousState2 = "BlindBlacksmithery_SFX_Gameplay_Nervous Bones_LOOP_2Medium";
        [SerializeField] private string audioNervousState3 = "BlindBlacksmithery_SFX_Gameplay_Nervous Bones_LOOP_3High";
        [SerializeField] ScaledFloat maxWobble;

        /// <summary>
        /// Cast to int for the animator, so State1–State3 become 0–2.
        /// </summary>
        enum WobbleState
        {
            State1, State2, State3
        }

        float currentWobble;
        /// <summary>
        /// Set only in StartGame, so whatever angle the phone is held at the start counts as
        /// steady.
        /// </summary>
        float initialAccel;

        WobbleState wobbleState = WobbleState.State1;

        protected override void InitGame()
        {
            base.InitGame();

            wobbleState = WobbleState.State1;

            maxWobble.UpdateScaling(GameStateManager.Instance.Difficulty);
        }

        protected override void StartGame()
        {
            base.StartGame();
            initialAccel = Input.acceleration.y;
        }

        public override void UpdateGamePlay()
        {
            base.UpdateGamePlay();

            // Example with maxWobble 0.4: under 0.1 is State1, 0.1–0.25 State2, anything else
            // State3, and failure only above 0.4, so a deviation of 0.3 plays the high loop
            // without failing.
            currentWobble = Mathf.Abs(initialAccel - Input.acceleration.y);

            if(currentWobble < maxWobble.CurrentVal / 4)
            {
                wobbleState = WobbleState.State1;

                // Checking IsPlaying keeps the loop from restarting each frame, and the other two
                // are stopped so only one plays.
                if (!AudioController.IsPlaying(audioNervousState1))
                    AudioController.Play(audioNervousState1);

                AudioController.Stop(audioNervousState2);
                AudioController.Stop(audioNervousState3);
            }
            else if (currentWobble > maxWobble.CurrentVal / 4 && currentWobble < (maxWobble.CurrentVal / 4) * 2.5f)
            {
                wobbleState = WobbleState.State2;
                
                if (!AudioController.IsPlaying(audioNervousState2))
                    AudioController.Play(audioNervousState2);

                 AudioController.Stop(audioNervousState1);
                 AudioController.Stop(audioNervousState3);
            }
            else
            {
                wobbleState = WobbleState.State3;
                
                if (!AudioController.IsPlaying(audioNervousState3))
                    AudioController.Play(audioNervousState3);

                AudioController.Stop(audioNervousState1);
                AudioController.Stop(audioNervousState2);
            }

            characterAnim.SetInteger("Wobble", (int)wobbleState);

            // Tested after the state and audio update, so the failing frame still shows State3.
            if(currentWobble > maxWobble.CurrentVal)
            {
                GameFailed();
            }
        }

        protected override void GameSucceeded()
        {
            base.GameSucceeded();

            // Called after the base handler so no nervous loop outlives the game.
            AudioController.Stop(audioNervousState1);
            AudioController.Stop(audioNervousState2);
            AudioController.Stop(audioNervousState3);
        }

        protected override void GameFailed()
        {
            base.GameFailed();

            AudioController.Stop(audioNervousState1);
            AudioController.Stop(audioNervousState2);
            AudioController.Stop(audioNervousState3);
        }

        protected override bool TimeUpWasGameWon()
        {
            return true;
        }

        public override int GetScore()
        {
            return this.bIsVictory ? this.GetDefaultScore() : 0;
        }
    }
}
