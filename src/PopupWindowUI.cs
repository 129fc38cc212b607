/*
 * Shows popups one at a time, each in the window for its kind. While one is showing, later ones
 * wait in order, and the window's close report brings up the next.
 */
using System.Collections.Generic;
using UnityEngine;

// Shows one popup at a time; later ones wait in a queue until the shown one closes.
public class PopupWindowUI : MonoBehaviour
{
	public PopupWindowContainer[] popups;

	private readonly Queue<PopupMessageBase.PopupInfo> queue = new Queue<PopupMessageBase.PopupInfo>();
	private PopupMessageBase.PopupInfo showing;

	public void PopupOrQueue(PopupMessageBase.PopupInfo info)
	{
		if (showing != null)
		{
			queue.Enqueue(info);
			return;
		}
		Show(info);
	}

	private void Show(PopupMessageBase.PopupInfo info)
	{
		showing = info;
		PopupWindowContainer window = GetWindow(info.popupID);
		// Only YesNo and ExtraLife popups get the cancel button.
		if (window.cancelButton != null)
			window.cancelButton.SetActive(info.popupID == PopupWindowContainer.PopupIDs.YesNo || info.popupID == PopupWindowContainer.PopupIDs.ExtraLife);
		window.Show(info, OnClosed);
	}

	private PopupWindowContainer GetWindow(PopupWindowContainer.PopupIDs id)
	{
		foreach (PopupWindowContainer p in popups)
			if (p.popupID == id)
				return p;
		// A kind with no window of its own uses the first window.
		return popups[0];
	}

	private void OnClosed(PopupMessageBase.PopupInfo info)
	{
		// A close report for a popup other than the shown one is ignored.
		if (showing != info)
			return;
		showing = null;
		if (queue.Count > 0)
			Show(queue.Dequeue());
	}
}
