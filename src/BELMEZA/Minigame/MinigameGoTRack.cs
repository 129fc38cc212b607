/*
 * Runs a win-only tap round in which each limb tie counts taps and swaps which of its three tie
 * objects is visible. The game succeeds once every tie has been tapped at least three times, and
 * running out of time is a loss.
 */
using BELMEZA.Utility;
using UnityEngine;

namespace BELMEZA.Minigame
{
  [System.Serializable]
  public class LimbTieData
  {
    public int Progress { get; private set; }

    [SerializeField]
    private GameObject tie1;
    [SerializeField]
    private GameObject tie2;
    [SerializeField]
    private GameObject tie3;

    public LimbTieData()
    {
      Progress = 0;
    }

    public void Tap()
    {
      // Progress starts at 0, so the first tap already hides tie1 and shows tie2. From the third
      // tap on, none of the three objects is active.
      if (Progress > 3) return;

      Progress += 1;

      tie1.SetActive(Progress == 0);
      tie2.SetActive(Progress == 1);
      tie3.SetActive(Progress == 2);
    }
  }

  public class MinigameGoTRack : MiniGame
  {
    [Header("GOT Rack Minigame")]

    [SerializeField]
    private LimbTieData[] tieData;

    protected override void InitGame()
    {
      base.InitGame();
    }

    public void Tap(int _tieIndex)
    {
      // This public entry point takes a tie index. A null entry is logged and ignored.
      if (tieData[_tieIndex] == null)
      {
        Debug.LogError("There is no matching TieData for: " + _tieIndex);
        return;
      }

      tieData[_tieIndex].Tap();
    }

    // UPDATE GAME
    public override void UpdateGamePlay()
    {
      base.UpdateGamePlay();

      bool gameWon = true;

      foreach (var tie in tieData)
      {
        // The check runs every frame, and a single tie below 3 blocks the win.
        if (tie.Progress < 3) gameWon = false;
      }

      if (gameWon)
        GameSucceeded();
    }

    protected override bool TimeUpWasGameWon()
    {
      return false;
    }
  }
}
