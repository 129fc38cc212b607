/*
 * Keeps a difficulty-scaled number of pluckable polyps, hides the rest, and spawns an alien at the
 * pointer each time one is plucked. Victory is checked only after a pluck and succeeds once every
 * remaining polyp is complete. Running out of time is a loss.
 */
using BELMEZA.Utility;
using System.Collections.Generic;
using UnityEngine;

namespace BELMEZA.Minigame
{
  public class MinigameSpaceExtraction : MiniGame
  {
    [SerializeField]
    private ExtractionAlien alienPrefab;
    [SerializeField]
    private List<PluckableObject> polyps;
    [SerializeField]
    private Transform spawnTrans;
    [SerializeField]
    private TouchCamera touchCamera;
    [SerializeField]
    private ScaledFloat numSpawns;


    protected override void InitGame()
    {
      base.InitGame();

      numSpawns.UpdateScaling(GameStateManager.Instance.Difficulty);

      // The cast truncates, so 8 polyps with 5.5 spawns gives (int)2.5 = 2 removals, leaving 6.
      var removeCount = (int)(polyps.Count - numSpawns.CurrentVal);
      for (int i = 0; i < removeCount; ++i)
      {
        var toRemove = polyps.RemoveRandomInList();
        toRemove.gameObject.SetActive(false);
      }

			foreach(var p in polyps)
      {
        p.OnPluckedDelegate += OnPlucked;
      }
    }

    protected void OnPlucked(PluckableObject _plucked)
    {
      if (!_plucked)
        return;

      // The pointer position is projected through the touch camera and flattened to z = 0. The
      // alien is parented under spawnTrans and given the same camera.
      Vector3 spawnPos = touchCamera.Get3DPos(Input.mousePosition);

      spawnPos.z = 0f;

      ExtractionAlien newAlien = Instantiate(alienPrefab, spawnPos, Quaternion.identity, spawnTrans);

			newAlien.touchCam = touchCamera;
			CheckVictory();
    }

    private void CheckVictory()
		{
      foreach(var p in polyps)
      {
        if (!p.IsComplete())
          return;
      }

      GameSucceeded();
		}

    protected override bool TimeUpWasGameWon()
    {
      return false;
    }
  }
}
