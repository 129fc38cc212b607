using System;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Localisation class for UI (Canvas) text, can auto update text based on locale system.
/// </summary>
[RequireComponent(typeof(Text))]
[ExecuteInEditMode]
public class LocaleTextUI : LocaleTextUIBase<LocaleTextUI.LanguageInfo>
{
	/// <summary>
	/// Per-language overrides for legacy Text: only a position offset on top of the base size
	/// multiplier.
	/// </summary>
	[Serializable]
	public class LanguageInfo : LanguageInfoBase
	{
		public Vector3 positionOffset = Vector3.zero;
		
		public override bool Equals(LanguageInfoBase otherBase, bool ignoreLanguage)
		{
			if (!base.Equals(otherBase, ignoreLanguage))
				return false;

			LanguageInfo other = otherBase as LanguageInfo;
			if (other == null)
				return false;

			if (positionOffset != other.positionOffset)
				return false;

			return true;
		}
	}
	
	[SerializeField] private LanguageInfo[] info;
	[SerializeField] public bool enablePositionOffset = false;
	
    // store the original position of the Text components
	[HideInInspector][SerializeField]
	protected Vector3 prevLocalPosition;

	public Text text { get; private set; }

	protected override void OnEnable()
	{
		text = GetComponent<Text>();

		// A fresh default is made on every enable. UpdateLanguage writes the chosen language into
		// it.
		defaultLanguageInfo = new LanguageInfo();
		currentLanguageInfo = defaultLanguageInfo;
		
		// cache the original scale, font, localise pos of the prefab
		if(!cachedPrevValues )
		{
			// Captured only on the first enable, so offsets always apply to the prefab's position.
			prevLocalPosition = transform.localPosition;
		}

		base.OnEnable();
	}
	
	// Have to call this to edit it.
	public void Replace(string newId, LanguageInfo[] newInfo)
	{
		this.Init();
		this.localeId = newId;
		this.info = newInfo;
		
		this.UpdateLanguage(this.defaultLanguageInfo.language);
		this.Refresh();
	}

    // returns the raw size used for the UI element
    public override float GetTextSize()
	{
		return text.fontSize;
    }

    // Interface method. Cannot reset locale context.
    public override void SetLocaleText(string newId, params object[] context)
    {
        localeId = newId;
        localeContext = context;
        usingLocaleText = true;

        Refresh();
    }

	// Interface method. To show Raw English (Not Locale) Text.
	public override void SetRawText(string newText)
	{
		rawText = newText;
		usingLocaleText = false;

		Refresh();
	}
	
	// Updates the text to match whatever the current language is
	public override void Refresh()
	{
		// Does nothing until Init has run.
		if(initialised == false)
		{
			return;
		}
		if(usingLocaleText)
		{
			// When the id is not found, rawText becomes the id itself.
			LocManager.Instance.Get(currentLanguageInfo.language, localeId, out this.rawText, localeContext);
			text.text = rawText;
		}
		else
		{
			text.text = rawText;
		}
		
		// Adjust the text size
		text.fontSize = (int)(prevTextSize * currentLanguageInfo.sizeMultiplier);
		
		if(this.enablePositionOffset)
		{
			this.transform.localPosition = this.prevLocalPosition + currentLanguageInfo.positionOffset;
		}
	}
	
	public override LanguageInfo[] GetInfo()
    {
        if (info == null)
        {
            info = new LanguageInfo[0];
        }

        return info;
    }
}
