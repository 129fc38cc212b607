/*
 * Holds typed config values by key in one object map; each getter returns the stored value
 * converted to its type or, if the key is missing, stores and returns a default, and Get and
 * ToString choose the getter by KeyType.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



namespace DALSALOR
{
	public class Config
	{
		public Config.OnServerConfigUpdateF onServerConfigUpdate;

		private readonly bool debugLogging;

		private DebugLogging logger;

		private Dictionary<string, object> keyValues;

		public Config(bool debugLogging)
		{
			this.debugLogging = debugLogging;
			// Logging goes to the console only when debugLogging is true; otherwise the logger
			// type is None.
			this.logger = new DebugLogging((!debugLogging ? DebugLogging.DebugTypes.None : DebugLogging.DebugTypes.Console), null);
			this.keyValues = new Dictionary<string, object>();
			if (debugLogging)
			{
				this.logger.Log(this.Dump());
			}
		}

		public object Get(string key, Config.KeyType type)
		{
			switch (type)
			{
			case Config.KeyType.Integer:
				return this.GetInt(key);
			case Config.KeyType.String:
				return this.GetString(key);
			case Config.KeyType.Boolean:
				return this.GetBool(key);
			case Config.KeyType.Float:
				return this.GetFloat(key);
			default:
				// An unlisted KeyType yields null, which ToString turns into an empty string.
				return null;
			}
		}

		public string ToString(string key, Config.KeyType type)
		{
			object value = this.Get(key, type);
			return (value == null ? string.Empty : value.ToString());
		}

		private void AssertEditorKey(string key)
		{
		}

		public int GetInt(string key)
		{
			this.AssertEditorKey(key);
			object value;
			if (this.keyValues.TryGetValue(key, out value))
			{
				return Convert.ToInt32(value);
			}
			// Missing keys are stored with a default, so the same key read later as another type
			// is converted from it: GetInt("x") stores 1, then GetBool("x") returns
			// Convert.ToBoolean(1), which is true.
			int defaultValue = 1;
			this.keyValues.Add(key, defaultValue);
			return defaultValue;
		}

		public string GetString(string key)
		{
			this.AssertEditorKey(key);
			object value;
			if (this.keyValues.TryGetValue(key, out value))
			{
				// Returns null rather than empty when the stored value is not a string, for
				// example after GetInt stored 1 for the key.
				return value as string;
			}
			string defaultValue = string.Empty;
			this.keyValues.Add(key, defaultValue);
			return defaultValue;
		}

		public bool GetBool(string key)
		{
			this.AssertEditorKey(key);
			object value;
			if (this.keyValues.TryGetValue(key, out value))
			{
				return Convert.ToBoolean(value);
			}
			bool defaultValue = false;
			this.keyValues.Add(key, defaultValue);
			return defaultValue;
		}

		public float GetFloat(string key)
		{
			this.AssertEditorKey(key);
			object value;
			if (this.keyValues.TryGetValue(key, out value))
			{
				return Convert.ToSingle(value);
			}
			float defaultValue = 1f;
			this.keyValues.Add(key, defaultValue);
			return defaultValue;
		}

		public string Dump()
		{
			return "Dump only supported in editor";
		}

		public enum KeyType
		{
			Integer,
			String,
			Boolean,
			Float
		}

		public delegate void OnServerConfigUpdateF(List<string> changedVariables);
	}
}
