using System;
using System.Collections.Generic;
using System.Linq;
using BELMEZA.Minigame;
using UnityEngine;

// What the player has unlocked and earned, read from and written to SaveState.
public class Unlockables
{
	public static readonly Unlockables Instance = new Unlockables();
	public static readonly CharacterUnlockables character = new CharacterUnlockables();
	public static readonly StationUnlockables station = new StationUnlockables();
	public static readonly AchievementUnlockables achievements = new AchievementUnlockables();
	public static readonly CardUnlockables cards = new CardUnlockables();
}

// Cards: one save a card of Defs.cards, whether it is unlocked and whether the player has seen it since
// (saved under "card_<id>_unlocked" and "card_<id>_seen").
public class CardUnlockables
{
	Dictionary<string, RootSave.CardSave> all;

	public Dictionary<string, RootSave.CardSave> saves
	{
		get { return all ?? (all = Defs.cards.all.ToDictionary(def => def.id, def => new RootSave.CardSave(def.id))); }
	}

	public class RootSave
	{
		// A bool kept in SaveState under its key.
		public class SavedBool
		{
			readonly string key;
			public SavedBool(string key) { this.key = key; }
			public bool value
			{
				get { return SaveState.GetBool(key); }
				set { SaveState.Save(key, value); SaveState.Flush(); }
			}
		}

		public class CardSave
		{
			public readonly SavedBool unlocked, hasSeen;
			public CardSave(string id)
			{
				unlocked = new SavedBool("card_" + id + "_unlocked");
				hasSeen = new SavedBool("card_" + id + "_seen");
			}
		}
	}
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

	// Unlocks every locked character whose unlock score the round's score reached; returns those it unlocked.
	public List<CharacterDef> UnlockByScore(int score)
	{
		List<CharacterDef> unlocked = Defs.characters.all.FindAll(def => !IsUnlocked(def) && score >= def.unlockScore);
		unlocked.ForEach(Unlock);
		return unlocked;
	}

	// Whether the player has tapped the character on the map (saved under "character_<type>_touched").
	public bool HasMapInteraction(CharacterDef def)
	{
		return SaveState.GetBool("character_" + def.type + "_touched");
	}

	public void SetMapInteractionWith(CharacterDef def)
	{
		SaveState.Save("character_" + def.type + "_touched", true);
		SaveState.Flush();
		Observers.game.Dispatch(new GameObserver.MapCharacterInteraction { def = def });
	}
}

// Achievements: the active list is every non-daily achievement plus the daily set (Config's num_daily drawn by weight from
// the daily pool within the group and category caps, the same through each daily_pool_duration hours). Each active one is
// evaluated as the events its condition names happen (signal listeners), and on completion AchievementComplete is
// dispatched. A completed one is claimed once for its reward (GameStateManager.GiveReward(rewardId)).
public class AchievementUnlockables
{
	const string kPoolKey = "achievements_daily_pool";

	public readonly List<Achievement> allActiveList = new List<Achievement>();
	readonly Dictionary<string, Achievement> all = new Dictionary<string, Achievement>();

	// (Re)starts the achievements on the current event hubs (at game start).
	public void Init()
	{
		foreach (Achievement a in allActiveList)
			Observers.RemoveAll(a, true);
		all.Clear();
		allActiveList.Clear();
		foreach (AchievementDef def in Defs.achievements.allDefsList)
			all[def.id] = new Achievement(def);
		allActiveList.AddRange(Defs.achievements.allDefsList.FindAll(def => !def.daily).ConvertAll(def => all[def.id]));
		long pool = Helpers.UnixSecondsNow() / (Math.Max(Defs.achievements.config.dailyPoolDuration, 1) * 3600L);
		List<Achievement> daily = PickDaily(new System.Random((int)pool));
		if (SaveState.GetString(kPoolKey) != pool.ToString())
		{
			// A new period starts its daily achievements afresh.
			daily.ForEach(a => a.Save(false, false));
			SaveState.Save(kPoolKey, pool.ToString());
			SaveState.Flush();
		}
		allActiveList.AddRange(daily);
		allActiveList.ForEach(Watch);
		allActiveList.ForEach(Check);
	}

	public Achievement Get(string id)
	{
		Achievement a;
		all.TryGetValue(id, out a);
		return a;
	}

	public List<Achievement> PickDaily(System.Random random)
	{
		AchievementsConfigDef config = Defs.achievements.config;
		var pool = new List<AchievementDef>(Defs.achievements.dailyDefsList);
		var counts = new Dictionary<object, int>();
		var set = new List<Achievement>();
		while (set.Count < config.numDaily && pool.Count > 0)
		{
			float total = 0f;
			pool.ForEach(d => total += Math.Max(d.weight, 0f));
			double roll = random.NextDouble() * total;
			AchievementDef def = pool.Find(d => (roll -= Math.Max(d.weight, 0f)) < 0) ?? pool[pool.Count - 1];
			pool.Remove(def);
			AchievementGroupDef group = def.group;
			if (group != null)
			{
				int inGroup, inCategory, maxCategory;
				counts.TryGetValue(group.id, out inGroup);
				counts.TryGetValue(group.category, out inCategory);
				config.dailyMaxCategoryCount.TryGetValue(group.category, out maxCategory);
				if (inGroup >= group.maxCountInDailySet || inCategory >= maxCategory)
					continue;
				counts[group.id] = inGroup + 1;
				counts[group.category] = inCategory + 1;
			}
			set.Add(all[def.id]);
		}
		return set;
	}

	void Watch(Achievement a)
	{
		switch (a.def)
		{
			case StarAchievementDef star:
				Observers.game.ListenSignal<GameObserver.StationStarHighscore>(a, ev => Check(a));
				break;
			case TotalAchievementDef total:
				Observers.system.ListenSignal<SystemObserver.AchievementComplete>(a, ev => Check(a));
				break;
			case HighscoreAchievementDef hs:
				Observers.game.ListenSignal<GameObserver.NewRoundMinigameScore>(a, ev => {
					if (ev.score >= hs.score && ev.roundType == hs.roundType && (hs.stationType == StationType.None || hs.stationType == ev.station)
						&& (hs.minigameType == MinigameType.None || hs.minigameType == ev.minigameType))
						Complete(a);
				});
				break;
			case EventAchievementDef ev when ev.nameType != null:
				if (ev.category == ObserverType.Game)
					Observers.game.ListenSignal(ev.nameType, a, e => Complete(a));
				else if (ev.category == ObserverType.Minigame)
					Observers.minigame.ListenSignal(ev.nameType, a, e => Complete(a));
				else
					Observers.system.ListenSignal(ev.nameType, a, e => Complete(a));
				break;
			case FinishMinigameAchievementDef finish:
				Observers.game.ListenSignal<GameObserver.MinigameComplete>(a, ev => {
					MiniGame minigame = MinigameManager.Instance != null ? MinigameManager.Instance.currentMinigame : null;
					float time = minigame != null ? minigame.GetGameTime() * (1f - minigame.GetTimeRemainingRatio()) : 0f;
					if ((finish.minigameId == "" || finish.minigameId == ev.results.gameName) && ev.results.won == finish.success
						&& (finish.requiredTime <= 0f || time <= finish.requiredTime))
						Complete(a);
				});
				break;
			case CharacterAchievementDef character:
				Observers.system.ListenSignal<SystemObserver.CharacterUnlocked>(a, ev => Check(a));
				Observers.game.ListenSignal<GameObserver.MapCharacterInteraction>(a, ev => Check(a));
				break;
		}
	}

	// How far the achievement is towards its goal: stars at the station, achievements completed, best score of its round
	// kind and world, characters that qualify; 1 of 1 for the one-off conditions once done.
	public int GetProgress(Achievement a, out int required)
	{
		required = 1;
		switch (a.def)
		{
			case StarAchievementDef star:
				required = star.requiredStars;
				return Math.Max(Unlockables.station.GetStarsHighscore(star.station), 0);
			case TotalAchievementDef total:
				required = total.requiredTotalAchievements;
				return all.Values.Count(x => x.IsComplete());
			case HighscoreAchievementDef hs:
				required = hs.score;
				return SaveState.GetInt(SaveState.ToMinigameKey(hs.roundType, hs.minigameType, "highscore"));
			case CharacterAchievementDef character:
				required = character.count;
				return (character.uniqueIds.Count > 0 ? character.uniqueIds : Defs.characters.all).Count(c => c != null
					&& (!character.reqUnlock || Unlockables.character.IsUnlocked(c)) && (!character.reqMapInteraction || Unlockables.character.HasMapInteraction(c)));
			default:
				return a.IsComplete() ? 1 : 0;
		}
	}

	void Check(Achievement a)
	{
		int required;
		if (!a.IsComplete() && GetProgress(a, out required) >= required)
			Complete(a);
	}

	void Complete(Achievement a)
	{
		if (a.IsComplete())
			return;
		a.Save(true, false);
		Debug.Log("achievement complete: " + a.def.id);
		Observers.system.Dispatch(new SystemObserver.AchievementComplete { achievement = a });
	}

	// Gives a completed achievement's reward once; false if it is not complete or already claimed.
	public bool Claim(Achievement a)
	{
		if (!a.IsComplete() || a.IsClaimed())
			return false;
		a.Save(true, true);
		var reward = new Reward { id = a.def.rewardId };
		if (!string.IsNullOrEmpty(reward.id))
			GameStateManager.Instance.GiveReward(reward.id);
		Debug.Log("achievement claimed: " + a.def.id + ", reward: " + reward.id);
		Observers.system.Dispatch(new SystemObserver.ReceivedReward { reward = reward });
		Observers.system.Dispatch(new SystemObserver.AchievementClaimed { achievement = a, rewards = new List<Reward> { reward } });
		return true;
	}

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
