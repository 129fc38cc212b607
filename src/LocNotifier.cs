using System;
using UnityEngine;

// Tells every localised text, image and link to refresh when the language changes, and dispatches RefreshLocales.
public class LocNotifier : MonoBehaviour
{
	public static LocNotifier instance;

	public event Action OnRefreshTextEvent;

	private void Awake()
	{
		instance = this;
	}

	public void RefreshAllLocalizedText()
	{
		if (OnRefreshTextEvent != null)
			OnRefreshTextEvent();
		Observers.system.Dispatch(new SystemObserver.RefreshLocales());
	}
}
