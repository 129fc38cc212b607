using UnityEngine;

namespace BELMEZA.Minigame
{
	// A log or the crocodile crossing its row: x = arriveX + speed·(t − arriveTime), t the seconds played. Its collider
	// carries the player; the crocodile's head collider (at its front, it faces the way it swims) bites.
	public class RiverObstacle : MonoBehaviour
	{
		[SerializeField] private Collider2D head;

		private MinigameOutdoorsRiver game;
		private float arriveX, arriveTime, speed, time;

		public void SetTargetAtTime(MinigameOutdoorsRiver game, int row, float arriveX, float arriveTime, float speed)
		{
			this.game = game;
			this.arriveX = arriveX;
			this.arriveTime = arriveTime;
			this.speed = speed;
			Vector3 s = transform.localScale;
			transform.localScale = new Vector3(speed < 0f ? -Mathf.Abs(s.x) : Mathf.Abs(s.x), s.y, s.z);
			transform.localPosition = new Vector3(arriveX - speed * arriveTime, game.GetRowHeight(row), 0f);
		}

		private void Update()
		{
			if (game == null || game.state != MinigameStates.InPlay)
				return;
			time += Time.deltaTime;
			Vector3 p = transform.localPosition;
			transform.localPosition = new Vector3(arriveX + speed * (time - arriveTime), p.y, p.z);
		}

		public bool Carries(Vector3 point) => GetComponent<Collider2D>().OverlapPoint(point);
		public bool Bites(Vector3 point) => head && head.OverlapPoint(point);
	}
}
