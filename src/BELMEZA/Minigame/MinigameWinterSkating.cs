/*
 * Runs a jump-timing game in which a crack slides from crackStartX toward crackEndX along local x,
 * and overlapping the collide band while the character is collidable fails the game. A tap fires
 * the Jump trigger; the public callbacks, which this class never calls, end the jump and toggle
 * collidability. New cracks are scheduled with a random 0–1 s delay only while more than 1.5 s
 * remain, and surviving to time-up wins. The skate loop starts before the game, stops during a
 * jump, resumes on landing and stops after the game.
 */
using BELMEZA.Utility;
using System;
using UnityEngine;

namespace BELMEZA.Minigame
{
    public class MinigameWinterSkating : MiniGame
    {
        [Header("Winter Skating - Hierarchy")]
        [SerializeField] private Animator charAnim;
        [SerializeField] private Animator crackAnim;
        [SerializeField] private Animator snowAnim;
        [SerializeField] private Transform crackPivot;

        /// <summary>
        /// Blocks a second jump until OnCharacterJumpLanded clears it.
        /// </summary>
        bool isJumping = false;
        CrackStates crackState = CrackStates.Offscreen;
        float nextCrackStartTime;
        float crackProgress;
        /// <summary>
        /// Its y and z come from crackPivot in InitGame; only x changes afterwards.
        /// </summary>
        Vector3 crackLocalPos;

        /// <summary>
        /// While false the crack can pass under without failing; OnCharacterAltitudeHigh and
        /// OnCharacterAltitudeLow switch it.
        /// </summary>
        bool characterIsCollidable;

        [Header("Winter Skating - Tuning")]
        [SerializeField] float crackStartX = 5.5f;
        [SerializeField] float crackCollideStartX = -2.5f;
        [SerializeField] float crackCollideEndX = -4.5f;
        [SerializeField] float crackEndX = -6.5f;
        [SerializeField] ScaledFloat preGameTimeScaled = new ScaledFloat(2.5f, 2 / 3f, 1 / 3f);
        [SerializeField] ScaledFloat speed = new ScaledFloat(2 / 3f, 1f);
        [SerializeField] ScaledFloat crackSpeed = new ScaledFloat(1, 2, 2);
        [SerializeField] ScaledFloat charAnimSpeed = new ScaledFloat(1, 2, 2);
        [SerializeField] ScaledFloat snowAnimSpeed = new ScaledFloat(1, 2, 2);

        protected override void InitGame()
        {
            base.InitGame();

            preGameTimeScaled.UpdateScaling(GameStateManager.Instance.Difficulty);
            speed.UpdateScaling(GameStateManager.Instance.Difficulty);
            crackSpeed.UpdateScaling(GameStateManager.Instance.Difficulty);
            charAnimSpeed.UpdateScaling(GameStateManager.Instance.Difficulty);
            snowAnimSpeed.UpdateScaling(GameStateManager.Instance.Difficulty);

            // The pre-game delay takes its length from the difficulty-scaled value.
            PreGameTime = preGameTimeScaled.CurrentVal;

            charAnim.speed = charAnimSpeed.CurrentVal;
            snowAnim.speed = snowAnimSpeed.CurrentVal;

            isJumping = false;
            characterIsCollidable = true;
            crackLocalPos = crackPivot.localPosition;
            crackLocalPos.x = crackStartX;
            crackPivot.localPosition = crackLocalPos;
        }

        protected override void OnPreGameDelay()
        {
            base.OnPreGameDelay();
            AudioController.Play("IceSkating_Skate_Loop");
        }

        protected override void StartGame()
        {
            base.StartGame();
            ResetCrackState();
        }

        protected override void OnPostGameDelay(bool success)
        {
            base.OnPostGameDelay(success);
            AudioController.Stop("IceSkating_Skate_Loop");
        }

        private void ResetCrackState()
        {
            crackState = CrackStates.Offscreen;
            // Example: with 1.4 s left no further crack comes, because float.MaxValue is never
            // passed.
            if (miniGameTimeRemaining > 1.5f)
            {
                nextCrackStartTime = Time.time + UnityEngine.Random.Range(0f, 1f);
            }
            else
            {
                nextCrackStartTime = float.MaxValue;
            }
        }

        public override void UpdateGamePlay()
        {
            base.UpdateGamePlay();

            UpdateCharacter();
            UpdateCrack();
        }

        private void UpdateCharacter()
        {
            // Taps over UI are ignored, and only one jump runs at a time.
            if ((!isJumping)
             && Input.GetMouseButtonDown(0)
             && (!ExtensionMethods.IsOverUI()))
            {
                charAnim.SetTrigger("Jump");
                isJumping = true;

                AudioController.Stop("IceSkating_Skate_Loop");
            }
        }

        private void UpdateCrack()
        {
            switch (crackState)
            {
                case CrackStates.Offscreen:
                    if (Time.time > nextCrackStartTime)
                    {
                        crackProgress = 0;
                        crackState = CrackStates.ComingOnScreen;
                    }
                    break;
                case CrackStates.ComingOnScreen:
                    crackProgress += crackSpeed.CurrentVal * Time.deltaTime;
                    // Progress 0–1 maps start to end. With the defaults the 12-unit run crosses
                    // the collide band from -2.5 to -4.5 between progress about 0.67 and 0.83; a
                    // crackSpeed of 1 covers that in about 0.17 s.
                    crackLocalPos.x = Mathf.LerpUnclamped(crackStartX, crackEndX, crackProgress);
                    crackAnim.transform.localPosition = crackLocalPos;

                    if (crackProgress > 1f)
                    {
                        // The collision test below still runs in the same frame after the reset.
                        ResetCrackState();
                    }

                    if (characterIsCollidable
                     && crackLocalPos.x < crackCollideStartX
                     && crackLocalPos.x > crackCollideEndX)
                    {
                        crackAnim.SetTrigger("Fail");
                        charAnim.SetTrigger("Fail");
                        // The snow animation is frozen on failure.
                        snowAnim.speed = 0;
                        GameFailed();
                    }
                    break;
            }
        }

        protected override bool TimeUpWasGameWon()
        {
            return true;
        }

        public override int GetScore()
        {
            return this.bIsVictory ? this.GetDefaultScore() : 0;
        }

        public void OnCharacterJumpLanded()
        {
            isJumping = false;
            AudioController.Play("IceSkating_Skate_Loop");
        }

        public void OnCharacterAltitudeHigh()
        {
            // Clearing this is what lets a jump clear the crack; a tap alone does not.
            characterIsCollidable = false;
        }

        public void OnCharacterAltitudeLow()
        {
            characterIsCollidable = true;
        }

        /// <summary>
        /// Only these two states exist, and only ComingOnScreen moves the crack.
        /// </summary>
        enum CrackStates
        {
            Offscreen,
            ComingOnScreen,
        }
    }
}
