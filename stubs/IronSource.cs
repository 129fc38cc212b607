// Stand-in for the IronSource ads SDK (IronSource.Agent, IronSourceEvents, IronSourceConfig, IronSourceError,
// IronSourcePlacement). Ads show a blank ad and report it finished: after init the rewarded video and the offerwall
// are available, an interstitial once loaded. A show answers on the next frame (closed; a rewarded video sends
// "rewarded" first). The offerwall opens and closes and never credits anything. The host calls Restart at each start, saying
// whether the network has ads (no fill: no video is available and no interstitial loads).
using System;
using System.Collections.Generic;
using UnityEngine;

public class IronSourceConfig
{
    public static readonly IronSourceConfig Instance = new IronSourceConfig();
    public bool clientSideCallbacks;
    public void setClientSideCallbacks(bool status) { clientSideCallbacks = status; }
}

public class IronSourceError
{
    readonly int code; readonly string description;
    public IronSourceError(int code, string description) { this.code = code; this.description = description; }
    public int getCode() { return code; }
    public string getDescription() { return description; }
}

public class IronSourcePlacement
{
    public readonly string placementName;
    public IronSourcePlacement(string placementName) { this.placementName = placementName; }
}

public class IronSource
{
    public static readonly IronSource Agent = new IronSource();
    static bool fill = true;
    bool initialized, interstitialLoaded;

    // Host-facing: a start of the program (no listeners, nothing loaded). The SDK's init is kept, as is the game's own flag.
    public static void Restart(bool adsFill) { fill = adsFill; Agent.interstitialLoaded = false; IronSourceEvents.Clear(); }

    public void init(string appKey) { initialized = true; Debug.Log("[IronSource] init " + appKey); }
    public void validateIntegration() { Debug.Log("[IronSource] integration valid (stand-in)"); }

    public bool isInterstitialReady() { return interstitialLoaded; }
    public void loadInterstitial() { interstitialLoaded = initialized && fill; }
    public void showInterstitial()
    {
        if (!interstitialLoaded) { IronSourceEvents.Later(() => IronSourceEvents.InterstitialFailed(NoAd())); return; }
        interstitialLoaded = false;
        Debug.Log("[IronSource] blank interstitial shown");
        IronSourceEvents.Later(IronSourceEvents.InterstitialClosed);
    }

    public bool isRewardedVideoAvailable() { return initialized && fill; }
    public void showRewardedVideo(string placementName)
    {
        if (!isRewardedVideoAvailable()) { IronSourceEvents.Later(() => IronSourceEvents.RewardedFailed(NoAd())); return; }
        Debug.Log("[IronSource] blank rewarded video shown: " + placementName);
        IronSourceEvents.Later(() => IronSourceEvents.RewardedWatched(new IronSourcePlacement(placementName)));
    }

    public bool isOfferwallAvailable() { return initialized; }
    public void showOfferwall()
    {
        if (!initialized) { IronSourceEvents.Later(() => IronSourceEvents.OfferwallFailed(NoAd())); return; }
        Debug.Log("[IronSource] blank offerwall shown");
        IronSourceEvents.Later(IronSourceEvents.OfferwallClosed);
    }
    public void getOfferwallCredits()
    {
        if (!initialized) IronSourceEvents.Later(() => IronSourceEvents.CreditsFailed(new IronSourceError(508, "Not initialised")));
    }

    static IronSourceError NoAd() { return new IronSourceError(509, "No ads to show"); }
}

// Holds the SDK's static events; its hidden GameObject raises queued answers in its Update (next frame).
public class IronSourceEvents : MonoBehaviour
{
#pragma warning disable 67
    public static event Action onInterstitialAdClosedEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
    public static event Action<Dictionary<string, object>> onOfferwallAdCreditedEvent;
    public static event Action<IronSourceError> onGetOfferwallCreditsFailedEvent;
    public static event Action onOfferwallClosedEvent;
    public static event Action<IronSourceError> onOfferwallShowFailedEvent;
#pragma warning restore 67

    static readonly Queue<Action> pending = new Queue<Action>();
    static IronSourceEvents runner;

    internal static void Later(Action a)
    {
        if (!runner)
        {
            runner = new GameObject("IronSourceEvents").AddComponent<IronSourceEvents>();
            DontDestroyOnLoad(runner.gameObject);
        }
        pending.Enqueue(a);
    }

    internal static void Clear()
    {
        onInterstitialAdClosedEvent = null; onInterstitialAdShowFailedEvent = null; onRewardedVideoAdClosedEvent = null;
        onRewardedVideoAdRewardedEvent = null; onRewardedVideoAdShowFailedEvent = null; onOfferwallAdCreditedEvent = null;
        onGetOfferwallCreditsFailedEvent = null; onOfferwallClosedEvent = null; onOfferwallShowFailedEvent = null;
        pending.Clear();
    }

    void Update()
    {
        for (int n = pending.Count; n > 0; n--) pending.Dequeue()();
    }

    internal static void InterstitialClosed() { onInterstitialAdClosedEvent?.Invoke(); }
    internal static void InterstitialFailed(IronSourceError e) { onInterstitialAdShowFailedEvent?.Invoke(e); }
    internal static void RewardedWatched(IronSourcePlacement p)
    {
        onRewardedVideoAdRewardedEvent?.Invoke(p);
        onRewardedVideoAdClosedEvent?.Invoke();
    }
    internal static void RewardedFailed(IronSourceError e) { onRewardedVideoAdShowFailedEvent?.Invoke(e); }
    internal static void OfferwallClosed() { onOfferwallClosedEvent?.Invoke(); }
    internal static void OfferwallFailed(IronSourceError e) { onOfferwallShowFailedEvent?.Invoke(e); }
    internal static void CreditsFailed(IronSourceError e) { onGetOfferwallCreditsFailedEvent?.Invoke(e); }
}
