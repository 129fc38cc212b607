/*
 * Waiting wins here: any click outside the UI during play fails the game, while running out the
 * clock counts as victory and earns the default score.
 */
using UnityEngine;

namespace BELMEZA.Minigame
{
  public class MinigameTrainSafetySeatTemptation : MiniGame
  {

    [SerializeField]
    private Animator grannyAnimator;


    protected override void StartGame()
    {
      base.StartGame();

      //Adjust granny's animation speed to match the train stopping speed
      float grannyStopDuration = grannyAnimator.GetCurrentAnimatorStateInfo(0).length;
      // Speed is clip length over game time, so a 2 second clip over 4 seconds of play runs at 0.5
      // and ends with the timer.
      grannyAnimator.speed = grannyStopDuration / GetGameTime();
    }

    public override void UpdateGamePlay()
    {
      base.UpdateGamePlay();

      if( Input.GetMouseButtonDown(0) && !ExtensionMethods.IsOverUI())
      {
        GameFailed();
      }
    }

    protected override bool TimeUpWasGameWon()
    {
      return true;
    }

    public override int GetScore()
    {
      return bIsVictory ? GetDefaultScore() : 0;
    }

  }
}
