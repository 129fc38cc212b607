/*
 * Tap minigame that sets the character animator's Success or Fail bool after the post-game delay,
 * according to the outcome.
 */
using UnityEngine;

namespace BELMEZA.Minigame
{
  public class MiniGameExtremeAnvil : MiniGameTapBase
  {
    protected override void OnPostGameDelay(bool success)
    {
      base.OnPostGameDelay(success);

      if (bIsVictory)
        charAnim.SetBool("Success", true);
      else
        charAnim.SetBool("Fail", true);
    }
  }
}
