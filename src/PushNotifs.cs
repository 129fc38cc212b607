using UnityEngine;

// Push notifications are a device service (none on this host): Init only says so.
public static class PushNotifs
{
	public static void Init()
	{
		Debug.Log("PushNotifs: no notification service on this device");
	}
}
