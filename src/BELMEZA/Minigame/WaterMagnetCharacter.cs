using UnityEngine;

namespace BELMEZA.Minigame
{
	// The diver of the magnet game: while the game is in play it travels up at its speed, and while the finger is down
	// (anywhere) its x follows the finger within [minX, maxX]. Touching a mine reports the hit to the game.
	public class WaterMagnetCharacter : MonoBehaviour
	{
		private float speed, minX, maxX;
		private MinigameWaterMagnet game;

		public void Init(float speed, float minX, float maxX, MinigameWaterMagnet game)
		{
			this.speed = speed;
			this.minX = minX;
			this.maxX = maxX;
			this.game = game;
		}

		private bool InPlay => game != null && game.state == MinigameStates.InPlay;

		private void Update()
		{
			if (!InPlay)
				return;
			Vector3 position = transform.position;
			position.y += speed * Time.deltaTime;
			if (Input.GetMouseButton(0))
				position.x = Mathf.Clamp(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, minX, maxX);
			transform.position = position;
		}

		private void OnTriggerEnter2D(Collider2D mine)
		{
			if (InPlay)
				game.PlayerHitMine(mine.gameObject);
		}
	}
}
