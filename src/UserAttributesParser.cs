/*
 * Keeps each attribute's type and default value by name. The constructor creates only an empty
 * dictionary.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class UserAttributesParser
{
	public class Attrib {
		public Type type;
		public object defaultValue;
	}

	public Dictionary<string, Attrib> attribs;
	
	public UserAttributesParser(string xmlPath)
	{
		attribs = new Dictionary<string, Attrib>();
	}
}
