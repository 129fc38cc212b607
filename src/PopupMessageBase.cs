/*
 * Displays one PopupInfo in a window and reports when it closes: Show keeps the info and the close
 * listener and fills the window, and either button goes through Close, which hides the window,
 * removes its image, runs that button's callback, then calls the listener.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// A popup window: shows one PopupInfo (title, message, button label, optional image) and reports which button closed it.
public class PopupMessageBase : MonoBehaviour
{
	public class PopupInfo
	{
		public string title;
		public GameObject imagePrefab;
		public string message;
		public string buttonText;
		public PopupWindowContainer.PopupIDs popupID;
		public Action confirmCallback;
		public Action cancelCallback;

		public PopupInfo(string title, GameObject imagePrefab, string message, string buttonText,
			PopupWindowContainer.PopupIDs popupID = PopupWindowContainer.PopupIDs.Default, Action confirmCallback = null, Action cancelCallback = null)
		{
			this.title = title;
			this.imagePrefab = imagePrefab;
			this.message = message;
			this.buttonText = buttonText;
			this.popupID = popupID;
			this.confirmCallback = confirmCallback;
			this.cancelCallback = cancelCallback;
		}
	}

	public Text titleText;
	public Text messageText;
	public Text buttonText;
	public Transform imageParent;

	private PopupInfo info;
	private Action<PopupInfo> onClosed;

	public void Show(PopupInfo popupInfo, Action<PopupInfo> onClosedF)
	{
		info = popupInfo;
		onClosed = onClosedF;
		// A window with texts of its own has no titleText and messageText.
		if (titleText != null) titleText.text = popupInfo.title;
		if (messageText != null) messageText.text = popupInfo.message;
		// An empty or null label shows "OK".
		buttonText.text = string.IsNullOrEmpty(popupInfo.buttonText) ? "OK" : popupInfo.buttonText;
		if (imageParent != null && popupInfo.imagePrefab != null)
			Instantiate(popupInfo.imagePrefab, imageParent);
		gameObject.SetActive(true);
	}

	// Button onClick targets.
	public void ConfirmPressed() { Close(info != null ? info.confirmCallback : null); }
	public void CancelPressed() { Close(info != null ? info.cancelCallback : null); }

	/// <summary>
	/// The info is cleared before anything runs, so a second press passes no callback and reports
	/// nothing. The button's callback runs before onClosed, so a popup that the callback requests
	/// is queued rather than shown over this one.
	/// </summary>
	private void Close(Action callback)
	{
		PopupInfo closed = info;
		info = null;
		gameObject.SetActive(false);
		// Removes the image that Show instantiated, so images do not pile up across shows.
		if (imageParent != null)
			foreach (Transform child in imageParent)
				Destroy(child.gameObject);
		if (callback != null)
			callback();
		if (onClosed != null && closed != null)
			onClosed(closed);
	}
}
