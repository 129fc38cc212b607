namespace BELMEZA.Minigame
{
	// A minigame's stage as the MinigameManager moves it along. Started, Paused and Unpaused only name listener callbacks.
	public enum MinigameStates
	{
		NoLoaded,
		NotStarted,
		ShowingIntro,
		PreGameDelay,
		InPlay,
		Success,
		Fail,
		PostGameDelayVictory,
		PostGameDelayDefeat,
		PostGameDelay,
		ShowingOutro,
		Started,
		Paused,
		Unpaused,
	}
}
