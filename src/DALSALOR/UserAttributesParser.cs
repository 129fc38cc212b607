/*
 * Holds attributes by name, each pairing a Type with a default value; the constructor starts with
 * an empty map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



namespace DALSALOR
{
	public class UserAttributesParser
	{
		public Dictionary<string, UserAttributesParser.Attrib> attribs;

		public UserAttributesParser(string xmlPath)
		{
			this.attribs = new Dictionary<string, UserAttributesParser.Attrib>();
		}

		public class Attrib
		{
			public Type type;

			public object defaultValue;
		}
	}
}
