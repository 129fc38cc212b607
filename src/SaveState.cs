using System;
using System.Globalization;
using UnityEngine;
using BELMEZA.Minigame;

// The game's saved values, kept in PlayerPrefs (bools as 0/1 ints). Save writes a value; Flush writes the store to disk.
public static class SaveState
{
	public static readonly MinigameSaves minigame = new MinigameSaves();

	public static bool GetBool(string key)
	{
		return PlayerPrefs.GetInt(key, 0) != 0;
	}

	public static int GetInt(string key, int defaultValue = 0)
	{
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static string GetString(string key)
	{
		return PlayerPrefs.GetString(key, "");
	}

	public static void Save(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}

	public static void Save(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}

	public static void Save(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}

	public static void Flush()
	{
		PlayerPrefs.Save();
	}

	// e.g. "minigame_Normal_Extreme_highscore", "minigame_DumbestOfTheDumb_None_highscore"
	public static string ToMinigameKey(RoundType roundType, MinigameType minigameType, string name)
	{
		return "minigame_" + roundType + "_" + minigameType + "_" + name;
	}

	// e.g. "station_Extreme_stars", "station_Rio_shieldActive"
	public static string ToStationKey(StationType station, string name)
	{
		return "station_" + station + "_" + name;
	}

	// An int kept under its own key.
	public class SavedInt
	{
		readonly string key;

		public SavedInt(string key)
		{
			this.key = key;
		}

		public int value
		{
			get { return GetInt(key); }
			set { Save(key, value); }
		}
	}

	public class MinigameCounters
	{
		public readonly SavedInt numWOMSpins;

		public MinigameCounters(string prefix)
		{
			numWOMSpins = new SavedInt(prefix + "numWOMSpins");
		}
	}

	// Minigame counters over all time, and for today (the daily ones start again from 0 on a new day).
	public class MinigameSaves
	{
		const string kDailyDateKey = "minigame_daily_date";

		public readonly MinigameCounters total = new MinigameCounters("minigame_total_");
		readonly MinigameCounters today = new MinigameCounters("minigame_daily_");

		public MinigameCounters daily
		{
			get
			{
				string date = DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
				if (GetString(kDailyDateKey) != date)
				{
					today.numWOMSpins.value = 0;
					Save(kDailyDateKey, date);
				}
				return today;
			}
		}
	}
}
