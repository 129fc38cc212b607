/*
 * Reuses the potion rotation round but locks the rotator until IntroAnimOver releases it
 * counter-clockwise. The defeat outro is deferred until TransitionToFail is called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BELMEZA.Minigame {
  public class MinigameTrackHammer : MinigameMedievalPotion
  {
    [SerializeField]
    private Animator character;
    private bool transitionToFail;

    protected override void InitGame() {
      base.InitGame();

      rotator.RotationDir = RotatableCircle.RotateDirection.Stuck;
    }

    /// <summary>
    /// This empty override means the base intro is not shown.
    /// </summary>
    protected override void ShowIntro() {
      
    }

    public void IntroAnimOver() {
      rotator.RotationDir = RotatableCircle.RotateDirection.CCW;
      SetIntroOver();
    }

    protected override void ShowOutroDefeat() {
      transitionToFail = true;
    }

    public void TransitionToFail() {
      // Acts only after ShowOutroDefeat has set the flag. Update(0f) makes the fail animator
      // evaluate at once, before the character is hidden.
      if (transitionToFail) {
        failAnims[0].gameObject.SetActive(true);
        failAnims[0].GetComponent<Animator>().Update(0f);
        character.gameObject.SetActive(false);

        BindUpNotifies();
      }
    }
  }
}
