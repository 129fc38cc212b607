/*
 * Keeps a URL looked up by englishText in Category, refreshed on enable and on each LocNotifier
 * refresh, and opens it when OpenURL is called.
 */
using UnityEngine;

public class LocalisedURLOpener : MonoBehaviour 
{
	public LocManager.Categories Category;
	private string urlToOpen;
	public string defaultUrlToOpen;
	public string englishText = string.Empty;
	
	private bool registered = false;

	public void RegisterRefreshEvent(LocNotifier notifier)
	{
		if(!registered)
		{
			notifier.OnRefreshTextEvent += this.RefreshText;
			registered = true;
		}
	}
	
	void OnEnable()
	{
		this.RegisterRefreshEvent(LocNotifier.instance);
		this.RefreshText();
	}
	
	void OnDisable()
	{
		LocNotifier.instance.OnRefreshTextEvent -= this.RefreshText;
		registered = false;
	}
	
	public void RefreshText()
	{
		// On a miss urlToOpen holds englishText itself; only a found but empty entry takes
		// defaultUrlToOpen.
		bool found = LocManager.Instance.Get(Category, englishText, out urlToOpen);
        if ( found == true && string.IsNullOrEmpty(urlToOpen) == true )
		{
			urlToOpen = defaultUrlToOpen;
		}
	}
	
	public void OpenURL()
	{
		Application.OpenURL(urlToOpen);
	}
}
