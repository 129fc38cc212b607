using UnityEngine;
using System;
using System.Collections.Generic;

public class RemoteSettingsHandler : MonoBehaviour {

    // Probably not the VS-way to do this using events triggering functions in this class; maybe there's an easier 'C# subscribe' way to reach the members in here but ugh, can't be bothered.
	public static Action UpdateRemoteVariables;

    private static bool instanceCreated;

    private static DebugLogging logger = new DebugLogging(DebugLogging.DebugTypes.None, "[REMOTESETTINGS]");
    
    private static Dictionary<Keys_Ints, int> intRemoteData = new Dictionary<Keys_Ints, int>();
    private static Dictionary<Keys_Floats, float> floatRemoteData = new Dictionary<Keys_Floats, float>();
    private static Dictionary<Keys_Strings, string> stringRemoteData = new Dictionary<Keys_Strings, string>();
    private static Dictionary<Keys_Bools, bool> boolRemoteData = new Dictionary<Keys_Bools, bool>();

    // Different types of keys, used for populating dictionaries etc.

    public enum Keys_Ints {
        ValreVo_EventsVersion,
        ValreVo_FirstPrizeTokens,
        ValreVo_SecondPrizeTokens,
        ValreVo_ThirdPrizeTokens,
    }
    public enum Keys_Floats {

    }
    public enum Keys_Strings {

    }
    public enum Keys_Bools {
        ValreVo_EventsEnabled,
    }

    public static bool HasSynced {
        get;
        private set;
    }


    private void Awake() {
		if (instanceCreated) {
			Destroy(this);
			return;
		}
		instanceCreated = true;

        DontDestroyOnLoad(gameObject);

        // Subscribe to event which triggers remote settings have been synced.
        RemoteSettings.Updated += new RemoteSettings.UpdatedEventHandler(HandleRemoteUpdate);

        HandleRemoteUpdate(); // instant update on start.
    }

    /// <summary>
    /// Fires once at launch, and whenever settings are updated remotely (fetched remotely).
    /// </summary>
    void HandleRemoteUpdate() {
        logger.Log("HandleRemoveUpdate() triggered, calling PopulateDictionaries()...");

        PopulateDictionaries();
        HasSynced = true;

        // Script execution order is random regarding the remote settings, so this is why it's list of event subscribers.
        UpdateRemoteVariables?.Invoke();
    }

    /// <summary>
    /// Loads in all values from remote settings, so we have one point where we fetch them, then access those dictionary values.
    /// </summary>
    void PopulateDictionaries() {
        intRemoteData.Clear();
        floatRemoteData.Clear();
        stringRemoteData.Clear();
        boolRemoteData.Clear();

        // Int Keys
        Keys_Ints[] intKeys = (Keys_Ints[])Enum.GetValues(typeof(Keys_Ints));
        for (int i = 0; i < intKeys.Length; i++) {
            Keys_Ints key = intKeys[i];
            string keyName = key.ToString();
            if (RemoteSettings.HasKey(keyName)) { 
                int val = RemoteSettings.GetInt(keyName);
                intRemoteData.Add(key, val);
            }
        }

        // Float keys
        Keys_Floats[] floatKeys = (Keys_Floats[])Enum.GetValues(typeof(Keys_Floats));
        for (int i = 0; i < floatKeys.Length; i++) {
            Keys_Floats key = floatKeys[i];
            string keyName = key.ToString();
            if (RemoteSettings.HasKey(keyName)) {
                float val = RemoteSettings.GetFloat(keyName);
                floatRemoteData.Add(key, val);
            }
        }

        // String keys
        Keys_Strings[] stringKeys = (Keys_Strings[])Enum.GetValues(typeof(Keys_Strings));
        for (int i = 0; i < stringKeys.Length; i++) {
            Keys_Strings key = stringKeys[i];
            string keyName = key.ToString();
            if (RemoteSettings.HasKey(keyName)) {
                string val = RemoteSettings.GetString(keyName);
                stringRemoteData.Add(key, val);
            }
        }

        // Bool keys
        Keys_Bools[] boolKeys = (Keys_Bools[])Enum.GetValues(typeof(Keys_Bools));
        for (int i = 0; i < boolKeys.Length; i++) {
            Keys_Bools key = boolKeys[i];
            string keyName = key.ToString();
            if (RemoteSettings.HasKey(keyName)) {
                bool val = RemoteSettings.GetBool(keyName);
                boolRemoteData.Add(key, val);
            }
        }

        logger.Log("Populated dictionaries: " + intRemoteData.Keys.Count + " ints, " + floatRemoteData.Keys.Count + " floats, " + stringRemoteData.Keys.Count + " strings, " + boolRemoteData.Keys.Count + " bools.");
    }

    /// <summary>
    /// Returns the remote version of the given setting, or the given default value if remote settings weren't successfully synced. 
    /// Game might exit before this is called, be sure to cache these values.
    /// </summary>
    public static int GetInt(Keys_Ints _key, int _defaultValue) {
        if (!intRemoteData.ContainsKey(_key)) {
            logger.LogWarning("Key " + _key + " not found in remote data, IsSynced = '" + HasSynced + ". Using _defaultValue '" + _defaultValue + "'");
            return _defaultValue;
        }

        return intRemoteData[_key];
    }
    public static float GetFloat(Keys_Floats _key, float _defaultValue) {
        if (!floatRemoteData.ContainsKey(_key)) {
            logger.LogWarning("Key " + _key + " not found in remote data, IsSynced = '" + HasSynced + ". Using _defaultValue '" + _defaultValue + "'");
            return _defaultValue;
        }

        return floatRemoteData[_key];
    }
    public static string GetString(Keys_Strings _key, string _defaultValue) {
        if (!stringRemoteData.ContainsKey(_key)) {
            logger.LogWarning("Key " + _key + " not found in remote data, IsSynced = '" + HasSynced + ". Using _defaultValue '" + _defaultValue + "'");
            return _defaultValue;
        }

        return stringRemoteData[_key];
    }
    public static bool GetBool(Keys_Bools _key, bool _defaultValue) {
        if (!boolRemoteData.ContainsKey(_key)) {
            logger.LogWarning("Key " + _key + " not found in remote data, IsSynced = '" + HasSynced + ". Using _defaultValue '" + _defaultValue + "'");
            return _defaultValue;
        }

        return boolRemoteData[_key];
    }


}
