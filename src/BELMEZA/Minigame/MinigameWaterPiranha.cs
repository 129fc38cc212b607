/*
 * Tap-to-escape variant that drifts the piranhas right during the pre-game delay and left during
 * the outro. Once an animation loop ends with them outside the camera view, the success art
 * replaces the minigame root.
 */
using UnityEngine;

namespace BELMEZA.Minigame
{
  public class MinigameWaterPiranha : MinigameTapToEscapeBase
  {

    [SerializeField]
    private GameObject minigameRoot;
    [SerializeField]
    private float piranhasIntroSpeed;
    [SerializeField]
    private float piranhasOutroSpeed;

    protected override void Update()
    {
      base.Update();

      if( state == MinigameStates.PreGameDelay )
      {
        enemy.transform.position += Vector3.right * piranhasIntroSpeed * Time.deltaTime;
      }
    }

    protected override void ShowOutroVictory()
    {
    }

    public override void OutroUpdate()
    {
      base.OutroUpdate();

      enemy.transform.position += Vector3.left * piranhasOutroSpeed * Time.deltaTime;
    }

    public void AnimLoopFinished()
    {
      // Does nothing unless the outro is running and the camera check reports the enemy outside
      // the view.
      if( state != MinigameStates.ShowingOutro || Camera.main.CameraContainsPointOrthographic(Vector2.one * -2.0f, enemy.transform.position))
      {
        return;
      }

      successAnims[0].SetActive(true);
      minigameRoot.SetActive(false);

      BindUpNotifies();
    }

  }
}
