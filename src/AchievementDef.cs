/*
 * Turns one CSV row into a typed achievement definition. AchievementDef reads the eight shared
 * columns (0 to 7), and each subclass reads its own columns from kOffset onward, so every row is a
 * shared prefix followed by a kind-specific suffix. Each subclass reports its kind through
 * GetConditionType, picks a default icon in GetIconPath, and exports its condition fields as a
 * string-keyed dictionary. Some constructors resolve references while parsing: enum names,
 * character and card ids, and reflected types. When one of those lookups fails, they log an error
 * and keep going instead of throwing.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using BELMEZA.Minigame;

public static class CurrentBundleVersion {
    public static readonly string Version = "2.6";
    public static readonly string BuildDate = "2019-04-15";
}

/// <summary>
/// The shared columns are, in order: 0 id, 1 weight, 2 daily flag, 3 group id, 4 reward id, 5
/// locale override, 6 icon and 7 location. The array must hold at least eight entries (plus each
/// subclass's extra columns), or indexing throws IndexOutOfRangeException.
/// </summary>
public abstract class AchievementDef {

    public readonly string id;
    public readonly float weight;
    /// <summary>
    /// When a definition is added, AchievementDefs also puts rows with this flag set into
    /// dailyDefsList.
    /// </summary>
    public readonly bool daily;
    public readonly string groupId;
    public readonly string rewardId;
    public readonly string overrideLocaleId;
    public readonly string icon;
    public readonly StationType location;

    /// <summary>
    /// Index of the first subclass-specific column, since the base constructor uses columns 0 to 7;
    /// data[kOffset + 1] is therefore column 9.
    /// </summary>
    protected const int kOffset = 8;
    protected const string kIconsPath = "Achievements/Icons/";

    /// <summary>
    /// Looked up through Defs.achievements on every read and never cached. It is null when groupId
    /// is null or names no loaded group, a case AchievementDefs.Init logs during validation.
    /// </summary>
    public AchievementGroupDef group {
        get { return Defs.achievements.GetGroup(groupId); }
    }

    public abstract AchievementConditionType GetConditionType();
    public abstract Dictionary<string, System.Object> ToDictionary();

    protected AchievementDef(string[] data) {
        id = data[0];
        // Convert parses with the invariant culture (the CSV's dot decimals) and turns a null string
        // into 0; malformed text throws.
        weight = Convert.ToSingle(data[1], System.Globalization.CultureInfo.InvariantCulture);
        daily = Helpers.ParseBool(data[2]);
        groupId = data[3];
        rewardId = Convert.ToString(data[4]); // reward id shouldnt be an object reference but the name
        overrideLocaleId = data[5];
        icon = data[6];
        location = Helpers.ParseEnum<StationType>(data[7]);
    }

    /// <summary>
    /// The star icon is the fallback when the icon column is null or empty. An empty icon gives
    /// "Achievements/Icons/Icn_Achievement_Star", while icon "Foo" gives "Achievements/Icons/Foo".
    /// </summary>
    public virtual string GetIconPath() {
        return kIconsPath + (String.IsNullOrEmpty(icon) ? "Icn_Achievement_Star" : icon);
    }

    /// <summary>
    /// A non-empty override column wins; otherwise the key is built from the id, so id "win_3" maps
    /// to "achievement_win_3". AchievementDefs checks this key against the Achievements locale
    /// category.
    /// </summary>
    public virtual string GetDescLocaleId() {
        if (!String.IsNullOrEmpty(overrideLocaleId)) {
            return overrideLocaleId;
        } else {
            return "achievement_" + id;
        }
    }
}

public class StarAchievementDef : AchievementDef {

    public readonly StationType station;
    public readonly int requiredStars;

    public StarAchievementDef(string[] data) : base(data) {
        this.station = Helpers.ParseEnum<StationType>(data[kOffset + 0]);
        // Convert.ToInt32 turns a null string into 0 and throws FormatException on empty or
        // non-numeric text.
        this.requiredStars = Convert.ToInt32(data[kOffset + 1]);
    }

    public override AchievementConditionType GetConditionType() {
        return AchievementConditionType.Star;
    }

    public override string GetIconPath() {
        return kIconsPath + (String.IsNullOrEmpty(icon) ? "Icn_Achievement_Star" : icon);
    }

    /// <summary>
    /// Enums are exported here as their names. EventAchievementDef, CharacterAchievementDef and
    /// CardAchievementDef store the enum values themselves.
    /// </summary>
    public override Dictionary<string, System.Object> ToDictionary() {
        return new Dictionary<string, System.Object>() {
            { "station", station.ToString() },
            { "requiredStars", requiredStars},
        };
    }
}

public class TotalAchievementDef : AchievementDef {

    public readonly int requiredTotalAchievements;

    public TotalAchievementDef(string[] data) : base(data) {
        // This is the only extra column; the same Convert.ToInt32 rules apply (null gives 0, bad
        // text throws).
        this.requiredTotalAchievements = Convert.ToInt32(data[kOffset + 0]);
    }

    public override AchievementConditionType GetConditionType() {
        return AchievementConditionType.Total;
    }

    public override Dictionary<string, System.Object> ToDictionary() {
        return new Dictionary<string, System.Object>() {
            { "requiredTotalAchievements", requiredTotalAchievements }
        };
    }
}

public class HighscoreAchievementDef : AchievementDef {

    public readonly int score;
    public readonly StationType stationType;
    public readonly MinigameType minigameType;
    public readonly RoundType roundType;

    /// <summary>
    /// Reads four extra columns, in order: score, station, minigame and round.
    /// </summary>
    public HighscoreAchievementDef(string[] data) : base(data) {
        this.score = Convert.ToInt32(data[kOffset + 0]);
        this.stationType = Helpers.ParseEnum<StationType>(data[kOffset + 1]);
        this.minigameType = Helpers.ParseEnum<MinigameType>(data[kOffset + 2]);
        this.roundType = Helpers.ParseEnum<RoundType>(data[kOffset + 3]);
    }

    public override AchievementConditionType GetConditionType() {
        return AchievementConditionType.Highscore;
    }

    public override string GetIconPath() {
        // Defaults to the run icon instead of the star icon the base class uses.
        return kIconsPath + (String.IsNullOrEmpty(icon) ? "Icn_Achievement_Run" : icon);
    }

    public override Dictionary<string, System.Object> ToDictionary() {
        return new Dictionary<string, System.Object>() {
            { "score", score },
            { "stationType", stationType.ToString() },
            { "minigameType", minigameType.ToString() },
            { "roundType", roundType.ToString() },
        };
    }
}

public class EventAchievementDef : AchievementDef {

    public readonly ObserverType category;
    public readonly Type nameType;

    public EventAchievementDef(string[] data) : base(data) {
        this.category = Helpers.ParseEnum<ObserverType>(data[kOffset + 0]);

        // A '+' in a reflection name marks a nested type. If the category prints as "System" and
        // the name column is "RefreshLocales", the string is "SystemObserver+RefreshLocales",
        // meaning SystemObserver.RefreshLocales. With no assembly qualifier, Type.GetType searches
        // only the calling assembly and mscorlib.
        string typeFullName = string.Format("{0}Observer+{1}", category.ToString(), data[kOffset + 1]);
        this.nameType = Type.GetType(typeFullName);
        // A miss is logged but not thrown, which leaves nameType null; ToDictionary then reports a
        // null name.
        if (nameType == null) {
            Debug.LogError( string.Format("failed to find observer event type name '{0}'", typeFullName) );
        }
    }

    public override AchievementConditionType GetConditionType() {
        return AchievementConditionType.Event;
    }

    public override Dictionary<string, System.Object> ToDictionary() {
        return new Dictionary<string, System.Object>() {
            { "category", category },
            { "name", nameType?.ToString() }
        };
    }
}

public class FinishMinigameAchievementDef : AchievementDef {

    public readonly string minigameId;
    public readonly bool success;
    public readonly float requiredTime;

    public FinishMinigameAchievementDef(string[] data) : base(data) {
        this.minigameId = data[kOffset + 0];
        // Convert.ToBoolean accepts "True" or "False" in any letter case and reads null as false;
        // any other text throws FormatException.
        this.success = Convert.ToBoolean(data[kOffset + 1]);
        // The invariant culture makes "1.5" mean one and a half whatever the device locale is.
        this.requiredTime = Convert.ToSingle(data[kOffset + 2], System.Globalization.CultureInfo.InvariantCulture);
    }

    public override AchievementConditionType GetConditionType() {
        return AchievementConditionType.FinishMinigame;
    }

    public override string GetIconPath() {
        return kIconsPath + (String.IsNullOrEmpty(icon) ? "Icn_Achievement_Run" : icon);
    }

    public override Dictionary<string, System.Object> ToDictionary() {
        return new Dictionary<string, System.Object>() {
            { "minigame_id", minigameId },
            { "success", success },
            { "required_time", requiredTime },
        };
    }
}

public class CharacterAchievementDef : AchievementDef {

    public readonly int count;
    public readonly bool reqMapInteraction;
    public readonly bool reqUnlock;
    public readonly CharacterThemeType reqTheme;
    public readonly List<CharacterDef> uniqueIds;

    public CharacterAchievementDef(string[] data) : base(data) {

        count = Helpers.ParseInt(data[kOffset + 0]);
        reqMapInteraction = Helpers.ParseBool(data[kOffset + 1]);
        reqUnlock = Helpers.ParseBool(data[kOffset + 2]);
        reqTheme = Helpers.ParseEnum<CharacterThemeType>(data[kOffset + 3]);

        uniqueIds = new List<CharacterDef>();
        // A null or empty column leaves uniqueIds empty. Otherwise the ids are split on '&', so
        // "a&b" produces two lookups.
        if (!string.IsNullOrEmpty(data[kOffset+4])) {
#region validation
            string[] ids = data[kOffset+4].Split('&');
            foreach(string idStr in ids) {
                CharacterDef character = Defs.characters.Get(idStr);
                if (character == null) {
                    Debug.LogError(string.Format("failed to find character id '{0}' in achievement def '{1}'", idStr, this.id));
                }
                // The lookup result is appended even when it is null, so uniqueIds holds one entry
                // per listed id, in listed order.
                uniqueIds.Add(character);
            }
#endregion
        }
    }

    public override AchievementConditionType GetConditionType() {
        return AchievementConditionType.Character;
    }

    public override string GetIconPath() {
        return kIconsPath + (String.IsNullOrEmpty(icon) ? "Icn_Achievement_Run" : icon);
    }

    public override Dictionary<string, System.Object> ToDictionary() {
        return new Dictionary<string, System.Object>() {
            { "count", count },
            { "req_map_interaction", reqMapInteraction },
            { "req_unlock", reqUnlock },
            { "req_theme", reqTheme },
        };
    }
}

public class CardAchievementDef : AchievementDef {

    public readonly int count;
    public readonly bool reqUnlock;
    public readonly CardSetType reqSet;
    public readonly List<CardDef> uniqueIds;

    public CardAchievementDef(string[] data) : base(data) {

        count = Helpers.ParseInt(data[kOffset + 0]);
        reqUnlock = Helpers.ParseBool(data[kOffset + 1]);
        reqSet = Helpers.ParseEnum<CardSetType>(data[kOffset + 2]);

        uniqueIds = new List<CardDef>();
        // This is the same '&'-separated id list as in CharacterAchievementDef, resolved through
        // Defs.cards; unknown ids are logged and stored as null.
        if (!string.IsNullOrEmpty(data[kOffset+3])) {
#region validation
            string[] ids = data[kOffset+3].Split('&');
            foreach(string idStr in ids) {
                CardDef card = Defs.cards.Get(idStr);
                if (card == null) {
                    Debug.LogError(string.Format("failed to find card id '{0}' in achievement def '{1}'", idStr, this.id));
                }
                uniqueIds.Add(card);
            }
#endregion
        }
    }

    public override AchievementConditionType GetConditionType() {
        return AchievementConditionType.Card;
    }

    public override string GetIconPath() {
        return kIconsPath + (String.IsNullOrEmpty(icon) ? "Icn_Achievement_Run" : icon);
    }

    public override Dictionary<string, System.Object> ToDictionary() {
        return new Dictionary<string, System.Object>() {
            { "count", count },
            { "req_set", reqSet },
        };
    }
}

public class CustomAchievementDef : AchievementDef {

    public readonly Type conditionType;
    public readonly string[] context;

    public CustomAchievementDef(string[] data) : base(data) {

        // Column 8 names the condition class without its suffix, so "Foo" is resolved as a type
        // named "FooAchievement" with the same assembly scope as the event lookup. A miss is
        // logged and leaves conditionType null.
        string typeFullName = string.Format("{0}Achievement", data[kOffset + 0]);
        this.conditionType = Type.GetType(typeFullName);
        if (this.conditionType == null) {
            Debug.LogError( string.Format("failed to find custom achievement type '{0}'", typeFullName) );
        }

        string contextCSV = data[kOffset + 1];
        // Null is replaced so Split can run. An empty column then gives a one-element array
        // holding an empty string, and "a&b" gives {"a", "b"}.
        if (contextCSV == null) {
            contextCSV = string.Empty;
        }
        this.context = contextCSV.Split('&');
    }

    public override AchievementConditionType GetConditionType() {
        return AchievementConditionType.Custom;
    }

    /// <summary>
    /// Stores the Type object and the array itself, not strings.
    /// </summary>
    public override Dictionary<string, System.Object> ToDictionary() {
        return new Dictionary<string, System.Object>() {
            { "condition", conditionType },
            { "context", context },
        };
    }
}
