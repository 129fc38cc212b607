// Stand-in for the UniAndroidPermission plugin: answers from UnityEngine.AndroidStandIn (Permitted, PermissionGranted).
using System;
using UnityEngine;

public enum AndroidPermission
{
    READ_EXTERNAL_STORAGE
}

public class UniAndroidPermission : MonoBehaviour
{
    /// <summary>
    /// Every permission gets the same answer in this stub, unlike the plugin, which checks the
    /// named one.
    /// </summary>
    public static bool IsPermitted(AndroidPermission permission) => AndroidStandIn.Permitted;

    public static void RequestPermission(AndroidPermission permission, Action onAllow = null, Action onDeny = null)
    {
        AndroidStandIn.Permitted = AndroidStandIn.PermissionGranted;
        (AndroidStandIn.Permitted ? onAllow : onDeny)?.Invoke();
    }
}
