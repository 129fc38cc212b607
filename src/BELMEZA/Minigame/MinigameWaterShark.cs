/*
 * Jump-over-the-shark minigame: a click outside the UI starts a character jump, while a shark
 * repeatedly sweeps from sharkStartX toward sharkEndX at a difficulty-scaled speed. If the shark's
 * x lies inside the collision band while the character is collidable, the game fails, and
 * surviving to time up wins. Animation callbacks toggle collidability at jump altitude and clear
 * the jumping flag on landing. Update keeps the boat audio in step with the jump state.
 */
using UnityEngine;

namespace BELMEZA.Minigame
{
  public class MinigameWaterShark : MiniGame
  {
    #region Hierarchy Data
    [Header("Water Shark - Hierarchy")]
    [SerializeField]
    private Animator charAnim;
    [SerializeField]
    private Animator sharkAnim;
    [SerializeField]
    private Transform sharkPivot;
    #endregion

    #region Tuning Data
    [Header("Water Shark - Tuning")]
    [SerializeField]
    private float sharkStartX = 5.5f;
    [SerializeField]
    private float sharkCollideStartX = -2.5f;
    [SerializeField]
    private float sharkCollideEndX = -4.5f;
    [SerializeField]
    private float sharkEndX = -6.5f;
    [SerializeField]
    private Utility.ScaledFloat preGameTimeScaled = new Utility.ScaledFloat(2.5f, 0.6667f, 0.3333f );
    [SerializeField]
    private Utility.ScaledFloat speed = new Utility.ScaledFloat( 0.6667f, 1.0f );
    [SerializeField]
    private Utility.ScaledFloat sharkSpeed = new Utility.ScaledFloat( 1.0f, 2.0f, 2.0f );
    [SerializeField]
    private Utility.ScaledFloat charAnimSpeed = new Utility.ScaledFloat( 1.0f, 2.0f, 2.0f );
    [SerializeField, Range(0.0f,1.0f)]
    private float         sharkStartAnimProgress = 0.2f;
    #endregion

    #region MainGame
    private bool          isJumping = false;
    /// <summary>
    /// Offscreen waits for nextSharkStartTime; every other state advances the sweep.
    /// </summary>
    private SharkStates   sharkState;
    private float         nextSharkStartTime;
    /// <summary>
    /// Sweep fraction, 0 at sharkStartX and 1 at sharkEndX; the pass ends once it exceeds 1.
    /// </summary>
    private float         sharkProgress;
    private Vector3       sharkLocalPos;
    /// <summary>
    /// Cleared between the high and low altitude callbacks, which is the only time the shark can
    /// cross the band without failing the game.
    /// </summary>
    private bool          characterIsCollidable;

    protected override void InitGame()
    {
      base.InitGame();

      // Update tuning properties
      preGameTimeScaled.UpdateScaling( GameStateManager.Instance.Difficulty);
      speed.UpdateScaling( GameStateManager.Instance.Difficulty);
      sharkSpeed.UpdateScaling( GameStateManager.Instance.Difficulty);
      charAnimSpeed.UpdateScaling( GameStateManager.Instance.Difficulty);

      // Setup values for starting the game
      PreGameTime = preGameTimeScaled.CurrentVal;
      charAnim.speed = charAnimSpeed.CurrentVal;
      isJumping           = false;
      characterIsCollidable = true;

      // Only x is replaced, so the pivot keeps its scene y and z; the same vector is reused later
      // to place the shark animator.
      sharkLocalPos       = sharkPivot.localPosition;
      sharkLocalPos.x     = sharkStartX;
      sharkPivot.localPosition = sharkLocalPos;
    }

    protected override void StartGame()
    {
      base.StartGame();
      ResetSharkState();
    }

    private void ResetSharkState()
    {
      sharkState          = SharkStates.Offscreen;

      // With more than 1.5 s left, the next pass starts 0 to 1 s from now; otherwise
      // float.MaxValue keeps the shark offscreen for the rest of the game.
      if( miniGameTimeRemaining > 1.5f )
      {
        nextSharkStartTime  = Time.time + Random.Range(0f, 1f);
      }
      else
      {
        nextSharkStartTime = float.MaxValue;
      }
    }

    public override void UpdateGamePlay()
    {
      base.UpdateGamePlay();

      UpdateCharacter();
      UpdateShark();
    }

    protected override void Update()
    {
      base.Update();

      // Outside the pre-game delay and play, all four shark sounds are stopped. During them
      // exactly one boat loop plays: the plain one mid-jump and the water one otherwise.
      if( state != MinigameStates.PreGameDelay && state != MinigameStates.InPlay )
      {
        AudioController.Stop("SharkJump_Boat");
        AudioController.Stop("SharkJump_Jump");
        AudioController.Stop("SharkJump_BoatWithWater");
        AudioController.Stop("SharkJump_Land");
      }else
      {
				if(isJumping)
				{
					AudioController.Stop("SharkJump_BoatWithWater");
					if(!AudioController.IsPlaying("SharkJump_Boat"))
						AudioController.Play("SharkJump_Boat");
				}
				else
				{
					AudioController.Stop("SharkJump_Boat");
					if(!AudioController.IsPlaying("SharkJump_BoatWithWater"))
						AudioController.Play("SharkJump_BoatWithWater");
				}
      }
    }

    private void UpdateCharacter()
    {
      // Jumps cannot be chained, because isJumping stays true until OnCharacterJumpLanded clears
      // it.
      if( isJumping == false && Input.GetMouseButtonDown(0) && !ExtensionMethods.IsOverUI() )
      {
        charAnim.SetTrigger("Jump");
				AudioController.Play("SharkJump_Jump");
        isJumping = true;
      }
    }

    private void UpdateShark()
    {
      switch( sharkState )
      {
        case SharkStates.Offscreen:
        {
          if( Time.time > nextSharkStartTime )
          {
            sharkProgress = 0.0f;
            sharkState = SharkStates.ComingOnScreen;
          }
          break;
        }

        default:
        {
          // Progress grows by sharkSpeed per second, so a speed of 2 finishes a pass in about half
          // a second.
          sharkProgress += sharkSpeed.CurrentVal * Time.deltaTime;

          // With start 5.5 and end -6.5, progress 0.75 gives x = 5.5 + 0.75 * -12 = -3.5, which is
          // inside the default band of -2.5 to -4.5.
          sharkLocalPos.x = Mathf.LerpUnclamped(sharkStartX, sharkEndX, sharkProgress);
          sharkAnim.transform.localPosition = sharkLocalPos;

          // Past 1, the pass is over and the state returns to Offscreen. Otherwise the jump
          // animation fires once, when progress first passes sharkStartAnimProgress.
          if( sharkProgress > 1.0f )
          {
            ResetSharkState();
          }
          else if( sharkState == SharkStates.ComingOnScreen && sharkProgress > sharkStartAnimProgress )
          {
            sharkAnim.SetTrigger("Jump");
            sharkState = SharkStates.Jumping;
          }

          // Checked on every frame of a pass, including the frame that resets it; one frame with x
          // strictly between the band edges while collidable is enough to fail.
          if( characterIsCollidable && sharkLocalPos.x < sharkCollideStartX && sharkLocalPos.x > sharkCollideEndX )
          {
            GameFailed();
          }

          break;
        }
      }
    }

    protected override bool TimeUpWasGameWon()
    {
      return true;
    }

		public override int GetScore()
		{
			return bIsVictory ? GetDefaultScore() : 0;
		}

    /// <summary>
    /// Re-enables jumping and plays the landing sound.
    /// </summary>
    public void OnCharacterJumpLanded()
    {
      isJumping = false;
			AudioController.Play("SharkJump_Land");
    }

    /// <summary>
    /// Makes the shark harmless until OnCharacterAltitudeLow restores collision.
    /// </summary>
    public void OnCharacterAltitudeHigh()
    {
      characterIsCollidable = false;
    }

    public void OnCharacterAltitudeLow()
    {
      characterIsCollidable = true;
    }
    #endregion

    #region Nested Types
    private enum SharkStates
    {
      Offscreen       = 0,
      ComingOnScreen  = 1,
      Jumping         = 2,
    }
    #endregion

  }
}
