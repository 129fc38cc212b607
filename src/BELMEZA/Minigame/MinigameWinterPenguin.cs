/*
 * Tap-race minigame: each click outside the UI adds tapPower to a meter, and a difficulty-scaled
 * friction drains it every second. The slider shows the meter as a fraction of totalPower. A full
 * slider wins, an empty one loses, and at time up the game counts as won when the meter is at
 * least half full.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BELMEZA.Minigame
{
  public class MinigameWinterPenguin : MiniGame
  {
    [SerializeField]
    private float             tapPower          = 18.0f;
    [SerializeField]
    private float             totalPower        = 386.0f;
    [SerializeField]
    private Utility.ScaledFloat    tapFriction;
    /// <summary>
    /// Starts at 193, half of the default totalPower of 386, so play begins mid-meter.
    /// </summary>
    private float             currentTap        = 193.0f;
    [SerializeField]
    private Slider            slider            = null;

    protected override void ShowIntro()
    {
      // We don't want an intro for this game.
    }

    protected override void InitGame()
    {
      base.InitGame();

      tapFriction.UpdateScaling( GameStateManager.Instance.Difficulty );
    }

    public override void UpdateGamePlay()
    {
      base.UpdateGamePlay();

      if (Input.GetMouseButtonDown(0) && !ExtensionMethods.IsOverUI())
      {
        // Tap on screen.
        currentTap += tapPower;
      }

      // Friction
      currentTap -= tapFriction.CurrentVal * Time.deltaTime;

      float sliderValue = currentTap / totalPower;
      slider.value = sliderValue;
      if (sliderValue >= 1.0f)
      {
        GameSucceeded();
      }

      if (sliderValue <= 0.0f)
      {
        GameFailed();
      }
    }

    protected override bool TimeUpWasGameWon()
    {
      return currentTap / totalPower >= 0.5f;
    }

    public override int GetScore()
    {
      if( bIsVictory )
      {
        // A win scores the default score times one plus the remaining-time ratio: a default of 100
        // with a ratio of 0.5 gives 150.
        float bonusByTime = 1f + GetTimeRemainingRatio();
        return Mathf.RoundToInt(GetDefaultScore() * bonusByTime);
      }

      return 0;
    }
  }
}
