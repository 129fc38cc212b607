/*
 * Runs a tap-to-escape minigame. The enemy's target x drifts by a scaled speed each frame, and
 * each click not over UI pushes it back by the tap power. The enemy eases toward that target, and
 * the game is lost once its x passes 0. Surviving until time runs out wins.
 */
using BELMEZA.Minigame;
using UnityEngine;

namespace BELMEZA.Minigame
{
	public class MinigameTapToEscapeBase : MiniGame
	{
		[Header("Minigame Tap To Escape")]
		[SerializeField] protected GameObject enemy;
		[SerializeField] protected GameObject player;
		[SerializeField] protected Utility.ScaledFloat enemyMoveSpeed;
		[SerializeField] protected Utility.ScaledFloat tapPower;
		[SerializeField] protected float enemyLerpSpeed;

		protected float enemyDesiredPos;

		protected override void InitGame( )
		{
			base.InitGame( );
			tapPower.UpdateScaling( GameStateManager.Instance.Difficulty );
			enemyMoveSpeed.UpdateScaling( GameStateManager.Instance.Difficulty );
		}

		protected override void StartGame( )
		{
			base.StartGame( );
			enemyDesiredPos = enemy.transform.position.x;
		}

		public override void UpdateGamePlay( )
		{
			base.UpdateGamePlay( );

			// The speed is per second; at 2 units/s and 60 fps the target moves about 0.033 per
			// frame.
			enemyDesiredPos += enemyMoveSpeed.CurrentVal * Time.deltaTime;

			if( Input.GetMouseButtonDown( 0 ) && !ExtensionMethods.IsOverUI( ) )
				enemyDesiredPos -= tapPower.CurrentVal;

			// enemyLerpSpeed is a fraction per frame; 0.1 covers 10% of the remaining gap each
			// frame.
			enemy.transform.position = new Vector3( Mathf.Lerp( enemy.transform.position.x, enemyDesiredPos, enemyLerpSpeed ), enemy.transform.position.y, enemy.transform.position.z );

			// This tests the eased position, not the target, so a tap still helps until the
			// visible enemy crosses 0.
			if( enemy.transform.position.x > 0 )
				GameFailed( );
		}

		protected override bool TimeUpWasGameWon( ) => true;

		public override int GetScore( ) => bIsVictory ? GetDefaultScore( ) : 0;

	}
}
