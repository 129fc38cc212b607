using UnityEngine;
using System.Collections.Generic;

namespace BELMEZA.Minigame
{
  /// <summary>
  /// Doors-closing game: touching every active limb after the doors shut wins.
  /// </summary>
  public class MiniGameTrainForcing : MiniGame
  {
    #region Hierarchy Data
    [Header("Forcing - Hierarchy")]
    [SerializeField]
    private GameObject[] limbs;
    [SerializeField]
    private Animator characterAnim;	// Play the character animation here.
    #endregion

    #region Internal Variables
    private float gameTime = 0f;
    private int numLimbsMoved = 0;
    private List<int> limbsActive = null;	// The list of active 'safe' limbs.
    #endregion

    #region Game
    protected override void InitGame()
    {
      base.InitGame();

      BELMEZA.Utility.ScaledFloat scaleFloat = new Utility.ScaledFloat(1.0f, 3.0f, 3.0f);
      scaleFloat.UpdateScaling(GameStateManager.Instance.SafetyDifficulty);
      List<int> indexList = new List<int>();

      // Create the list of indices for all limbs in the level
      for (int i = 0; i < limbs.Length; i++)
      {
        indexList.Add(i);
      }

      // From the list, make random choicies and remove that index from the list.
      limbsActive = new List<int>();
      // indexList.Count shrinks as each index is removed, so this picks ceil(n/2) distinct limbs
      // at random. For example, 4 limbs give 2 and 5 give 3.
      for (int i = 0; i < indexList.Count; i++)
      {
        limbsActive.Add(indexList.RemoveRandomInList());
      }

      // Turn all of the collision detection (2D colliders) off
      for (int i = 0; i < limbs.Length; ++i)
      {
        // Limbs stay untouchable until DoorsClosed, so none can be counted before the doors shut.
        limbs[i].gameObject.SetActive(false);
      }

      // Define how long the user has to get their limbs (game) out of the way.
      TotalGameTime.UpdateScaling(GameStateManager.Instance.SafetyDifficulty);

      // We can't update TotalGameTime during gameplay, so we store it here.
      gameTime = TotalGameTime.CurrentVal;
    }

    public override float GetGameTime()
    {
      return gameTime;
    }

    public void DoorsClosed()
    {
      // Turn the allowed limbs on during the closing of the doors.
      // No sense in a failed state being directly after success.
      for (int i = 0; i < limbsActive.Count; ++i)
      {       
        limbs[limbsActive[i]].gameObject.SetActive(true);
      }
    }

    public void LimbTouched()
    {
      // Player has successfully moved their limb out of the door's reach.
      numLimbsMoved++;
      // Wins on the touch that brings the count to the number of active limbs. Inactive limbs are
      // never enabled, so they cannot add to it.
      if (numLimbsMoved == limbsActive.Count)
      {
        GameSucceeded();
      }
    }

    protected override void GameSucceeded()
    {
      base.GameSucceeded();
      characterAnim.SetTrigger("Success");

      AudioController.Play("Force_TrainAway");
    }

    protected override void GameFailed()
    {
      base.GameFailed();
      characterAnim.SetTrigger("Fail");

      AudioController.Play("Force_TrainAway");
    }

    #endregion

  }
}
