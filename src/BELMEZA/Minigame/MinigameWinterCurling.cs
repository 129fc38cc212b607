/*
 * Runs a curling sweep minigame. Holding the mouse outside UI plays the sweeping animation and
 * adds up pointer travel in inches, and going past the required sweep wins. The background
 * animator speed eases toward a target: movingSpeed while sweeping and notMovingSpeed otherwise.
 * StartedMoving and StoppedMoving set that target from outside. Time running out is a loss.
 */
using UnityEngine;
using UnityEngine.UI;
using BELMEZA.Utility;

namespace BELMEZA.Minigame
{
    public class MinigameWinterCurling : MiniGame
    {
        [SerializeField] private Animator characterAnim;
        [SerializeField] private ScaledFloat requiredSweep;
        [SerializeField] private Slider slider;
        [SerializeField] private float sliderOutSpeed;

        [Header("Speed")]
        [SerializeField] private Animator background;
        [SerializeField] private float movingSpeed = 6;
        [SerializeField] private float notMovingSpeed = 3;
        [SerializeField] private float speedLerp = 0.1f;

        private float targetSpeed;
        private float speed;
        private bool mouseDown;
        private float currentSweep;
        private Vector2 mousePosLastFrame = Vector2.zero;
        private float dpi;

        protected override void InitGame()
        {
            base.InitGame();
            speed = 0;
            targetSpeed = 0;
            requiredSweep.UpdateScaling(GameStateManager.Instance.Difficulty);
            // Screen.dpi is 0 where the device does not report its density: Android's baseline density then.
            dpi = Screen.dpi > 0f ? Screen.dpi : 160f;
        }

        protected override void Update() {
            base.Update();
            
            // The lerp moves a fixed fraction per frame; the speed is normalised so that
            // movingSpeed plays at 1x, and a speed of 3 out of 6 gives 0.5.
            speed = Mathf.Lerp(speed, targetSpeed, speedLerp);
            background.speed = speed / movingSpeed;
        }

        public override void UpdateGamePlay()
        {
            base.UpdateGamePlay();
            
            if (Input.GetMouseButton(0) && !ExtensionMethods.IsOverUI())
            {
                characterAnim.SetBool("Sweeping", true);
                mouseDown = true;
                targetSpeed = movingSpeed;
            }
            else
            {
                characterAnim.SetBool("Sweeping", false);
                mouseDown = false;
                targetSpeed = notMovingSpeed;
            }

            // Pixels divided by dpi give inches, so 320 px at 160 dpi adds 2; the last position
            // updates every frame, so only movement while held counts.
            if (mouseDown)
                currentSweep += Vector2.Distance(Input.mousePosition, mousePosLastFrame) / dpi;

            // The slider receives the raw ratio, and Unity's Slider clamps it to its own range.
            slider.value = currentSweep / requiredSweep.CurrentVal;
            mousePosLastFrame = Input.mousePosition;

            if (currentSweep > requiredSweep.CurrentVal)
                GameSucceeded();
        }

        public override void OutroUpdate()
        {
            base.OutroUpdate();
            // During the outro the slider moves down at sliderOutSpeed units per second.
            slider.transform.position += (Vector3.down * sliderOutSpeed) * Time.deltaTime;
        }

        /// <summary>
        /// Sets the target speed from outside this class; during gameplay UpdateGamePlay overwrites
        /// the target every frame.
        /// </summary>
        public void StartedMoving()
        {
            targetSpeed = notMovingSpeed;
        }

        public void StoppedMoving()
        {
            targetSpeed = 0;
        }

        protected override bool TimeUpWasGameWon()
        {
            // Time running out is a loss.
            return false;
        }
    }
}
