namespace BELMEZA.Minigame
{
	// The order a round's minigames are played in.
	public enum MinigameOrder
	{
		Random,
		Sequential,
	}
}
