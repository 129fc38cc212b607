// A player's achievement: done and claimed flags saved per achievement id. The achievement runtime and its defs come
// with a later issue (AchievementDef.cs is out of the build): until then `def` holds the def fields read so far.
public class Achievement
{
	public class Def
	{
		public string id;
		public bool daily;
		public StationType location;
	}

	public Def def;

	public bool IsComplete()
	{
		return SaveState.GetBool("achievement_" + def.id + "_complete");
	}

	public bool IsClaimed()
	{
		return SaveState.GetBool("achievement_" + def.id + "_claimed");
	}
}
