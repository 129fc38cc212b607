/*
 * Loads and saves the inventory together with a save-format version number. When the stored
 * version differs from currentSaveVersion, Load tries SaveDataConverter; if it finds nothing and
 * no version was ever stored, which reads as 0, the player starts with 3 tokens and
 * pledgedCharacter 0. The current version is then written.
 */
using UnityEngine;
using System.Collections.Generic;

public class MetaSystem {

    #region Save/Load Constants
    const string kSaveKey = "MetaSystemSaveVersion";
    const int currentSaveVersion = 1;
    #endregion

    #region Core Constants
    const int startingTokens = 3;
    #endregion

    public static void Load() {
		Inventory.Load();
		int saveVersion = SaveState.GetInt (kSaveKey, 0);

        // Save file is outdated, so run a converter then save
        if (saveVersion != currentSaveVersion) {
            Dictionary<string, object> eventData = new Dictionary<string, object>();
            if (SaveDataConverter.CheckForOldSaveData()) {
                eventData.Add("success", true);
            } else {
                eventData.Add("success", false);
                if (saveVersion == 0) {
                    SetFirstTimeValues();
                }
            }

            Save(false);
        }
    }

	/// <summary>
	/// _forceSave set's whether we want to force a PlayerPrefs.save at the end or not.
	/// </summary>
    public static void Save(bool _forceSave = false) {
		Inventory.Save();

        SaveState.Save(kSaveKey, currentSaveVersion);

        // Inventory.Save has already flushed, so this second flush covers the version key written
        // after it.
        if (_forceSave) {
            SaveState.Flush();
        }
    }

    static void SetFirstTimeValues() {
        Inventory.Currencies.Set(Inventory.CurrencyTypes.Tokens, startingTokens);
        SaveState.Save("pledgedCharacter", 0);

        Save();
    }
}
