/*
 * Loads tab-separated locale rows for each category from Resources, keeps the current language,
 * and answers text lookups by id. Instance finds or creates the manager, OnEnable parses every
 * category into AllText, Start picks the saved or system language, and SetLanguage makes
 * LocNotifier refresh its listeners. Get looks in one category or tries each category in enum
 * order. It falls back to the English column when a cell is empty and applies string.Format when
 * context is given. SetText writes a result into a Text or a text mesh label, and the label
 * overload also chooses a font for the language.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// manages language strings and categories
[ExecuteInEditMode]
public class LocManager : MonoBehaviour
{
    /// <summary>
    /// Each value from zero up to Count names a file Localisation/Loc_&lt;name&gt; that
    /// RefreshCategories loads; None (-1) and Count are outside every loop over categories.
    /// </summary>
    public enum Categories
    {
        None = -1,
        Overworld,
        Resources ,
        Achievements,
        Count
    }
    
    const string CSVFolderPath = "Localisation/";
    
    /// <summary>
    /// The order matches the language columns after the id in each row: English reads the first
    /// text column, Japanese the second, and so on. Count is a loop bound, not a language.
    /// </summary>
    public enum Languages
    {
        English,
        Japanese,
        Korean,
        Spanish,
        Portuguese,
        Count
    }

    [SerializeField] Languages DefaultLanguage;
    
    /// <summary>
    /// GetLanguageTMFont searches this array, and the first entry for a language wins.
    /// </summary>
    [SerializeField] TextMeshFonts[] TextMeshFontChanges;

    [SerializeField] Languages[] FontChangeLanguages;

    public Font RegularFont;
    public Font ExtraSupportFont; //for some devices with restricted fonts that cause us to load in our own fots.

    public Languages CurrentLanguage { get; private set; }

    const string PlayerPrefsKey = "CurrentLanguage";

    public static LocManager _instance;
    /// <summary>
    /// Outside play mode the getter finds a manager in the scene or creates one on a new
    /// TEMP_LOCALES object, so editor previews get an instance. In play mode it returns whatever
    /// Awake stored, which is null before the first Awake.
    /// </summary>
    public static LocManager Instance
    {
        get
        {
            if(!Application.isPlaying)
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<LocManager>();
                }
                if (_instance == null)
                {
                    _instance = (new GameObject("TEMP_LOCALES")).AddComponent<LocManager>();
                }
            }
            
            return _instance;
        }
        set { _instance = value; }
    }
    private void Awake()
    {
        if (Application.isPlaying)
        {
            // In play mode only the first manager survives; any later one destroys its whole
            // GameObject and leaves the stored instance as it was.
            if (Instance != null)
            {
                Debug.LogWarning("LocManager already exists");
                Destroy(this.gameObject);
                return;
            }
            DontDestroyOnLoad(this.gameObject);
        }

        // Outside play mode each Awake replaces the stored instance.
        Instance = this;
    }
    // Use this for initialization
    void Start()
    {
        // A choice saved by SaveLanguageSelection wins, and the system language is used otherwise.
        SetLanguage((Languages)PlayerPrefs.GetInt(PlayerPrefsKey, (int)GetInstalledLanguage()));
    }

    DebugLogging logger = new DebugLogging(DebugLogging.DebugTypes.Console);

    /// <summary>
    /// One parsed row: the first tab-separated column is the id and the rest are texts, one per
    /// language. The row A, x, y gives id A and Strings [x, y].
    /// </summary>
    public class LanguageStrings
    {
        public LanguageStrings(string[] strings)
        {
            this.id = strings[0];
            this.Strings = new string[strings.Length - 1];
            System.Array.Copy(strings, 1, this.Strings, 0, strings.Length - 1);
        }

        public string id { get; private set; }
        public bool hasId
        {
            get
            {
                return !string.IsNullOrEmpty(id);
            }
        }
        public string[] Strings { get; private set; }

        public string Get(Languages language)
        {
            // Rows with fewer columns fall back to the first language column, English; a row with
            // no language column reads as an empty cell.
            if ((int)language >= this.Strings.Length)
            {
                return this.Strings.Length > 0 ? this.Strings[0] : string.Empty;
            }

            return Strings[(int)language];
        }

        /// <summary>
        /// Ids compare case-insensitively. A row with an empty id matches on its English text
        /// instead, so such rows can be looked up by their English wording.
        /// </summary>
        public bool DoesMatch(string str)
        {
            if(hasId)
            {
                return id.ToLower().CompareTo(str.ToLower()) == 0;
            }
            else
            {
                if (string.IsNullOrEmpty(Strings[0]) == false
                && Strings[0].ToLower().CompareTo(str.ToLower()) == 0)
                    return true;
            }

            return false;
        }
    }

    Dictionary<Categories, List<LanguageStrings>> AllText = new Dictionary<Categories, List<LanguageStrings>>();

    private void OnEnable()
    {
        RefreshCategories();
    }

    // reload all locale categories
    public void RefreshCategories()
    {
        // Every category slot is replaced with a fresh parse, including any list that Add stored
        // earlier.
        for (int c = 0, length = (int)Categories.Count; c < length; c++)
        {
            AllText[(Categories)c] = LocManager.Parse((Categories)c);
        }
    }

    // add a list of language strings
    public void Add(Categories category, List<LanguageStrings> strings)
    {
        // An existing list is kept, so once RefreshCategories has run, Add leaves every category
        // from Overworld to Achievements unchanged.
        if (!AllText.ContainsKey(category))
        {
            AllText[category] = strings;
        }
    }

    // parses language strings from a text asset directly
    public static bool Parse(TextAsset asset, out List<LanguageStrings> strings)
    {
        strings = new List<LanguageStrings>();

        if (asset == null)
        {
            return false;
        }

        // Line endings are normalised so that files saved with CRLF split into the same rows.
        string fileText = asset.text.Replace("\r\n", "\n");
        string[] fileLines = fileText.Split('\n');

        int length = System.Enum.GetValues(typeof(Languages)).Length;
        for (int i = 0; i < fileLines.Length; i++)
        {
            string line = fileLines[i];
            // Blank and whitespace-only lines are dropped. A line of exactly one space is kept and
            // becomes a row with id " " and no texts.
            if (line == " " || !string.IsNullOrEmpty(line.Trim()))
            {
                // A literal backslash-n typed in a cell becomes a real line break.
                line = line.Replace("\\n", "\n");
                string[] lineStrings = line.Split('\t');

                strings.Add(new LanguageStrings(lineStrings));
            }
        }

        // Returns false only for a null asset; an empty file gives true and an empty list.
        return true;
    }

    // Parses the CSV data and returns the strings for each key
    public static List<LanguageStrings> Parse(Categories category)
    {
        // For Overworld this loads Resources/Localisation/Loc_Overworld. A missing file logs an
        // error and returns an empty list, so the category exists but matches nothing.
        string filePath = CSVFolderPath + "Loc_" + category.ToString();
        TextAsset asset = Resources.Load<TextAsset>(filePath);

        List<LanguageStrings> strings = new List<LanguageStrings>();
        if (asset == null)
        {
            Debug.LogError("Could not open CSV file Resources/" + filePath);
            return strings;
        }
        
        if (!Parse(asset, out strings))
        {
            Debug.LogError("Failed to parse CSV file Resources/" + filePath);
            return strings;
        }

        return strings;
    }
    
    public void SetLanguage(Languages language)
    {
        Languages prevLanguage = CurrentLanguage;
        CurrentLanguage = language;

        // Every listener subscribed to LocNotifier re-reads its text now; the choice is not stored
        // in PlayerPrefs until SaveLanguageSelection is called.
        if(LocNotifier.instance != null)
        {
            LocNotifier.instance.RefreshAllLocalizedText();
        }
    }

    public void SaveLanguageSelection()
    {
        PlayerPrefs.SetInt(PlayerPrefsKey, (int)CurrentLanguage);
        PlayerPrefs.Save();
    }

    private Languages GetInstalledLanguage()
    {
        // Any system language not listed maps to English.
        switch (Application.systemLanguage)
        {
            case SystemLanguage.English:
                return Languages.English;
            case SystemLanguage.Japanese:
                return Languages.Japanese;
            case SystemLanguage.Korean:
                return Languages.Korean;
            case SystemLanguage.Portuguese:
                return Languages.Portuguese;
            case SystemLanguage.Spanish:
                return Languages.Spanish;
            default:
                return Languages.English;
        }
    }
    
    // Returns the localised text Id
    public bool IsValidId(string id)
    {
        string str;
        return this.GetFromId(id, out str);
    }

    public string GetFromId(string id)
    {
        string str;
        this.GetFromId(id, out str);
        return str;
    }

    /// <summary>
    /// Unlike Get, this compares ids exactly and case-sensitively and never matches on English
    /// text. It applies no empty-cell fallback and no formatting. On a miss, str keeps the id.
    /// </summary>
    public bool GetFromId(string id, out string str)
    {
        str = id;

        if(string.IsNullOrEmpty(id))
        {
            return false;
        }

        // Categories are visited in dictionary order, and the first row with this id wins.
        foreach(KeyValuePair<Categories, List<LanguageStrings>> kvp in AllText)
        {
            List<LanguageStrings> list = kvp.Value;
            for (int i = 0; i < list.Count; i++)
            {
                if(list[i].id == id)
                {
                    str = list[i].Get(this.CurrentLanguage);
                    return true;
                }
            }
        }

        logger.LogWarning(string.Format("Failed to find locale for id {0}", id));
        return false;
    }

    // Contains a localised string based off of an id using the current language
    public bool Contains(Categories category, string id)
    {
        string result;
        return this.Get(category, id, out result, null);
    }

	public string Get(Categories category, string id, params object[] context)
	{
		string output;
		Get(category, id, out output, context);
		return output;
	}
	
	public bool Get(Categories category, string id, out string output, params object[] context)
	{
		return this.Get(category, this.CurrentLanguage, id, out output, context);
	}
    
    public string Get(string id, params object[] context)
    {
        string output;
        Get(id, out output, context);
        return output;
    }

    public bool Get(string id, out string output, params object[] context)
    {
        return Get(this.CurrentLanguage, id, out output, context);
    }

    // Gets the localised string
    public bool Get(Languages language, string id, out string output, params object[] context)
    {
        // Each category attempt resets output to the id, so after a miss in every category the
        // caller gets the id back.
        output = id;
        for(int cat = 0, count = (int)Categories.Count; cat < count; cat++)
        {
            if(Get((Categories)cat, language, id, out output, context))
            {
                return true;
            }
        }
        return false;
    }
    
    // Gets the localised string
    public bool Get(Categories category, Languages language, string id, out string output, params object[] context)
	{
        bool usedStr = false;
        // On every miss the id doubles as the output, so callers can display it as the text.
        output = id;

        List<LanguageStrings> currentCategoryStrings;
        // A category that was never loaded or added logs a warning and counts as a miss.
        if(!AllText.TryGetValue(category, out currentCategoryStrings))
        {
            Debug.LogWarning(string.Format("category {0} does not exist in locales", category));
            return false;
        }

        if (string.IsNullOrEmpty(id) == false)
        {
            LanguageStrings refStrings = null;
            for (int i = 0; i < currentCategoryStrings.Count; i++)
            {
                if (currentCategoryStrings[i].DoesMatch(id))
                {
                    refStrings = currentCategoryStrings[i];
                    break;
                }
            }

            if (refStrings != null)
            {

                // replace with english if the current language is empty
                // NEVER EVER SET THE STRING TO EMPTY IN CSV
                string lang = refStrings.Get(language);
                // For rows too short to have this language, LanguageStrings.Get has already
                // returned the first text column, so both paths end at the English text.
                if (string.IsNullOrEmpty(lang))
                {
                    lang = refStrings.Get(Languages.English);
                }

                output = lang;

                if (context != null && context.Length > 0)
                {
                    // Context fills format items: the text Got {0} coins with context [5] becomes
                    // Got 5 coins.
                    output = string.Format(output, context);
                }

                usedStr = true;
            }
        }
        return usedStr;
	}
	
	// sets text and display text to this mesh
	public bool SetText(Text text, Categories category, string id, Font originalFont = null)
	{
		string newString = Get(category, id);
		// Get returns the id itself on a miss, so this branch is reached only when id is null.
		if(newString == null)
		{
			return false;
		}
		text.text = newString;
		
		return true;
	}
	
	// sets text and display text to this mesh
	public bool SetText(UILocTextMeshLabel textMesh, Categories category, string id, Font originalFont = null)
	{
		string newString = Get(category, id);
		if(newString == null)
		{
			return false;
		}
		textMesh.TextMesh.text = newString;

        //use font for the language here
        TextMeshFonts fontToUse = GetLanguageTMFont(CurrentLanguage);
        // If there is no font entry for the current language, the label's own default font is
        // restored.
        if (fontToUse != null)
        {
            textMesh.TextMesh.font = fontToUse.Font;
        }
        else
        {
            textMesh.TextMesh.font = textMesh.DefaultFont;
        }
		
		return true;
	}

    [System.Serializable]
    public class TextMeshFonts
    {
        public Languages Language;
        public TMP_FontAsset Font;

        public TextMeshFonts(Languages _language, TMP_FontAsset _font)
        {
            Language = _language;
            Font = _font;
        }
    }

    // Returns the required font for the given language.
    public TextMeshFonts GetLanguageTMFont(Languages _language)
    {
        // Returns the first entry for the language, or null when there is none; callers treat null
        // as a request to use the original font.
        for (int i = 0; i < TextMeshFontChanges.Length; i++)
        {
            if (TextMeshFontChanges[i].Language == _language)
                return TextMeshFontChanges[i];
        }
        return null;
    }
}
