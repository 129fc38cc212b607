/*
 * Escape minigame whose victory outro keeps the rat running, faster than its normal speed by
 * ratSpeedMultiplierVictory.
 */
using UnityEngine;

namespace BELMEZA.Minigame
{
	public class MinigameMedievalPlague : MinigameTapToEscapeBase
	{
    [SerializeField]
    private float ratSpeedMultiplierVictory = 6f;

    public override void OutroUpdate()
    {
      base.OutroUpdate();

      // The target x advances at the scaled speed times the multiplier. The rat closes 4% of the
      // remaining gap each frame, and its y and z stay at 0.
      enemyDesiredPos += enemyMoveSpeed.CurrentVal * Time.deltaTime * ratSpeedMultiplierVictory;
      enemy.transform.position = new Vector3(Mathf.Lerp(enemy.transform.position.x, enemyDesiredPos, 0.04f), 0, 0);
    }
  }
}
