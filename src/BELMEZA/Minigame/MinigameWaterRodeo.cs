/*
 * Runs a balance minigame. The player root's z rotation drifts at a constant rate chosen at init,
 * and device tilt adds a counter rotation each frame. Going past failRotation from upright fails
 * the round, and surviving to the time limit wins it.
 */
using UnityEngine;
using BELMEZA.Utility;

namespace BELMEZA.Minigame
{
    public class MinigameWaterRodeo : MiniGame
    {

        [SerializeField]
        private float failRotation = 0;

        [SerializeField]
        private Transform playerRoot;

        [SerializeField]
        private ScaledFloat failTime;

        [SerializeField]
        private ScaledFloat rotationSensitivity;

        private float rotationSpeed = 0;

        protected override void InitGame()
        {
            base.InitGame();
            failTime.UpdateScaling(GameStateManager.Instance.Difficulty);
            rotationSensitivity.UpdateScaling(GameStateManager.Instance.Difficulty);
            
            float acceleration = Input.acceleration.x != 0 ? Input.acceleration.x : Random.Range(0f, 1f) - 0.5f;
            // -1 or 1, so the drift runs against the tilt held at init, or to a random side when
            // there is no tilt data.
            float xAccDir = -acceleration / Mathf.Abs(acceleration);
            // Left uncorrected, the drift reaches failRotation in failTime seconds: 45 degrees
            // over 3 s is 15 degrees per second.
            float rotationDelta = failRotation / failTime.CurrentVal;

            rotationSpeed = xAccDir * rotationDelta;
        }

        public override void UpdateGamePlay()
        {
            base.UpdateGamePlay();

            float accelerationZ = -Input.acceleration.x * rotationSensitivity.CurrentVal;
            // The rotation is rebuilt from z alone, so any x or y rotation on playerRoot is
            // dropped each frame.
            playerRoot.rotation = Quaternion.Euler(0, 0, playerRoot.eulerAngles.z + (rotationSpeed + accelerationZ) * Time.deltaTime);

            // Fail state
            if (Mathf.Abs(playerRoot.rotation.DeltaZRotation(Quaternion.identity)) > failRotation)
            {
                GameFailed();
            }
        }

        protected override bool TimeUpWasGameWon()
        {
            return true;
        }

        public override int GetScore()
        {
            return bIsVictory ? GetDefaultScore() : 0;
        }
    }
}
