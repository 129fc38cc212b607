using UnityEngine;

/// <summary>
/// Which language an entry applies to, plus a multiplier on the cached prefab font size.
/// </summary>
[System.Serializable]
public class LanguageInfoBase
{
    public LocManager.Languages language;
    public float sizeMultiplier = 1.0f;

    /// <summary>
    /// The object overload also requires the same language.
    /// </summary>
    public override bool Equals(object obj)
    {
        return Equals(obj as LanguageInfoBase, false);
    }

    /// <summary>
    /// ignoreLanguage lets entries for different languages be compared on their settings alone.
    /// </summary>
    public virtual bool Equals(LanguageInfoBase otherBase, bool ignoreLanguage)
    {
        if (otherBase == null)
            return false;

        if (!ignoreLanguage)
        {
            if (this.language != otherBase.language)
                return false;
        }

        if (sizeMultiplier != otherBase.sizeMultiplier)
            return false;

        return true;
    }
}

// A class to store the editor's GUI data for language UI.
public class LocaleTextEditorData
{
    public int selectedViewLanguageIndex;
}

public interface ILocaleTextUIBase
{
    string GetLocaleId();
    bool IsInitialised();
    bool IsEnabled();
    void InvalidatePrevCache();
    GameObject GetGameObject();
    void UpdateLanguage(LocManager.Languages newLanguage);
    LanguageInfoBase GetDefaultLanguageInfo();
    LanguageInfoBase GetCurrentLanguageInfo();
    LocaleTextEditorData GetEditorData();
}

/// <summary>
/// Caches the prefab font size once, keeps a default and a current language info, and refreshes
/// when the language changes.
/// </summary>
[ExecuteInEditMode]
public abstract class LocaleTextUIBase<LanguageInfo> : MonoBehaviour, ILocaleTextUIBase where LanguageInfo : LanguageInfoBase
{
    // Returns the font size of the UI element.
    public abstract float GetTextSize();

    // Returns the language info array.
    public abstract LanguageInfo[] GetInfo();

    public bool inEditor { get { return Application.isPlaying == false; } }

    public LanguageInfo defaultLanguageInfo { get; protected set; }
    public LanguageInfo currentLanguageInfo { get; protected set; }

    [SerializeField] protected string localeId;
    protected object[] localeContext;
    protected string rawText;
    protected bool usingLocaleText = false;

    public bool initialised { get; private set; }
    [SerializeField] protected float prevTextSize;

    [SerializeField] protected bool cachedPrevValues = false;

    // store the editor data
    private LocaleTextEditorData editorData;

    // Initalise events
    public virtual void Init()
    {
        if (initialised == true)
        {
            return;
        }
        
        // Set before OnEnable is called below. OnEnable calls Init while the flag is false, so
        // setting it later would recurse.
        initialised = true;
        // Subscribes only in play mode; the edit-mode instance is not relied on.
        if(!inEditor)
    	{
        	LocNotifier.instance.OnRefreshTextEvent += this.OnLocalesRefreshed;
    	}

        // try to run onenable if this is run early (before awake)
        this.OnEnable();
    }

    protected virtual void OnEnable()
    {
        if (initialised == false)
        {
            Init();
        }
        // cache the prev font size of the prefab
        if(!cachedPrevValues)
        {
            // Serialized, so it keeps the prefab's size across enables until InvalidatePrevCache
            // clears the flag.
            prevTextSize = GetTextSize();
            cachedPrevValues = true;
        }

        // Enabling always switches back to locale-id mode, even if raw text had been set.
        usingLocaleText = true;

        // OnDisable unsubscribes, so every enable subscribes again (once: -= first).
        if(!inEditor)
        {
            LocNotifier.instance.OnRefreshTextEvent -= this.OnLocalesRefreshed;
            LocNotifier.instance.OnRefreshTextEvent += this.OnLocalesRefreshed;
        }

        // make sure it is up to date
        this.UpdateLanguage(LocManager.Instance.CurrentLanguage);
    }
    
    protected virtual void OnDisable()
    {
        if(!inEditor)
    	{
        	LocNotifier.instance.OnRefreshTextEvent -= this.OnLocalesRefreshed;
    	}
    }

    // update the current language from the locale loc
	private void OnLocalesRefreshed()
	{
		this.UpdateLanguage(LocManager.Instance.CurrentLanguage);
	}

    // sets the locale id to set this UI element to.
    public abstract void SetLocaleText(string newId, params object[] context);
    
    // sets the raw text to set this UI element to.
	public abstract void SetRawText(string newText);

    // returns the locale id used. If using raw text it returns the raw text.
    public string GetLocaleId()
    {
        if(usingLocaleText)
        {
            // In raw-text mode this returns the raw text instead of an id.
            return localeId;
        }
        return rawText;
    }

    // interface method
    public bool IsInitialised()
    {
        return initialised;
    }

    public bool IsEnabled()
    {
        return enabled;
    }

    public void InvalidatePrevCache()
    {
        // The next OnEnable then recaptures the size, and in subclasses the font and position.
        cachedPrevValues = false;
    }

    public GameObject GetGameObject()
    {
        return this.gameObject;
    }

    public virtual void UpdateLanguage(LocManager.Languages newLanguage)
    {
        // The default follows the new language. The first matching entry in GetInfo wins; with no
        // match the default applies (multiplier 1, no offset).
        defaultLanguageInfo.language = newLanguage;
        currentLanguageInfo = defaultLanguageInfo;
        foreach(LanguageInfo info in GetInfo())
        {
            if(newLanguage == info.language)
            {
                currentLanguageInfo = info;
                break;
            }
        }
        
        this.Refresh();
    }
    
    public abstract void Refresh();

    public LanguageInfoBase GetDefaultLanguageInfo()
    {
        return defaultLanguageInfo;
    }

    public LanguageInfoBase GetCurrentLanguageInfo()
    {
        return currentLanguageInfo;
    }

    public LocaleTextEditorData GetEditorData()
    {
        return editorData;
    }

    protected virtual void Update()
    {
        
    }
}
