using System;
using BELMEZA.Minigame;

// The map's stations: which round each starts, and what the player earned there (saved by MinigameRoundResults:
// stars under SaveState.ToStationKey(station, "stars"), shields under ToStationKey(station, "shieldActive")).
public class StationUnlockables
{
	// A world's station plays a Normal round of that world; Dumbest-of-the-Dumb and Hatches (Quick Play) mix all worlds.
	public static void GetMinigameStartInfo(StationType station, out RoundType roundType, out MinigameType minigameType)
	{
		switch (station)
		{
			case StationType.DumbestOfTheDumb:
				roundType = RoundType.DumbestOfTheDumb;
				minigameType = MinigameType.None;
				break;
			case StationType.Hatches:
				roundType = RoundType.QuickPlay;
				minigameType = MinigameType.None;
				break;
			default:
				roundType = RoundType.Normal;
				minigameType = (MinigameType)Enum.Parse(typeof(MinigameType), station.ToString());
				break;
		}
	}

	// The station a round belongs to; rounds of no station (safety game, debug, tournament) give Hatches, which shows no stars.
	public static StationType GetStationFrom(RoundType roundType, MinigameType minigameType)
	{
		StationType station;
		if (roundType == RoundType.DumbestOfTheDumb)
			return StationType.DumbestOfTheDumb;
		if (roundType == RoundType.Normal && Enum.TryParse(minigameType.ToString(), out station))
			return station;
		return StationType.Hatches;
	}

	public static int GetTotalShieldCount()
	{
		int count = 0;
		foreach (StationType station in Enum.GetValues(typeof(StationType)))
			if (SaveState.GetInt(SaveState.ToStationKey(station, "shieldActive")) > 0)
				count++;
		return count;
	}

	// Best stars (0..3) of the station, or -1 if never played there.
	public int GetStarsHighscore(StationType station)
	{
		return SaveState.GetInt(SaveState.ToStationKey(station, "stars"), -1);
	}
}
