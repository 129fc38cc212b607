using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds serializable variable definitions keyed by tag and copies the default of each one into a
/// caller's map. The constructor creates only an empty dictionary.
/// </summary>
public class UXMParser
{
    [Serializable]
    public class Variable
    {
        public string tag;
        public string description;
        public string type;
        public string @default;
		public float min;
		public float max;
    }

	[Serializable]
	public class VariableCollection
	{
		public List<Variable> variables;
	}

	public Dictionary<string, Variable> attribs;

	public UXMParser(string jsonPath)
	{
		attribs = new Dictionary<string, Variable>();
	}

	public void CopyTo(Dictionary<string, object> map)
	{
		foreach (var entry in attribs)
		{
			// Assigning by index overwrites a key the map already has instead of throwing. The
			// default is stored as its raw string, not converted to the type the variable
			// declares.
			map[entry.Key] = entry.Value.@default;
		}
	}
}
