/*
 * Runs a win-only fire-starting round driven by a twisting touch gesture. The turn angle sets the
 * character's pose, the absolute turn delta adds to progress, and friction drains it each frame.
 * Progress toward the scaled goal drives the slider and the number of visible smoke objects. Once
 * progress reaches the goal, the round succeeds.
 */
using UnityEngine;
using BELMEZA.Utility;
using UnityEngine.UI;

namespace BELMEZA.Minigame
{
  public class MinigameOutdoorsFire : MiniGame
  {
    [SerializeField]
    private float maxRotation;
    [SerializeField]
    private Animator characterAnim;
    [SerializeField]
    private ScaledFloat progressGoal;
    [SerializeField]
    private ScaledFloat friction;
    [SerializeField]
    private GameObject[] smoke;
    [SerializeField]
    private Slider progressSlider;
		
		private float currentRotation = 0f;
		private float currentProgress = 0f;
		
		// INIT
    protected override void InitGame()
    {
      base.InitGame();

      progressGoal.UpdateScaling(GameStateManager.Instance.Difficulty);
      friction.UpdateScaling(GameStateManager.Instance.Difficulty);
    }

		protected override void StartGame()
		{
			base.StartGame();

      // Enables the character animator when play starts.
      characterAnim.enabled = true;
		}
		
		// UPDATE GAME
    public override void UpdateGamePlay()
    {
      base.UpdateGamePlay();

      TouchGestures.instance.Calculate();
      // TurnAngle and TurnDelta are read after Calculate has run for this frame.
      currentRotation = TouchGestures.instance.TurnAngle;
      currentRotation = Mathf.Clamp(currentRotation, -maxRotation, maxRotation);

      float oldProgress = currentProgress;

      currentProgress += Mathf.Abs(TouchGestures.instance.TurnDelta);

      // The rub sound starts only when progress grew this frame and the sound is not already
      // playing. This check comes before friction is applied.
      if (currentProgress > oldProgress && !AudioController.IsPlaying("Fire_Rub"))
      {
        AudioController.Play("Fire_Rub");
      }

      // Maps the clamped angle to a normalised time in the Idle clip, reversed and scaled by 0.99.
      // With maxRotation 90, an angle of 45 gives InverseLerp 0.75, which becomes 0.2475.
      float normalizedRotation = Mathf.InverseLerp(-maxRotation, maxRotation, currentRotation);
      normalizedRotation = (1f - normalizedRotation) * 0.99f;
      characterAnim.Play("Idle", 0, normalizedRotation);

      currentProgress = Mathf.Max(0f, currentProgress - friction.CurrentVal * Time.deltaTime);

      progressSlider.value = currentProgress / progressGoal.CurrentVal;

      ShowSmoke();

      if(currentProgress / progressGoal.CurrentVal >= 1f)
        GameSucceeded();
    }

		private void ShowSmoke() {
			// The three extra slots make smoke appear early. With 4 smoke objects and half the
			// goal reached, floor(0.5 * 7) = 3 are shown, and all 4 appear from about 57%.
			int numSmokers = Mathf.FloorToInt(currentProgress / progressGoal.CurrentVal * (smoke.Length + 3));

			for (int i = 0; i < smoke.Length; ++i) {
				if (i < numSmokers) {
          smoke[i].SetActive(true);
        } else {
          smoke[i].SetActive(false);
        }
			}
		}

    protected override bool TimeUpWasGameWon()
    {
      return false;
    }
  }
}
