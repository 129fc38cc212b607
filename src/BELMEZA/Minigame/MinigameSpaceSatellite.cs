/*
 * Sets up a list of satellite receivers with randomly tilted satellites and succeeds once every
 * receiver is complete. The first receiver in the list is the powered one. Below difficulty 2 the
 * first entry is dropped, so the next receiver takes its place.
 */
using BELMEZA.Utility;
using System.Collections.Generic;
using UnityEngine;

namespace BELMEZA.Minigame
{
  public class MinigameSpaceSatellite : MiniGame
  {
    [Header("Satellite Minigame")]
    [SerializeField]
    private List<SatelliteReciever> satellites;
    [SerializeField]
    private ScaledFloat minAngle;
    [SerializeField]
    private ScaledFloat maxAngle;

    protected override void InitGame()
    {
      base.InitGame();

      minAngle.UpdateScaling(GameStateManager.Instance.Difficulty);
      maxAngle.UpdateScaling(GameStateManager.Instance.Difficulty);

      if (GameStateManager.Instance.Difficulty < 2f) {
        satellites[0].OwningSatellite.gameObject.SetActive(false);
        satellites.RemoveAt(0);
      }

      for (int i = 0; i < satellites.Count; ++i) {
        if (!satellites[i].OwningSatellite) continue;

        // The tilt size lies between the scaled minimum and maximum angles, with a random sign,
        // and is applied about Z. Receivers without a satellite are skipped.
        float rand = Random.Range(minAngle.CurrentVal, maxAngle.CurrentVal) * (ExtensionMethods.RandomBool() ? -1f : 1f);
        satellites[i].OwningSatellite.transform.Rotate(Vector3.forward, rand);
      }

      satellites[0].Powered = true;
    }

    // UPDATE GAME
    public override void UpdateGamePlay()
    {
      base.UpdateGamePlay();

      // This is set again every frame, so the first receiver stays powered.
      satellites[0].Powered = true;

      for (int i = 0; i < satellites.Count; ++i)
      {
        if (!satellites[i].IsComplete()) return;
      }

      GameSucceeded();
    }
  }
}
