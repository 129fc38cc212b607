/*
 * StartGame gives the body a constant z spin away from the starting tilt. UpdateGamePlay lets
 * device tilt counter that spin and fails once strain reaches about ±1. After a won round,
 * OutroUpdate eases the body back and then shows a victory animation. Strain is the z rotation
 * from startRotation divided by maxRotation, and it drives both the struggle animations and the
 * groan sound.
 */
using UnityEngine;
using BELMEZA.Utility;

namespace BELMEZA.Minigame
{
    // Hold the phone level to keep the character's bodu at the same angle as at the start. Failing to correct this will result in the character 
    // struggling until the body collides with the ground, causing failure.
    public class MinigameTrackJerk : MiniGame
    {
        [SerializeField]
        private Animator characterLegs;

        [SerializeField]
        private Animator characterBody;

        [SerializeField]
        private float maxRotation = 0;

        [SerializeField]
        private ScaledFloat sensitivity;
        [SerializeField]
        private ScaledFloat warmupTime;
        [SerializeField]
        private GameObject gameplayContainer;

        private Transform characterBodyTrans;
        /// <summary>
        /// Reference rotation for strain, for the reset on failure and for the outro lerp.
        /// </summary>
        private Quaternion startRotation;

        private float rotationVelocity = 0;
        /// <summary>
        /// Fraction of the remaining angle closed per second in OutroUpdate; at 60 fps that is
        /// about 0.067 of the gap each frame.
        /// </summary>
        private float lerpBackSpeed = 4;

        protected override void InitGame()
        {
            base.InitGame();
            sensitivity.UpdateScaling(GameStateManager.Instance.Difficulty);
            warmupTime.UpdateScaling(GameStateManager.Instance.Difficulty);
            characterBodyTrans = characterBody.transform;
            startRotation = characterBodyTrans.rotation;
        }

        protected override void StartGame()
        {
            base.StartGame();

            // A local length used only to compute the push speed below.
            ScaledFloat minigameTime = new ScaledFloat(5f, 3f, 1.5f);
            minigameTime.UpdateScaling(GameStateManager.Instance.Difficulty);

            // Uses the current tilt, or a random value in [-0.5, 0.5) when the device reports no x
            // tilt.
            float acceleration = Input.acceleration.x != 0 ? Input.acceleration.x : Random.Range(0, 1f) - 0.5f;
            // Gives -1 or 1, so the push runs against the way the phone was tilted.
            float xAccDir = -acceleration / Mathf.Abs(acceleration);
            float rotationDelta = maxRotation / minigameTime.CurrentVal;

            // With maxRotation 60 and a scaled time of 3, the push is 20 degrees per second times
            // 3, or 60 per second.
            rotationVelocity = xAccDir * rotationDelta * 3;
        }

        protected override void OnPostGameDelay(bool success)
        {
            base.OnPostGameDelay(success);
            // Stops a groan that is still playing from the last gameplay frame.
            AudioController.Stop("Tonne_Groan");
        }

        public override void UpdateGamePlay()
        {
            base.UpdateGamePlay();

            // Tilting to the right lowers the angular velocity, so the player cancels the push by
            // tilting against it.
            rotationVelocity -= Input.acceleration.x * sensitivity.CurrentVal;

            // Read before this frame's rotation is applied, so strain and the animation trail the
            // body by one frame.
            float strain = characterBodyTrans.rotation.DeltaZRotation(startRotation) / maxRotation;
            // The warmup factor ramps up the spin: with warmupTime 2, the body turns at half speed
            // one second in and at full speed from two seconds on.
            characterBodyTrans.rotation *= Quaternion.Euler(0, 0, rotationVelocity * Time.deltaTime * Mathf.Min(TimeSinceGameStarted / warmupTime.CurrentVal, 1));
            UpdateAnimation(strain);

            // Fail state, reset character body to original position and play the Fail anim
            if (Mathf.Abs(strain) > 0.99f)
            {
                // The legs are hidden and the body is snapped back upright before GameFailed.
                characterLegs.gameObject.SetActive(false);
                characterBodyTrans.rotation = startRotation;
                GameFailed();
            }
        }

        private void UpdateAnimation(float _strain)
        {
            characterBody.SetFloat("Stress", _strain);

            // The sign of strain picks the struggle clip and its size sets the normalized time, so
            // a strain of 0.4 plays 40% into Struggle_Right.
            if (_strain > 0)
            {
                characterLegs.Play("Struggle_Right", 0, Mathf.Abs(_strain));
            }
            else
            {
                characterLegs.Play("Struggle_Left", 0, Mathf.Abs(_strain));
            }

            if (Mathf.Abs(_strain) > .5f)
            {
                // Skipped while the groan is already playing, so it doesn't restart every frame.
                if (!AudioController.IsPlaying("Tonne_Groan"))
                {
                    AudioController.Play("Tonne_Groan");
                }
            }
            else
            {
                AudioController.Stop("Tonne_Groan");
            }
        }

        protected override bool TimeUpWasGameWon()
        {
            // Surviving to the time limit counts as a win.
            return true;
        }

        public override int GetScore()
        {
            return bIsVictory ? GetDefaultScore() : 0;
        }

        public override void OutroUpdate()
        {
            base.OutroUpdate();

            if (!bIsVictory) { return; }

            // Once the victory view has replaced the gameplay container, later outro frames do
            // nothing.
            if (!gameplayContainer.activeInHierarchy)
            {
                return;
            }

            // Lerp back to homeostasis.
            characterBodyTrans.rotation = Quaternion.Lerp(characterBodyTrans.rotation, startRotation, lerpBackSpeed * Time.deltaTime);
            float strain = characterBodyTrans.rotation.DeltaZRotation(startRotation) / maxRotation;

            UpdateAnimation(strain);

            // Success state: hide game view and enable success visibility
            if (Mathf.Abs(characterBodyTrans.rotation.DeltaZRotation(startRotation)) < 0.2f)
            {
                // The 0.2 threshold is in the units DeltaZRotation returns. The victory animation
                // is shown once, because hiding the container makes later calls return early.
                successAnims[SelectVictoryAnim()].SetActive(true);
                gameplayContainer.SetActive(false);
                BindUpNotifies();
            }
        }

        /// <summary>
        /// Left empty so the base victory presentation does not run; OutroUpdate shows the victory
        /// once the body settles.
        /// </summary>
        protected override void ShowOutroVictory()
        {
            
        }
    }
}
