/*
 * Timed-bar minigame in which a touch while the bar is centred wins and any other touch loses. The
 * outro animator is set to Success or Fail to match.
 */
using UnityEngine;

namespace BELMEZA.Minigame
{
	public class MinigameMedievalJousting : MinigameTimedInteractBase
	{
		[Header("Minigame Jousting")]

		[SerializeField]
		private Animator minigameAnimator;

    protected override void ShowOutroVictory()
    {
      base.ShowOutroVictory();

      minigameAnimator.SetBool("Success", true);
    }

    protected override void ShowOutroDefeat()
    {
      base.ShowOutroDefeat();

      minigameAnimator.SetBool("Fail", true);
    }

    protected override void OnTouchBar()
    {
      if (IsBarInCenter())
      {
        GameSucceeded();
      }
      else
      {
        GameFailed();
      }
    }
  }
}
