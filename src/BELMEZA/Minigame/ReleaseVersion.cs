namespace BELMEZA.Minigame
{
	// The game release that brought a minigame in.
	public enum ReleaseVersion
	{
		Original,
		Version_1_9_5,
	}
}
