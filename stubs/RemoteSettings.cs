// Stand-in for Unity's legacy Remote Settings (UnityEngine.RemoteSettings). The values come from a flat JSON object
// in the file the host names in SettingsFile (null = no settings). Setting SettingsFile or calling ForceUpdate
// (re)loads it and raises Updated.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();
        public static event UpdatedEventHandler Updated;

        static string settingsFile;
        static Dictionary<string, JToken> values = new Dictionary<string, JToken>();

        public static string SettingsFile
        {
            get { return settingsFile; }
            set { settingsFile = value; ForceUpdate(); }
        }

        public static void ForceUpdate()
        {
            var loaded = new Dictionary<string, JToken>();
            if (settingsFile != null)
                foreach (var p in JObject.Parse(File.ReadAllText(settingsFile)).Properties()) loaded[p.Name] = p.Value;
            values = loaded;
            Updated?.Invoke();
        }

        static T Get<T>(string key, T defaultValue)
        {
            return values.TryGetValue(key, out JToken v) ? v.ToObject<T>() : defaultValue;
        }

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static bool GetBool(string key, bool defaultValue = false) { return Get(key, defaultValue); }
    }
}
