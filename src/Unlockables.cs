using System.Collections.Generic;
using UnityEngine;

// What the player has unlocked and earned, read from and written to SaveState.
public class Unlockables
{
	public static readonly Unlockables Instance = new Unlockables();
	public static readonly CharacterUnlockables character = new CharacterUnlockables();
	public static readonly StationUnlockables station = new StationUnlockables();
	public static readonly AchievementUnlockables achievements = new AchievementUnlockables();
}

// Characters: the start ones are always unlocked, a score-locked one once unlocked (saved under "character_<type>_unlocked").
public class CharacterUnlockables
{
	static string UnlockedKey(CharacterDef def)
	{
		return "character_" + def.type + "_unlocked";
	}

	public bool IsUnlocked(CharacterDef def)
	{
		return def.unlockScore <= 0 || SaveState.GetBool(UnlockedKey(def));
	}

	public bool IsAllUnlocked()
	{
		return Defs.characters.all.TrueForAll(IsUnlocked);
	}

	// The locked character with the lowest unlock score, or null when all are unlocked.
	public CharacterDef GetNextScoreLocked()
	{
		CharacterDef next = null;
		foreach (CharacterDef def in Defs.characters.all)
			if (!IsUnlocked(def) && (next == null || def.unlockScore < next.unlockScore))
				next = def;
		return next;
	}

	public void Unlock(CharacterDef def)
	{
		if (IsUnlocked(def))
			return;
		SaveState.Save(UnlockedKey(def), true);
		SaveState.Flush();
		Debug.Log("character unlocked: " + def.type);
		Observers.system.Dispatch(new SystemObserver.CharacterUnlocked { def = def });
	}
}

// Achievements come with a later issue: none are active yet.
public class AchievementUnlockables
{
	public readonly List<Achievement> allActiveList = new List<Achievement>();

	public bool IsClaimed(Achievement achievement)
	{
		return achievement.IsClaimed();
	}

	// Display order: finished unclaimed ones first, then unfinished, then claimed; the list's order otherwise.
	public void Sort(List<Achievement> list)
	{
		var sorted = new List<Achievement>(list);
		list.Clear();
		list.AddRange(sorted.FindAll(a => a.IsComplete() && !a.IsClaimed()));
		list.AddRange(sorted.FindAll(a => !a.IsComplete()));
		list.AddRange(sorted.FindAll(a => a.IsComplete() && a.IsClaimed()));
	}
}
