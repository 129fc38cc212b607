/*
 * Runs a balancing game in which rotationTarget starts with a spin in the direction opposite the
 * starting x tilt, or in a random direction when that tilt is zero. Each frame the x tilt changes
 * the angular velocity, and the rotation is faded in over warmupTime. The angle from the start,
 * normalised by maxRotation, sets a wobble animation above 0.4 and calls GameFailed above 0.99.
 * Surviving to time-up wins; the victory outro eases the rotation back to the start, then
 * schedules hiding the tree and showing the fire.
 */
using UnityEngine;
using UnityEngine.UI;
using BELMEZA.Utility;

namespace BELMEZA.Minigame
{
    public class MinigameFallingStars : MiniGame
    {
        [SerializeField] Animator animator;
        [SerializeField] Transform rotationTarget;
        [SerializeField] float maxRotation;
        [SerializeField] ScaledFloat sensitivity;
        [SerializeField] ScaledFloat warmupTime;
        [SerializeField] GameObject treeToTurnOff;
        [SerializeField] GameObject fireToTurnOn;

        Quaternion startRotation;
        float rotationVelocity;
        /// <summary>
        /// Per-second rate used for the outro return lerp.
        /// </summary>
        float lerpBackSpeed = 4.0f;

        protected override void InitGame()
        {
            base.InitGame();

            sensitivity.UpdateScaling(GameStateManager.Instance.Difficulty);
            warmupTime.UpdateScaling(GameStateManager.Instance.Difficulty);

            startRotation = rotationTarget.rotation;
        }

        protected override void StartGame()
        {
            base.StartGame();

            // Local value built from constants and scaled by difficulty, used only for the
            // starting spin.
            ScaledFloat startForceScaled = new ScaledFloat(5, 5 * 3 / 5f, 1.5f);
            startForceScaled.UpdateScaling(GameStateManager.Instance.Difficulty);

            // Zero x tilt is replaced by a random value in [-0.5, 0.5], and direction is the
            // opposite sign; e.g. accel 0.3 gives -1.
            float accel = Input.acceleration.x != 0 ? Input.acceleration.x : UnityEngine.Random.Range(0f, 1f) - 0.5f;
            float direction = -accel / Mathf.Abs(accel);
            // Example: maxRotation 30 and a scaled start force of 5 give 6 per second, so the
            // starting velocity is ±18.
            float totalRotationPerSecond = maxRotation / startForceScaled.CurrentVal;
            rotationVelocity = direction * totalRotationPerSecond * 3;
        }

        protected override void OnPostGameDelay(bool success)
        {
            base.OnPostGameDelay(success);
            AudioController.Stop("Tonne_Groan");
        }

        public override void UpdateGamePlay()
        {
            base.UpdateGamePlay();

            // Accumulates once per frame without deltaTime, so a held tilt keeps changing the
            // spin.
            rotationVelocity -= Input.acceleration.x * sensitivity.CurrentVal;

            // Measured before this frame's rotation is applied, so the checks below use the
            // previous frame's angle.
            float delta = rotationTarget.rotation.DeltaZRotation(startRotation) / maxRotation;

            // The warmup factor ramps the applied rotation; at half of warmupTime only 50% is
            // applied, and it stays at 1 after that.
            rotationTarget.rotation *= Quaternion.Euler(0,
                0,
                rotationVelocity * Time.deltaTime * Mathf.Min(TimeSinceGameStarted / warmupTime.CurrentVal, 1f));

            animator.SetBool("Wobbiling", Mathf.Abs(delta) > 0.4f);

            if (Mathf.Abs(delta) > 0.99f)
            {
                animator.SetBool("Wobbiling", true);
                animator.SetTrigger("Fail");
                // The rotation is reset to the start before failing.
                rotationTarget.rotation = startRotation;
                GameFailed();
            }

        }

        protected override bool TimeUpWasGameWon()
        {
            // Sets the win animation as part of answering this query.
            animator.SetBool("Wobbiling", false);
            animator.SetTrigger("Win");

            return true;
        }

        
        public override int GetScore()
        {
            return this.bIsVictory ? this.GetDefaultScore() : 0;
        }

        public override void OutroUpdate()
        {
            base.OutroUpdate();

            if (!bIsVictory)
            {
                return;
            }
            rotationTarget.rotation = Quaternion.Lerp(
                rotationTarget.rotation,
                startRotation,
                lerpBackSpeed * Time.deltaTime
            );

            // Once within 0.1 of the start, the tree is hidden 0.8 s later and the fire shown 2 s
            // later.
            if (Mathf.Abs(rotationTarget.rotation.DeltaZRotation(startRotation)) < 0.1f)
            {
                BindUpNotifies();
                Invoke("DisableOldTreeMesh", 0.8f);
                Invoke("EnableFireMesh", 2f);
            }
        }

        void DisableOldTreeMesh()
        {
            treeToTurnOff.SetActive(false);
        }

        void EnableFireMesh()
        {
            fireToTurnOn.SetActive(true);
        }
    }
}
