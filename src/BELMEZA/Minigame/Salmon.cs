using SVGImporter;
using UnityEngine;

namespace BELMEZA.Minigame
{
	// A leaping salmon: up and back down over the jump time. A tap on it (through the game's touchCamera) catches it;
	// a leap that ends untapped in play lets it escape.
	public class Salmon : MonoBehaviour
	{
		[SerializeField] private float leapHeight = 4f;

		private MinigameOutdoorsSalmon game;
		private float duration, time, baseY;

		public void Init(MinigameOutdoorsSalmon game, float jumpDuration, int sortingLayer)
		{
			this.game = game;
			duration = jumpDuration;
			time = 0f;
			baseY = transform.localPosition.y;
			SVGRenderer art = GetComponentInChildren<SVGRenderer>();
			if (art)
				art.sortingOrder = sortingLayer;
		}

		private void Update()
		{
			time += Time.deltaTime;
			float t = time / duration;
			Vector3 p = transform.localPosition;
			transform.localPosition = new Vector3(p.x, baseY + leapHeight * 4f * t * (1f - t), p.z);
			if (Input.GetMouseButtonDown(0) && GetComponent<Collider2D>().OverlapPoint(game.touchCamera.Get3DPos(Input.mousePosition)))
			{
				game.OnTapSalmon(gameObject);
				game.RecycleSalmon(gameObject);
			}
			else if (t >= 1f)
			{
				if (game.state == MinigameStates.InPlay)
					game.SalmonEscaped(gameObject);
				else
					game.RecycleSalmon(gameObject);
			}
		}
	}
}
