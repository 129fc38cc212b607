/*
 * Timed-bar minigame in which a touch with the bar centred succeeds and a touch anywhere else
 * fails.
 */
using UnityEngine;

namespace BELMEZA.Minigame
{
  public class MinigameOutdoorsChopping : MinigameTimedInteractBase
  {
    [Header("Minigame Jousting")]
    [SerializeField]
    private Animator minigameAnimator;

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
