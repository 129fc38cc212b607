// A player's achievement: its def, and whether it is done and claimed (saved per achievement id in SaveState).
public class Achievement
{
	public readonly AchievementDef def;

	public Achievement(AchievementDef def)
	{
		this.def = def;
	}

	string Key(string name)
	{
		return "achievement_" + def.id + "_" + name;
	}

	public bool IsComplete()
	{
		return SaveState.GetBool(Key("complete"));
	}

	public bool IsClaimed()
	{
		return SaveState.GetBool(Key("claimed"));
	}

	internal void Save(bool complete, bool claimed)
	{
		SaveState.Save(Key("complete"), complete);
		SaveState.Save(Key("claimed"), claimed);
		SaveState.Flush();
	}
}
