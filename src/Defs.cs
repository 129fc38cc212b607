using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using BELMEZA.Minigame;

// The game's definitions, read once from the tables in Resources/Defs on first use.
public static class Defs
{
	public static readonly CharacterDefs characters;
	public static readonly MinigameDefs minigames;
	public static readonly MiscDefs misc;
	public static readonly CardDefs cards;
	public static readonly AchievementDefs achievements;

	static Defs()
	{
		characters = new CharacterDefs();
		characters.Init();
		minigames = new MinigameDefs();
		minigames.Init();
		misc = new MiscDefs();
		misc.Init();
		cards = new CardDefs();
		cards.Init();
		// Assigned before Init: the achievements' validation reads their groups through Defs.achievements.
		achievements = new AchievementDefs();
		achievements.Init();
	}

	internal static float ParseFloat(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}
}

// Defs/Minigames: id (prefab path under Resources/Minigames), name, world (MinigameType), weight.
// Defs/MinigameTypes: world (MinigameType), flagColor (hex RRGGBB).
public class MinigameDefs : BaseDefs
{
	readonly List<MinigameDef> all = new List<MinigameDef>();
	readonly Dictionary<MinigameType, MinigameTypeDef> types = new Dictionary<MinigameType, MinigameTypeDef>();

	public void Init()
	{
		Init("minigames");
		Parse("Defs/MinigameTypes", delegate(CSVParser.CSVFile file, CSVParser.CSVRow row) {
			var def = new MinigameTypeDef(row.data);
			types[def.type] = def;
		});
		Parse("Defs/Minigames", delegate(CSVParser.CSVFile file, CSVParser.CSVRow row) {
			all.Add(new MinigameDef(row.data));
		});
	}

	public MinigameDef Get(string id)
	{
		return all.Find(d => d.id == id);
	}

	// A world's minigames (a new list each call); None gives the mixed pool of Quick Play and Dumbest-of-the-Dumb:
	// every world's minigames but the safety game's (Train) and the Wheel of Misfortune.
	public List<MinigameDef> GetMinigames(MinigameType type)
	{
		if (type == MinigameType.None)
			return all.FindAll(d => d.type != MinigameType.Train && d.type != MinigameType.WheelOfMisfortune);
		return all.FindAll(d => d.type == type);
	}

	// The world's look; a world without a row (and None, the mixed rounds) gets the None row.
	public MinigameTypeDef GetType(MinigameType type)
	{
		MinigameTypeDef def;
		return types.TryGetValue(type, out def) ? def : types[MinigameType.None];
	}
}

// Defs/InterstitialLives: id, path (prefab under Resources), spacing, selectWeight, audio.
public class MiscDefs : BaseDefs
{
	public readonly Dictionary<string, InterstitialLifeDef> interstitialLifeDefs = new Dictionary<string, InterstitialLifeDef>();

	public void Init()
	{
		Init("misc");
		Parse("Defs/InterstitialLives", delegate(CSVParser.CSVFile file, CSVParser.CSVRow row) {
			var def = new InterstitialLifeDef(row.data);
			interstitialLifeDefs[def.id] = def;
		});
	}

	public InterstitialLifeDef GetInterstitialLife(string id)
	{
		InterstitialLifeDef def;
		interstitialLifeDefs.TryGetValue(id, out def);
		return def;
	}
}

// Defs/Characters: type (the character's id), unlockScore (0: unlocked from the start; else score-locked).
public class CharacterDefs : BaseDefs
{
	public readonly List<CharacterDef> all = new List<CharacterDef>();

	public void Init()
	{
		Init("characters");
		Parse("Defs/Characters", delegate(CSVParser.CSVFile file, CSVParser.CSVRow row) {
			all.Add(new CharacterDef(row.data));
		});
	}

	public CharacterDef Get(string id)
	{
		return all.Find(d => d.type == id);
	}
}

// Defs/Cards: id.
public class CardDefs : BaseDefs
{
	public readonly List<CardDef> all = new List<CardDef>();

	public void Init()
	{
		Init("cards");
		Parse("Defs/Cards", delegate(CSVParser.CSVFile file, CSVParser.CSVRow row) {
			all.Add(new CardDef { id = row.id });
		});
	}

	public CardDef Get(string id)
	{
		return all.Find(d => d.id == id);
	}
}
