// Stand-in for the Upsight SDK (analytics and managed variables; root Config.cs and RewardsListener.cs use it).
// No server: it keeps what it is given (the sync flag, and the managed variables the host puts in
// Upsight.managedVariables) and prints the calls with Debug.Log; it never synchronises, so the sync event never fires.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class UpsightReward { }
public class UpsightPurchase { }

public static class UpsightManager
{
#pragma warning disable 67
    public static event Action<List<string>> managedVariablesDidSynchronizeEvent;
#pragma warning restore 67
    public static void init() { Debug.Log("[Upsight] init"); }
}

public static class Upsight
{
    public static readonly Dictionary<string, object> managedVariables = new Dictionary<string, object>();
    public static bool shouldSynchronizeManagedVariables;

    public static void setShouldSynchronizeManagedVariables(bool shouldSynchronize)
    {
        shouldSynchronizeManagedVariables = shouldSynchronize;
        Debug.Log("[Upsight] synchronise managed variables: " + shouldSynchronize);
    }

    static T Get<T>(string key, T fallback)
    {
        return managedVariables.TryGetValue(key, out object v) ? (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture) : fallback;
    }

    public static int getManagedInt(string key) { return Get(key, 0); }
    public static string getManagedString(string key) { return Get(key, ""); }
    public static bool getManagedBool(string key) { return Get(key, false); }
    public static float getManagedFloat(string key) { return Get(key, 0f); }
}
