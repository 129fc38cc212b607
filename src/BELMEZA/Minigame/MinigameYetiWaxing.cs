/*
 * Keeps a difficulty-based number of wax strips, hides the rest, and succeeds once every remaining
 * strip is complete.
 */
using BELMEZA.Utility;
using System.Collections.Generic;
using UnityEngine;

namespace BELMEZA.Minigame
{
  public class MinigameYetiWaxing : MiniGame
  {
    [SerializeField]
    private List<YetiWaxStrip> waxStrips;

    private int numStrips;

    protected override void InitGame()
    {
      base.InitGame();

      var originalCount = waxStrips.Count;

      // Gives three to five strips. Difficulty 1 gives 3, difficulty 3 gives 4, and difficulty 4
      // or more gives 5.
      numStrips = 3 + (int)Mathf.Min((GameStateManager.Instance.Difficulty * 0.5f), 2f);

      for (int i = 0; i < originalCount - numStrips; ++i)
      {
        var toRemove = waxStrips.RemoveRandomInList();
        toRemove.gameObject.SetActive(false);
      }
    }

    // UPDATE GAME
    public override void UpdateGamePlay()
    {
      base.UpdateGamePlay();

      foreach (var strip in waxStrips) {
        if (!strip.IsComplete()) return;
      }

        GameSucceeded();
    }
  }
}
