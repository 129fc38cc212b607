using UnityEngine;

namespace BELMEZA.Minigame
{
	// How a round went: its score and safety bonus, and whether the Wheel of Misfortune unlocked a character.
	public class MinigameRoundResults
	{
		// The round score a station's first, second and third star needs.
		static readonly int[] starScores = { 100, 300, 600 };

		public RoundType roundType;
		public MinigameType minigameType;
		public int baseScore;
		public int safetyBonus;
		public int numMinigamesPlayed;
		public bool didUnlockCharacter;
		public CharacterDef unlockedCharacter;

		public MinigameRoundResults(GameStateManager gsm, MinigameManager manager)
		{
			roundType = manager.roundType;
			minigameType = manager.roundParams.minigameType;
			baseScore = gsm.Score;
			safetyBonus = gsm.SafetyBonus;
			numMinigamesPlayed = manager.NumMinigamesPlayed;
		}

		public void AddUnlockedWOMCharacter(CharacterDef def)
		{
			Unlockables.character.Unlock(def);
			unlockedCharacter = def;
			didUnlockCharacter = true;
		}

		public int GetStars()
		{
			int stars = 0;
			while (stars < starScores.Length && baseScore + safetyBonus >= starScores[stars])
				stars++;
			return stars;
		}

		// Keeps the best score of the round's kind and world, and the station's best star count.
		public void Save()
		{
			int score = baseScore + safetyBonus;
			string highscoreKey = SaveState.ToMinigameKey(roundType, minigameType, "highscore");
			if (score > SaveState.GetInt(highscoreKey))
				SaveState.Save(highscoreKey, score);

			StationType station = StationUnlockables.GetStationFrom(roundType, minigameType);
			int numStarsPrev = Unlockables.station.GetStarsHighscore(station);
			int numStars = GetStars();
			if (numStars > numStarsPrev)
			{
				SaveState.Save(SaveState.ToStationKey(station, "stars"), numStars);
				Observers.game.Dispatch(new GameObserver.StationStarHighscore() { station = station, numStars = numStars, numStarsPrev = numStarsPrev });
			}
			// A round with all three stars wins the station's shield (1: newly won; the map shows it, then keeps it as 2).
			string shieldKey = SaveState.ToStationKey(station, "shieldActive");
			if (numStars == starScores.Length && station != StationType.Hatches && SaveState.GetInt(shieldKey) == 0)
				SaveState.Save(shieldKey, 1);
			SaveState.Flush();

			// A score past a locked character's unlock score unlocks it (shown on the game-over screen).
			foreach (CharacterDef def in Unlockables.character.UnlockByScore(score))
			{
				unlockedCharacter = def;
				didUnlockCharacter = true;
			}

			Observers.game.Dispatch(new GameObserver.NewRoundMinigameScore() {
				score = score, numStars = numStars, numStarsPrev = numStarsPrev,
				roundType = roundType, minigameType = minigameType, station = station
			});
		}

		public void LogAnalytics()
		{
			AnalyticsManager.SendGameAnalyticEvent("Round:" + roundType + ":" + minigameType + ":Score", baseScore + safetyBonus);
		}
	}
}
