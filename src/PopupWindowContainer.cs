using UnityEngine;

// The popup window for one kind of popup (PopupIDs); a Yes/No kind also shows its cancel button.
public class PopupWindowContainer : PopupMessageBase
{
	public enum PopupIDs
	{
		Default,
		YesNo,
		ExtraLife,
		UpdatePopup,
		AllShieldsReward,
	}

	public PopupIDs popupID;
	public GameObject cancelButton;
}
