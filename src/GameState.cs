// The game's screens as GameStateManager routes them; None until the first state is set.
public enum GameState
{
	None,
	Intro,
	Overworld,
	Interstitial,
	InMinigame,
	Faster,
	GameOver,
	Shop,
}
