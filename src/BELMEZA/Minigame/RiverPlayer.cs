using System;
using UnityEngine;

namespace BELMEZA.Minigame
{
	// The crosser, starting on the near bank: each tap in play hops one row up. Landing where the row's obstacle
	// carries it (and not on the crocodile's head) rides it; anything else is the water. Past the last row is the far bank.
	public class RiverPlayer : MonoBehaviour
	{
		public Action CharacterDiedDelegate, CharacterWonDelegate;

		[SerializeField] private MinigameOutdoorsRiver game;

		private int row = -1;
		private bool over;
		private RiverObstacle riding;
		private Vector3 offset;

		private void Update()
		{
			if (riding)
				transform.position = riding.transform.position + offset;
			if (over || game.state != MinigameStates.InPlay || !Input.GetMouseButtonDown(0) || ExtensionMethods.IsOverUI())
				return;
			row++;
			transform.localPosition = new Vector3(transform.localPosition.x, game.GetRowHeight(row), 0f);
			riding = game.GetObstacleInRow(row);
			Vector3 at = transform.position;
			if (row < game.NumSpawns && riding && riding.Carries(at) && !riding.Bites(at))
			{
				offset = at - riding.transform.position;
				return;
			}
			over = true;
			riding = null;
			Action result = row >= game.NumSpawns ? CharacterWonDelegate : CharacterDiedDelegate;
			if (result != null)
				result();
		}
	}
}
