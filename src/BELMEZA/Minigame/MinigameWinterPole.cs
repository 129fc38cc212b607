/*
 * Wait-it-out minigame: any click outside the UI during play fails it, and reaching time up wins.
 * The character gets a Success or Failed trigger for the matching outro, and only a win earns the
 * default score.
 */
using UnityEngine;

namespace BELMEZA.Minigame
{
  public class MinigameWinterPole : MiniGame
  {
    [SerializeField]
    private Animator characterAnim;

    public override void UpdateGamePlay()
    {
      base.UpdateGamePlay();

      if ( Input.GetMouseButtonDown(0) && !ExtensionMethods.IsOverUI() )
      {
        GameFailed();
      }
    }

    protected override void ShowOutroVictory()
    {
      characterAnim.SetTrigger("Success");
    }

    protected override void ShowOutroDefeat()
    {
      characterAnim.SetTrigger("Failed");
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
