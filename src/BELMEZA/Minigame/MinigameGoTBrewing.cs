/*
 * Tap minigame that sets the animator's DangerLevel to one minus progress each frame, so progress
 * 0.25 gives 0.75.
 */
using UnityEngine;

namespace BELMEZA.Minigame
{
  public class MinigameGoTBrewing : MiniGameTapBase
  {
    [SerializeField]
    private Animator gameCharacterAnimator;

    public override void UpdateGamePlay()
    {
      base.UpdateGamePlay();

      gameCharacterAnimator.SetFloat("DangerLevel", progress * -1 + 1);
    }
  }
}
