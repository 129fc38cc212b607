using UnityEngine;

// The settings panel's language buttons (each passes its LocManager.Languages value).
public class LanguageSettings : MonoBehaviour
{
	// Switches every localised text, image and link at once and keeps the choice for the next start.
	public void SetLanguage(int language)
	{
		LocManager.Instance.SetLanguage((LocManager.Languages)language);
		LocManager.Instance.SaveLanguageSelection();
	}
}
