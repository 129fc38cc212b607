using UnityEngine;

namespace BELMEZA.Minigame
{
	// A swimmer of the life-saving game: moved by its start offset, it drifts sideways at its (signed) swim speed while
	// the game is in play, and the player drags it back. Out past a flag it is in trouble, which fails the game.
	public class WaterSavingCharacter : DraggableObject
	{
		private MinigameWaterSaving game;
		private float swimSpeed, leftFlagX, rightFlagX;
		private bool inTrouble;

		public void Init(MinigameWaterSaving game, float swimSpeed, Vector3 startOffset, float leftFlagX, float rightFlagX)
		{
			this.game = game;
			this.swimSpeed = swimSpeed;
			this.leftFlagX = leftFlagX;
			this.rightFlagX = rightFlagX;
			transform.position += startOffset;
		}

		private void Update()
		{
			if (game == null || inTrouble || game.state != MinigameStates.InPlay)
				return;
			transform.position += Vector3.right * (swimSpeed * Time.deltaTime);
			float x = transform.position.x;
			if (x >= leftFlagX && x <= rightFlagX)
				return;
			inTrouble = true;
			game.GameFailed(this);
		}
	}
}
