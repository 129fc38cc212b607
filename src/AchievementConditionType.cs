// What an achievement's condition watches: one value per AchievementDef subclass (one table each in Defs/Achievements).
public enum AchievementConditionType
{
	Star,
	Total,
	Highscore,
	Event,
	FinishMinigame,
	Character,
	Card,
	Custom,
}
