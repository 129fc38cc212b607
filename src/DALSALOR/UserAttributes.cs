/*
 * Keeps user attributes of several types in one object map, each setter overwriting the value
 * under its key, and renders them as one line of text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



namespace DALSALOR
{
	public class UserAttributes
	{
		private readonly bool debugLogging;

		private Dictionary<string, object> attribs;

		private DebugLogging logger;

		public UserAttributes(bool debugLogging)
		{
			this.debugLogging = debugLogging;
			this.logger = new DebugLogging((!debugLogging ? DebugLogging.DebugTypes.None : DebugLogging.DebugTypes.Console), null);
			this.attribs = new Dictionary<string, object>();
		}

		private bool IsAttribEqual(string key, object value)
		{
			object storedValue;
			if (!this.attribs.TryGetValue(key, out storedValue))
			{
				return false;
			}
			// Equals on the boxed values also compares types, so a stored int 1 does not equal a
			// float 1.
			return storedValue.Equals(value);
		}

		public void SetString(string key, string value)
		{
			if (!this.IsAttribEqual(key, value))
			{
			}
			this.attribs[key] = value;
		}

		public void SetInt(string key, int value)
		{
			if (!this.IsAttribEqual(key, value))
			{
			}
			this.attribs[key] = value;
		}

		public void SetBool(string key, bool value)
		{
			if (!this.IsAttribEqual(key, value))
			{
			}
			this.attribs[key] = value;
		}

		public void SetFloat(string key, float value)
		{
			if (!this.IsAttribEqual(key, value))
			{
			}
			this.attribs[key] = value;
		}

		public string ToString()
		{
			string result = string.Empty;
			foreach (string key in this.attribs.Keys)
			{
				// Each entry appends "key: value, ", so level 3 and vip true give "level: 3, vip:
				// True, " with a trailing separator.
				result = string.Concat(result, string.Format("{0}: {1}, ", key, this.attribs[key].ToString()));
			}
			return result;
		}
	}
}
