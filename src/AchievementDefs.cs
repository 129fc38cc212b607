/*
 * Loads every achievement group and achievement from CSV resources into lookup tables, then checks
 * them. Init creates the dictionaries, so it must run before Get, GetGroup or
 * AchievementDef.group. Groups are parsed first, then each achievement file in a fixed order, and
 * Add keeps allDefs, allDefsList and dailyDefsList in step. Validation only logs, so rows that
 * fail it stay loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AchievementDefs : BaseDefs {
    public Dictionary<string, AchievementDef> allDefs;
    public Dictionary<string, AchievementGroupDef> groupDefs;
    public List<AchievementDef> allDefsList;
    public List<AchievementDef> dailyDefsList;
    public AchievementsConfigDef config;




    public void Init() {
        Init("achievements");

        allDefs = new Dictionary<string, AchievementDef>();
        groupDefs = new Dictionary<string, AchievementGroupDef>();
        allDefsList = new List<AchievementDef>();
        dailyDefsList = new List<AchievementDef>();

        Parse("Defs/Achievements/Groups", delegate(CSVParser.CSVFile file, CSVParser.CSVRow row) {
            AddGroup(new AchievementGroupDef(row.data));
        });

        // allDefsList ends up in file order: stars, totals, highscores, events, finish-minigame,
        // custom, characters, then cards.
        Parse("Defs/Achievements/Stars", delegate(CSVParser.CSVFile file, CSVParser.CSVRow row) {
            Add(new StarAchievementDef(row.data));
        });

        Parse("Defs/Achievements/Totals", delegate(CSVParser.CSVFile file, CSVParser.CSVRow row) {
            Add(new TotalAchievementDef(row.data));
        });

        Parse("Defs/Achievements/Highscores", delegate(CSVParser.CSVFile file, CSVParser.CSVRow row) {
            Add(new HighscoreAchievementDef(row.data));
        });

        Parse("Defs/Achievements/Events", delegate(CSVParser.CSVFile file, CSVParser.CSVRow row) {
            Add(new EventAchievementDef(row.data));
        });

        Parse("Defs/Achievements/FinishMinigames", delegate(CSVParser.CSVFile file, CSVParser.CSVRow row) {
            Add(new FinishMinigameAchievementDef(row.data));
        });

        Parse("Defs/Achievements/Custom", delegate(CSVParser.CSVFile file, CSVParser.CSVRow row) {
            Add(new CustomAchievementDef(row.data));
        });

        Parse("Defs/Achievements/Characters", delegate(CSVParser.CSVFile file, CSVParser.CSVRow row) {
            Add(new CharacterAchievementDef(row.data));
        });

        Parse("Defs/Achievements/Cards", delegate(CSVParser.CSVFile file, CSVParser.CSVRow row) {
            Add(new CardAchievementDef(row.data));
        });


        // AchievementsConfigDef logs any missing config key and reads it as 0.
        this.config = new AchievementsConfigDef(ParseKeyValues("Defs/Achievements/Config"));

        // validate
        foreach (AchievementDef achievement in allDefs.Values) {

            // validate group
            if (string.IsNullOrEmpty(achievement.groupId)) {
                // This only logs; the achievement stays in every collection.
                Debug.LogError(string.Format("achievement '{0}' is missing a group. all achievements require a group id", achievement.id));
                continue;
            }
            if (achievement.group == null) {
                Debug.LogError(string.Format("failed to find group '{0}' for achievement '{1}'", achievement.groupId, achievement.id));
                continue;
            }
        }

#region check - for unreleased content
        // Locale keys are checked when SystemObserver.RefreshLocales is raised, not during Init,
        // and a missing key only produces a warning.
        Observers.system.ListenOnce<SystemObserver.RefreshLocales>(this, delegate (SystemObserver.RefreshLocales ev) {
            foreach (AchievementDef achievement in allDefs.Values) {
                if ( !LocManager.Instance.Contains(LocManager.Categories.Achievements, achievement.GetDescLocaleId()) ) {
                    Debug.LogWarning(string.Format("achievement '{0}' has a missing locale id '{1}'", achievement.id, achievement.GetDescLocaleId()));
                }
            }
        });
#endregion
    }

    private void Add(AchievementDef def) {
        // On a duplicate id the first definition wins and the later one goes into none of the
        // collections, so a Custom row reusing a Star id is discarded.
        if (allDefs.ContainsKey(def.id)) {
            Debug.LogError(string.Format("Found duplicate achievement id '{0}'", def.id));
            return;
        }
        allDefs.Add(def.id, def);
        allDefsList.Add(def);

        if (def.daily) {
            dailyDefsList.Add(def);
        }
    }

    private void AddGroup(AchievementGroupDef def) {
        if (groupDefs.ContainsKey(def.id)) {
            Debug.LogError(string.Format("Found duplicate achievement group id '{0}'", def.id));
            return;
        }
        groupDefs.Add(def.id, def);
    }

    public AchievementDef Get(string id) {
        // Dictionary.TryGetValue throws on a null key, hence the guard. An unknown id leaves def
        // at its default, null.
        if (id == null) { return null; }
        AchievementDef def;
        allDefs.TryGetValue(id, out def);
        return def;
    }
    
    public AchievementGroupDef GetGroup(string id) {
        // The same null-guarded lookup as Get, over the group table.
        if (id == null) { return null; }
        AchievementGroupDef def;
        groupDefs.TryGetValue(id, out def);
        return def;
    }
}
