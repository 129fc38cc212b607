/*
 * Runs a keep-in-zone game in which a bar value oscillates at barMoveSpeed between turn points
 * derived from indicator.SafeWidth. The marshmallow's spin direction flips at each turn. Smoothed
 * tilt, relative to the reading taken in InitGame, sets the indicator, and leaving the yellow zone
 * calls GameFailed. Surviving to time-up wins.
 */
using BELMEZA.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace BELMEZA.Minigame
{
    public class MinigameOutdoorsMarshmallow : MiniGame
    {
        [SerializeField] Marshmallow marshmallow;
        [SerializeField] MarshmallowIndicator indicator;
        [SerializeField] ScaledFloat barMoveSpeed;

        /// <summary>
        /// Baseline x tilt captured in InitGame; currentTilt is measured relative to it.
        /// </summary>
        float startTilt;

        float currentTilt = 0.5f;
        float targetBarValue = 0.5f;
        float currentBarValue = 0.5f;
        int barDirection = 1;

        protected override void InitGame()
        {
            base.InitGame();

            startTilt = Input.acceleration.x;

            barMoveSpeed.UpdateScaling(GameStateManager.Instance.Difficulty);
        }

        public override void UpdateGamePlay()
        {
            base.UpdateGamePlay();

            // Starts at 0.5 and moves 10% toward the target each frame. Example: if accel x rises
            // 0.2 above the baseline the target is |0.5 - (-0.2)| = 0.7; if it falls by 0.2 the
            // target is 0.3.
            currentTilt = Mathf.Lerp(currentTilt, Mathf.Abs(.5f - (startTilt - Input.acceleration.x)), 0.1f);

            MoveBar();
            UpdateUI();

            if(!indicator.IsIndicatorInYellow)
            {
                GameFailed();
            }
        }

        void MoveBar()
        {
            currentBarValue += barDirection * (barMoveSpeed.CurrentVal * Time.deltaTime);

            // The first turn happens at 0.5; afterwards, with SafeWidth 0.4, the bar swings
            // between 0.2 and 0.8, flipping the marshmallow spin at each end.
            if (barDirection > 0 && currentBarValue > targetBarValue)
            {
                marshmallow.SpinSpeed = Mathf.Abs(marshmallow.SpinSpeed);

                targetBarValue = indicator.SafeWidth / 2;
                barDirection = barDirection * -1;
            }
            else if (barDirection < 0 && currentBarValue < targetBarValue)
            {
                marshmallow.SpinSpeed = -Mathf.Abs(marshmallow.SpinSpeed);

                targetBarValue = 1 - (indicator.SafeWidth / 2);
                barDirection = barDirection * -1;
            }
        }

        void UpdateUI()
        {
            indicator.SetValue(currentBarValue);
            indicator.SetIndicator(currentTilt);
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
