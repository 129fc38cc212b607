/*
 * Runs a rhythm round in which indicators appear at scheduled times, and each one must be handled
 * before it expires. InitGame hides every indicator and subscribes to its events. It also builds a
 * difficulty-based list of spawn times and scales the two timing values. UpdateGamePlay then uses
 * up those times in order and shows a random hidden indicator for each one. Indicators and bunyip
 * animators are paired by array index, so the two arrays must be in the same order. Any failed or
 * timed-out indicator ends the round as a loss, while lasting until the timer ends counts as a
 * win.
 */
using System.Collections.Generic;
using BELMEZA.Utility;
using UnityEngine;

namespace BELMEZA.Minigame
{
  public class MinigameCarolConfusion : MiniGame
  {
    [Header("Carol Confusion Minigame")]

    [SerializeField]
    private Animator[] bunyipAnimators;

    [SerializeField]
    private KumbayaIndicator[] indicators;

    [SerializeField]
    private TouchCamera touchCamera;

    [SerializeField]
    private ScaledFloat totalIndicatorTime;
    [SerializeField]
    private ScaledFloat clickableTime;

    [SerializeField]
    private DirectionalCameraShake cameraShake;

    // List of times at which a random indicator needs to be shown
    private List<float> tapTimes;

    protected override void InitGame()
    {
      base.InitGame();

      foreach(var indicator in indicators)
      {
        indicator.gameObject.SetActive(false);

        indicator.OnSuccessDelegate += OnIndicatorSuccess;
        indicator.OnFailDelegate += OnIndicatorFailed;
        indicator.OnTimedOutDelegate += OnIndicatorTimedOut;

        indicator.touchCamera = touchCamera;
      }

      tapTimes = new List<float>();

      // The times are seconds since the game started, and UpdateGamePlay compares them against
      // TimeSinceGameStarted.
      GetTapTimes(ref tapTimes);

      totalIndicatorTime.UpdateScaling(GameStateManager.Instance.Difficulty);
      clickableTime.UpdateScaling(GameStateManager.Instance.Difficulty);
    }

    public override void UpdateGamePlay()
    {
      base.UpdateGamePlay();

      // Only the head of the list is checked, so the times must be ascending. At most one
      // indicator spawns per frame, and a second overdue time waits for the next frame.
      if(tapTimes.Count > 0 && TimeSinceGameStarted > tapTimes[0])
      {
        SpawnRandomIndicator();

        tapTimes.RemoveAt(0);
      }
    }

    private void SpawnRandomIndicator()
    {
      // Only hidden indicators are candidates, so an indicator already on screen is never shown a
      // second time.
      List<KumbayaIndicator> inactiveIndicators = new List<KumbayaIndicator>();

      foreach(var indicator in indicators)
      {
        if (!indicator.gameObject.activeInHierarchy)
          inactiveIndicators.Add(indicator);
      }

      KumbayaIndicator toShow = inactiveIndicators.GetRandomInList();

      // When no indicator comes back, nothing is shown, but the caller still removes this
      // scheduled time.
      if(toShow)
      {
        toShow.Show(totalIndicatorTime.CurrentVal, clickableTime.CurrentVal, 0.1f);
        OnIndicatorStarted(toShow);
      }
    }

    private void OnIndicatorStarted(KumbayaIndicator indicator)
    {
      // IndexOf returns -1 for an indicator that is not in the array, and the IsValidIndex check
      // guards the animator lookup.
      int matchIndex = System.Array.IndexOf(indicators, indicator);

      if (bunyipAnimators.IsValidIndex(matchIndex))
      {
        bunyipAnimators[matchIndex].SetBool("TapStart", true);
      }
    }

    private void OnIndicatorSuccess(KumbayaIndicator indicator)
    {
      int matchIndex = System.Array.IndexOf(indicators, indicator);

      if (bunyipAnimators.IsValidIndex(matchIndex))
      {
        bunyipAnimators[matchIndex].SetBool("TapStart", false);
        AudioController.Play("SFX_CarolConfusion_Sing");
      }
    }

    private void OnIndicatorFailed(KumbayaIndicator indicator)
    {
      int matchIndex = System.Array.IndexOf(indicators, indicator);

      if (bunyipAnimators.IsValidIndex(matchIndex))
      {
        // Indicator 0 gets the guitar sound, and every other index gets the drum.
        if (matchIndex == 0) AudioController.Play("Kumbaya_BadGuitar");
        else AudioController.Play("Kumbaya_Drum");

        GameFailed();
        bunyipAnimators[matchIndex].SetBool("Fail", true);
      }
    }

    private void OnIndicatorTimedOut(KumbayaIndicator indicator)
    {
      // A timeout is handled exactly like a wrong tap, so it also loses the round.
      int matchIndex = System.Array.IndexOf(indicators, indicator);

      if (bunyipAnimators.IsValidIndex(matchIndex))
      {
        if (matchIndex == 0) AudioController.Play("Kumbaya_BadGuitar");
        else AudioController.Play("Kumbaya_Drum");

        GameFailed();
        bunyipAnimators[matchIndex].SetBool("Fail", true);
      }

      
    }

    protected override void OnGameComplete(bool success)
    {
      base.OnGameComplete(success);

      // Just reset the indicators as the game is over
      foreach(var indicator in indicators)
      {
        // Every indicator is reset, whether the round was won or lost.
        indicator.TapAnimOver();
      }

      if (!success)
        Invoke("DelayedCameraShake", 2f);
    }

    private void DelayedCameraShake()
    {
      cameraShake.Init(Vector3.left);
    }

    protected override bool TimeUpWasGameWon()
    {
      // Lasting until the timer ends without a failure counts as a win.
      return true;
    }

    public override int GetScore()
    {
      // A loss scores zero, and a win uses the base default score.
      return bIsVictory ? base.GetDefaultScore() : 0;
    }

    private void GetTapTimes(ref List<float> times)
    {
      times.Clear();

      // Difficulty up to 1 gives four taps, up to 3 gives five, up to 5 gives six, and anything
      // higher gives eight. Each list is ascending, which UpdateGamePlay relies on.
      if (GameStateManager.Instance.Difficulty <= 1f)
      {
        times.Add(3f);
        times.Add(4f);

        times.Add(7f);
        times.Add(8f);
      }
      else if (GameStateManager.Instance.Difficulty <= 3f)
      {
        times.Add(3f);
        times.Add(4f);
        times.Add(5f);

        times.Add(7f);
        times.Add(8f);
      }
      else if (GameStateManager.Instance.Difficulty <= 5f)
      {
        times.Add(3f);
        times.Add(3.5f);
        times.Add(4f);

        times.Add(7f);
        times.Add(7.5f);
        times.Add(8f);
      }
      else
      {
        times.Add(3f);
        times.Add(3.5f);
        times.Add(4f);
        times.Add(5f);
        times.Add(5.266667f);

        times.Add(7f);
        times.Add(7.5f);
        times.Add(8f);
      }
    }
  }
}
