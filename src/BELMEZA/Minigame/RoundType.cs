namespace BELMEZA.Minigame
{
	// What kind of round is played: a station's world, the mixed rounds, the safety game on the map, a tournament.
	public enum RoundType
	{
		Normal,
		Debug,
		DumbestOfTheDumb,
		QuickPlay,
		Safety,
		Tournament,
	}
}
