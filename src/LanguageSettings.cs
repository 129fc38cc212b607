using UnityEngine;

// The settings panel's language buttons (each passes its LocManager.Languages value) and the device region line.
public class LanguageSettings : MonoBehaviour
{
	[SerializeField] private LocaleTextUI regionText;

	private void OnEnable()
	{
		regionText.SetLocaleText("settings_region", RegionDetect.GetRegion());
	}

	// Switches every localised text, image and link at once and keeps the choice for the next start.
	public void SetLanguage(int language)
	{
		LocManager.Instance.SetLanguage((LocManager.Languages)language);
		LocManager.Instance.SaveLanguageSelection();
	}
}
