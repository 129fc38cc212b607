/*
 * Runs a win-only rotation round. Turning the circle fills progress, friction drains it every
 * frame, and reaching the scaled requirement succeeds. Friction and the requirement are scaled to
 * difficulty once, at init.
 */
using BELMEZA.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace BELMEZA.Minigame
{
  public class MinigameMedievalPotion : MiniGame
  {
    [Header("Potion Minigame")]
    [SerializeField]
    protected RotatableCircle rotator;
    [SerializeField]
    private ScaledFloat progressReqirement;
    [SerializeField]
    private ScaledFloat friction;
    [SerializeField]
    private Slider progressSlider;

		private float progress;

		// INIT
    protected override void InitGame()
    {
        base.InitGame();

        friction.UpdateScaling(GameStateManager.Instance.Difficulty);
        progressReqirement.UpdateScaling(GameStateManager.Instance.Difficulty);

        rotator.OnRotatedDelegate += OnRotated;
    }

    // UPDATE GAME
    public override void UpdateGamePlay()
    {
      base.UpdateGamePlay();

      progress -= friction.CurrentVal * Time.deltaTime;
      // Clamping keeps progress between zero and the requirement. With friction 0.5, two idle
      // seconds drain one full turn of progress.
      progress = Mathf.Clamp(progress, 0f, progressReqirement.CurrentVal);

      progressSlider.value = progress / progressReqirement.CurrentVal;

      if (progress >= progressReqirement.CurrentVal) {
        GameSucceeded();
      }
    }

    protected override bool TimeUpWasGameWon()
    {
      return false;
    }

    private void OnRotated(float amount)
    {
			// Only positive rotation counts, and it is measured in full turns, so 720 degrees adds
			// 2.
			if (amount > 0f) {
				progress += (amount / 360);
			}
    }
  }
}
