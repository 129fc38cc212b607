using System;
using UnityEngine;

// An object shown only for one language (a logo, a screen).
[Serializable]
public class LanguageToObjectWrapper
{
	public LocManager.Languages Language;
	public GameObject Screens;
}
