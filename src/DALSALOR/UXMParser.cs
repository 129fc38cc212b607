/*
 * Holds described variables by name and copies their default values into a plain object map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



namespace DALSALOR
{
	public class UXMParser
	{
		public Dictionary<string, UXMParser.Variable> attribs;

		public UXMParser(string jsonPath)
		{
			this.attribs = new Dictionary<string, UXMParser.Variable>();
		}

		public void CopyTo(Dictionary<string, object> map)
		{
			foreach (KeyValuePair<string, UXMParser.Variable> attrib in this.attribs)
			{
				// Overwrites keys already in map and leaves the rest; each value is the @default
				// string as is, not converted by its type.
				map[attrib.Key] = attrib.Value.@default;
			}
		}

		[Serializable]
		public class Variable
		{
			public string tag;

			public string description;

			public string type;

			public string @default;

			public float min;

			public float max;

			public Variable()
			{
			}
		}

		[Serializable]
		public class VariableCollection
		{
			public List<UXMParser.Variable> variables;

			public VariableCollection()
			{
			}
		}
	}
}
