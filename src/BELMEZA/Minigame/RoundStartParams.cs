using System;

namespace BELMEZA.Minigame
{
	// How a round is started: its kind and world, who hears each minigame's results, and what leaving from pause does.
	public class RoundStartParams
	{
		public RoundType roundType;
		public MinigameType minigameType;
		public Action<MinigameResults> onMinigameFinished;
		public bool singleMinigameRound;
		public Action onPauseExit;
	}
}
