/*
 * Shows a sprite for the current language: the text found for englishText in Category is used as a
 * Resources path, and a miss clears the sprite. It runs again on each LocNotifier refresh while
 * enabled.
 */
using UnityEngine;

[System.Serializable]
public class LocalisedImage
{
	public LocManager.Languages language;
	public Sprite localisedImage;
}

public class LocalisedImageSwitch : MonoBehaviour
{

	public SpriteRenderer imageToSwitch;
    public LocManager.Categories Category; // assumes that  the images are listed in the localisation file
	public string englishText = string.Empty;
	
	private bool loadedImage = false;
	
	private bool registered = false;
	public void RegisterRefreshEvent(LocNotifier notifier)
	{
		// The registered flag keeps Start and OnEnable from subscribing twice, and a missing or
		// destroyed notifier is skipped.
		if(!registered && notifier)
		{
			notifier.OnRefreshTextEvent += this.UpdateImage;
			registered = true;
		}
	}
	
	void Start()
	{
		this.RegisterRefreshEvent(LocNotifier.instance);
		
		// then refresh it
		this.UpdateImage();
	}
	void OnEnable()
	{
		this.RegisterRefreshEvent(LocNotifier.instance);
		
		this.UpdateImage();
	}
	
	void OnDisable()
	{
		if (registered)
		{
			LocNotifier.instance.OnRefreshTextEvent -= this.UpdateImage;
			registered = false;
		}
	}
	
	public void UpdateImage()
	{
		if(!LocManager.Instance)
		{
			return;
		}

		string imageId = string.Empty;
		bool foundID = LocManager.Instance.Get(Category, englishText, out imageId);
		if(foundID)
		{
			this.loadedImage = true;
			imageToSwitch.sprite = Resources.Load<Sprite>(imageId);
		}
		else
		{
			imageToSwitch.sprite = null;
		}
	}
}
