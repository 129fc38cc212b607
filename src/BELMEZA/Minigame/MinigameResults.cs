/*
 * Snapshot of one minigame's outcome, built by MinigameManager right after scoring. Save adds one
 * to a per-game win or loss count, and LogAnalytics reports the running score.
 */
namespace BELMEZA.Minigame
{
	// How one minigame of a round went, taken when it ends (the score already added to GameStateManager's total).
	public class MinigameResults
	{
		public bool won;
		public RoundType roundType;
		public MinigameType minigameType;
		public string gameName;
		public float scoreMultiplier;
		public float levelScoreBoostMultiplier;
		public int currentScore;
		public int bonusLevelScore;
		public int bonusScoreBoost;
		public int safetyBonus;
		public int safetyBonusDifficulty;

		public MinigameResults(bool success, GameStateManager gsm, MinigameManager manager)
		{
			MiniGame minigame = manager.currentMinigame;
			won = success;
			roundType = manager.roundType;
			minigameType = minigame.def.type;
			gameName = minigame.def.id;
			scoreMultiplier = gsm.ScoreMultiplier;
			levelScoreBoostMultiplier = minigame.GetScoreBoostMultiplier();
			currentScore = gsm.Score;
			// A loss gives 0; a win with a score of 10 and a boost of 1.5 gives 15.
			bonusLevelScore = success ? UnityEngine.Mathf.RoundToInt(minigame.GetScore() * levelScoreBoostMultiplier) : 0;
			// Only the extra from the global multiplier: 15 at a multiplier of 2 rounds to 30, so
			// this is 15.
			bonusScoreBoost = UnityEngine.Mathf.RoundToInt(bonusLevelScore * scoreMultiplier) - bonusLevelScore;
			safetyBonus = gsm.SafetyBonus;
			safetyBonusDifficulty = gsm.SafetyDifficulty;
		}

		public void Save()
		{
			// The key is minigame_ plus the id plus _wins or _losses; reading and saving the same
			// key counts one more.
			SaveState.Save("minigame_" + gameName + (won ? "_wins" : "_losses"), SaveState.GetInt("minigame_" + gameName + (won ? "_wins" : "_losses")) + 1);
			SaveState.Flush();
		}

		public void LogAnalytics()
		{
			AnalyticsManager.SendGameAnalyticEvent("Minigame:" + gameName + (won ? ":Won" : ":Lost"), currentScore);
		}
	}
}
