/*
 * Runs a shaking game in which each frame's squared accelerometer change adds to currentShake and
 * friction drains it. The result is clamped and summed into progress, which is shown on the
 * slider, and progress reaching 1 succeeds. The maracas animation speed follows currentShake, and
 * running out of time answers false. debugMode shows the values on screen, stretches the game
 * time, lets screen taps retune power and friction, and suppresses success.
 */
using UnityEngine;
using UnityEngine.UI;
using BELMEZA;
using BELMEZA.Utility;

namespace BELMEZA.Minigame
{
    public class MinigameRioMaracas : MiniGame
    {
        [Header("Maracas")]
        [SerializeField] private Slider progressBar;

        [Header("Maracas - Animation")]
        [SerializeField] Animator maracasAnim;

        [Header("Maracas - Debug")]
        [SerializeField] bool debugMode;

        float currentShake;
        float progress;
        Vector3 lastAccel;
        float animSpeed;

        [SerializeField] float animSpeedMin = 0.1f;
        [SerializeField] float animSpeedMax = 1.5f;

        [Header("Maracas Variables - Tuning")]
        [SerializeField] ScaledFloat gameTime = new ScaledFloat(7f, 4f, 2f);
        [SerializeField] ScaledFloat shakePower = new ScaledFloat(2f, 4f);
        [SerializeField] ScaledFloat shakeFriction = new ScaledFloat(1f, 2f);
        /// <summary>
        /// Largest per-frame progress gain; at 0.01, filling the bar takes at least 100 frames of
        /// maximum shaking.
        /// </summary>
        [SerializeField] float shakeSensitivityCap = 0.01f;
        /// <summary>
        /// A slightly negative floor lets friction drain progress when shaking stops.
        /// </summary>
        [SerializeField] float shakeFrictionCap = 0.001f;

        void OnGUI()
        {
            if (debugMode)
            {
                GUI.Label(new Rect(50, 50, 500, 300), "shakePower = " + shakePower.CurrentVal +
                "\nshakeFriction = " + shakeFriction.CurrentVal +
                "\ncurrentShake = " + currentShake +
                "\nanimSpeed = " + animSpeed);
            }
        }

        protected override void InitGame()
        {
            base.InitGame();

            currentShake = 0;
            progress = 0;
            progressBar.value = progress;
            // Taken as the baseline so the first frame's change is measured from a real reading,
            // not zero.
            lastAccel = Input.acceleration;

            maracasAnim.speed = animSpeedMin;

            shakePower.UpdateScaling(GameStateManager.Instance.Difficulty);
            shakeFriction.UpdateScaling(GameStateManager.Instance.Difficulty);
            gameTime.UpdateScaling(GameStateManager.Instance.Difficulty);
        }

        public override void UpdateGamePlay()
        {
            base.UpdateGamePlay();

            Vector3 accel = Input.acceleration;
            Vector3 change = accel - lastAccel;
            lastAccel = accel;

            // Example: a change of magnitude 1, power 2 and dt 1/60 adds 0.033, friction 1 removes
            // 0.017, and the 0.017 left is then clamped to 0.01.
            currentShake += change.sqrMagnitude * shakePower.CurrentVal * Time.deltaTime;
            currentShake -= shakeFriction.CurrentVal * Time.deltaTime;

            if (currentShake > shakeSensitivityCap)
            {
                currentShake = shakeSensitivityCap;
            }
            else if (currentShake < -shakeFrictionCap)
            {
                currentShake = -shakeFrictionCap;
            }

            if (currentShake > 0)
            {
                this.HideTitle(false);
            }

            UpdateAnimSpeed();

            // Added per frame without deltaTime, so fill rate depends on frame rate.
            progress += currentShake;
            if (progress > 1)
            {
                progress = 1;

                if (!debugMode)
                    GameSucceeded();
            }
            else if (progress < 0)
            {
                // Progress and shake are both zeroed at the bottom so the bar does not keep
                // draining below empty.
                progress = currentShake = 0;
            }
            progressBar.value = progress;

            if (debugMode)
            {
                DebugUpdate();
            }
        }

        void UpdateAnimSpeed()
        {
            // Example: shake 0.005 with cap 0.01 and max 1.5 gives 0.75; zero or negative shake
            // falls back to animSpeedMin.
            animSpeed = (currentShake / shakeSensitivityCap) * animSpeedMax;

            if (animSpeed < animSpeedMin)
                animSpeed = animSpeedMin;

            maracasAnim.speed = animSpeed;
        }

        protected override bool TimeUpWasGameWon()
        {
            return false;
        }

        public override float GetGameTime()
        {
            // In debug mode 3000 replaces the scaled time.
            return debugMode ? 3000 : gameTime.CurrentVal;
        }

        void DebugUpdate()
        {
            // The right half multiplies values by 1.2 and the left by 0.9, the top half adjusts
            // power and the bottom friction, and both are rescaled at once.
            if (Input.GetMouseButtonDown(0) && !ExtensionMethods.IsOverUI())
            {
                if (Input.mousePosition.x > Screen.width * 0.5f)
                {
                    if (Input.mousePosition.y > Screen.height * 0.5f)
                    {
                        shakePower.fromVal *= 1.2f;
                        shakePower.toVal *= 1.2f;
                    }
                    else
                    {
                        shakeFriction.fromVal *= 1.2f;
                        shakeFriction.toVal *= 1.2f;
                    }
                }
                else
                {
                    if (Input.mousePosition.y > Screen.height * 0.5f)
                    {
                        shakePower.fromVal *= 0.9f;
                        shakePower.toVal *= 0.9f;
                    }
                    else
                    {
                        shakeFriction.fromVal *= 0.9f;
                        shakeFriction.toVal *= 0.9f;
                    }
                }
    
                shakePower.UpdateScaling(GameStateManager.Instance.Difficulty);
                shakeFriction.UpdateScaling(GameStateManager.Instance.Difficulty);
            }
        }
    }
}
