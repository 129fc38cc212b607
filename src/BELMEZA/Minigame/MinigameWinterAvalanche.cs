using UnityEngine;
using System.Collections.Generic;

namespace BELMEZA.Minigame
{
  /// <summary>
  /// Close the remaining open shutters before time runs out. Time-up loses.
  /// </summary>
  public class MinigameWinterAvalanche : MiniGame
  {
    [SerializeField]
    private List<TouchableObject> shuttables;

    private int numToShutLeft;

    protected override void InitGame()
    {
      base.InitGame();

      // Want to close 2 to #shuttables
      numToShutLeft = (int)Mathf.Clamp(2 + GameStateManager.Instance.Difficulty, 2, shuttables.Count );

      // Remove closed allotment from the shuttable counter (Easy = 0 closed, Medium = 1 Closed, Hard = 2 Closed).
      int closedCount = shuttables.Count - numToShutLeft;
      for (int i = 0; i < closedCount; ++i)
      {
        // Closed shutters leave the list, so OnPreGameDelay opens only the ones still in play.
        shuttables.RemoveRandomInList().ForceInteract();
        numToShutLeft++;
      }
    }

    protected override void OnPreGameDelay()
    {
      base.OnPreGameDelay();

      // Opening Alter Animation not needed because shutters automatically open before the gameplay begins.
      for( int i = 0; i < shuttables.Count; ++i )
      {
        shuttables[i].GetComponent<Animator>().SetTrigger("Open");
      }
    }

    public override void UpdateGamePlay()
    {
      base.UpdateGamePlay();
      
      // Using <= means extra close calls past zero still count as a win.
      if( numToShutLeft <= 0 )
      {
        GameSucceeded();
      }
    }

    public void ShuttableClosed()
    {
      numToShutLeft--;
    }

    protected override bool TimeUpWasGameWon()
    {
      return false;
    }
  }
}
