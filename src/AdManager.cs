using System;
using System.Collections.Generic;



public class AdManager
{
    #region Private Variables

    private const string iosID = "YOUR_IRONSOURCE_IOS_APP_KEY";
    private const string androidID = "YOUR_IRONSOURCE_ANDROID_APP_KEY";
    private const int interstitialCooldown = 120;//120 = 2 Minutes

    private static Action             rewardedSuceessAction;
    private static Action             rewardedFailedAction;
    private static Action             intersitialAction     = null;
    private static bool               watchedRewardedAd;
    private static bool               initialized;

    #endregion

    #region Public Methods

    /// <summary>
    /// Initialize the Ad System.
    /// </summary>
    public static void Init()
    {
        InitIronSourceEvents();


        //* CLIENT SIDE CALLBACK https://developers.ironsrc.com/ironsource-mobile/android/setting-client-side-server-side-callbacks-for-interstitials-android/

        //If setClientSideCallbacks is set to True: onInterstitialAdShowSucceeded is a client-side callback and it is being called after the interstitial shows.
        //If setClientSideCallbacks is set to False: onInterstitialAdShowSucceeded is a server-side callback and it is being called upon receiving a success response from our server.

        IronSourceConfig.Instance.setClientSideCallbacks(true);

        if (!initialized)
        {
            #if UNITY_IOS
            IronSource.Agent.init(iosID);
            #elif UNITY_ANDROID
            IronSource.Agent.init(androidID);
            #else
            IronSource.Agent.init(androidID);
            #endif
            initialized = true;
        }


        CheckForCredits();
        LoadInterstitial();
    }

    /// <summary>
    /// Initialize events for Ad Callbacks.
    /// </summary>
    private static void InitIronSourceEvents()
    {
        //Add AdInfo Interstitial Events
        IronSourceEvents.onInterstitialAdClosedEvent += InterstitalComplete;
        IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialShowFailed;

        //Add AdInfo Rewarded Video Events
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedShowFailed;

        //Add Offerwall Events
        IronSourceEvents.onOfferwallAdCreditedEvent += OnOfferwallAdCredited;
        IronSourceEvents.onGetOfferwallCreditsFailedEvent += GetOfferwallCreditsFailedEvent;
        IronSourceEvents.onOfferwallClosedEvent += OfferwallClosedEvent;
        IronSourceEvents.onOfferwallShowFailedEvent += OfferwallShowFailed;
    }

    /// <summary>
    /// Called upon Rewarded Video not made complete
    /// </summary>
    /// <param name="_error"></param>
    private static void RewardedShowFailed(IronSourceError _error)
    {
        PopupMessageBase.PopupInfo popup = new PopupMessageBase.PopupInfo(
            string.Empty,
            null,
            LocManager.Instance.Get(LocManager.Categories.Overworld, "no_ad_content_popup"),
            string.Empty,
            PopupWindowContainer.PopupIDs.Default,
            null,
            null
        );

        if (MapController.Instance != null)
            MapController.Instance.popupController.PopupOrQueue(popup);
        else if (GameAccessors.Instance != null)
            GameAccessors.Instance.PopupController.PopupOrQueue(popup);

        if (rewardedFailedAction != null)
        {
            rewardedFailedAction();
            rewardedFailedAction = null;
        }

        AudioController.MuteSound(false);
    }

    /// <summary>
    /// Called upon interstitial failed.
    /// </summary>
    /// <param name="_error"></param>
    private static void InterstitialShowFailed(IronSourceError _error)
    {
        if (intersitialAction != null)
        {
            intersitialAction();
            intersitialAction = null;
        }

        AudioController.MuteSound(false);
    }

    /// <summary>
    /// Called upon OfferwallShow Event not made
    /// </summary>
    /// <param name="_error"></param>
    private static void OfferwallShowFailed(IronSourceError _error) {
      PopupMessageBase.PopupInfo popup = new PopupMessageBase.PopupInfo(
        string.Empty,
        null,
        LocManager.Instance.Get(LocManager.Categories.Overworld, "no_offerwall_popup"),
        string.Empty,
        PopupWindowContainer.PopupIDs.Default,
        null,
        null
      );
      MapController.Instance.popupController.PopupOrQueue(popup);
    }

    /// <summary>
    /// Called when the Interstital has completed and closed.
    /// </summary>
    private static void InterstitalComplete() {
      if (intersitialAction != null) {
          intersitialAction();
      }
      intersitialAction = null;

      ResetInterstitialCooldown();
      AudioController.MuteSound(false);
      LoadInterstitial();
    }

    /// <summary>
    /// Called when the Rewarded Video has completed and closed
    /// </summary>
    private static void RewardedVideoAdClosedEvent() {
        //success video
        if (watchedRewardedAd) {
            if (rewardedSuceessAction != null) {
                rewardedSuceessAction();
                rewardedSuceessAction = null;
            }

            ResetInterstitialCooldown();
            watchedRewardedAd = false;
        }
        //no success/no video
        else {
            if (rewardedFailedAction != null)
        {
          rewardedFailedAction();
          rewardedFailedAction = null;
            }
        }

        AudioController.MuteSound(false);
   }

    /// <summary>
    /// Used to check if the player got rewarded.
    /// </summary>
    private static void RewardedVideoAdRewardedEvent(IronSourcePlacement _placement) {
      watchedRewardedAd = true;
    }

    /// <summary>
    /// Called to show a loaded Interstitial Advertisement.
    /// </summary>
    /// <param name="_dismissedAction">Action to take after the Interstital has been dismissed.</param>
    public static void ShowIntersitial(Action _dismissedAction) {
      if (SaveState.GetBool("hasAdFreeMode") || SaveState.GetBool("isKidsMode")) {
        _dismissedAction();
        return;
      }
      if (!IronSource.Agent.isInterstitialReady()) {
        _dismissedAction();

        LoadInterstitial();
        return;
      }

      IronSource.Agent.showInterstitial();
      AudioController.MuteSound(true);

      intersitialAction = _dismissedAction;
    }

    /// <summary>
    /// Called to show a specific Incentivized Advertisement.
    /// </summary>
    /// <param name="_placementName">Named ID of the Incentivized Video to load. (NULL results DEFAULT)</param>
    /// <param name="_suceessAction">Action to take when the advertisement was successfully watched.</param>
    /// <param name="_failedAction">Action to take when the advertisement was not watched.</param>
    public static void ShowIncentivized(string _placementName, Action _suceessAction, Action _failedAction = null) {
      AudioController.MuteSound(true);

      if (string.IsNullOrEmpty(_placementName)) {
        _placementName = "DefaultRewardedVideo";
      }

      if (!IronSource.Agent.isRewardedVideoAvailable()) {
        AudioController.MuteSound(false);
        if (_failedAction != null)
          _failedAction();
        return;
      }

      IronSource.Agent.showRewardedVideo(_placementName);
      rewardedSuceessAction = _suceessAction;
      rewardedFailedAction = _failedAction;
    }

    /// <summary>
    /// Loads an Interstitial Advertisement
    /// </summary>
    public static void LoadInterstitial() {
      IronSource.Agent.loadInterstitial();
    }

    /// <summary>
    /// Is an ad ready to play?
    /// </summary>
    /// <returns>returns TRUE if Incentivized Advertisement is ready</returns>
    public static bool IsIncentivisedReady() {
      return IronSource.Agent.isRewardedVideoAvailable() && !HasKidsMode();
    }

    /// <summary>
    /// Is an Interstitial advertisement ready to play?
    /// </summary>
    /// <returns>returns true when Interstitial Advertisement is ready</returns>
    public static bool IsInterstitialReady() {

      if (!string.IsNullOrEmpty(SaveState.GetString("interstitial_ad_cooldown"))) {
        if (DateTime.Parse(SaveState.GetString("interstitial_ad_cooldown")) < DateTime.Now) {
          return true;
        }
      }
      else {
        ResetInterstitialCooldown();
        return false;
      }

      return false;
    }

    /// <summary>
    /// Called after an Interstital advertisement to reset the cool down before another Interstital can play.
    /// </summary>
    public static void ResetInterstitialCooldown() {
        SaveState.Save("interstitial_ad_cooldown", (DateTime.Now.AddSeconds(interstitialCooldown)).ToString());
    }

    /// <summary>
    /// Validates the ad SDK integration.
    /// </summary>
    public void ShowIntergrationDebug() {
        IronSource.Agent.validateIntegration();
    }

    public static void ShowOfferwall() {
      if (!IsOfferWallReady()) {
        PopupMessageBase.PopupInfo popup = new PopupMessageBase.PopupInfo(
          string.Empty,
          null,
          LocManager.Instance.Get(LocManager.Categories.Overworld, "no_offerwall_popup"),
          string.Empty,
          PopupWindowContainer.PopupIDs.Default,
          null,
          null
        );

        MapController.Instance.popupController.PopupOrQueue(popup);
        return;
      }

      IronSource.Agent.showOfferwall();
    }

    public static bool IsOfferWallReady() {
      return IronSource.Agent.isOfferwallAvailable() && !HasKidsMode();
    }

    //Offerwall Events
    /**
     * @brief called when offerwall credits the user with credits.
     * The credited method may be called multiple times in one session 
     * @param Dictionary<string, object> offerwallCreditInfo 'credits' - The number of credits.
     *  'totalCredits' - The total number of credits ever credited with this user.
     *  'totalCreditsFlag' - In some cases, we won't be able to provide the exact amount
     *  of credits since the last event (specifically if the user clears
     *  the app's data). In this case the endpoint will return True..
     * 
     */
public static void OnOfferwallAdCredited(Dictionary<string, object> _credits) {

      int credits = int.Parse((string)_credits["credits"]);

      if (credits < 1) {
        return;
      }

        UnityEngine.Debug.Log("[OFFERWALL] I got OfferwallAdCreditedEvent, current credits = " + _credits["credits"] + "totalCredits = " + _credits["totalCredits"]);

        Inventory.Currencies.Add(Inventory.CurrencyTypes.Tokens, credits);

        PopupMessageBase.PopupInfo popup = new PopupMessageBase.PopupInfo(
          string.Empty,
          null,
          LocManager.Instance.Get(LocManager.Categories.Overworld, "offerwall_desc", credits),
          string.Empty,
          PopupWindowContainer.PopupIDs.Default,
          null,
          null
        );

        MapController.Instance.popupController.PopupOrQueue(popup);

    }

    /**
* @brief called when GetOfferwallCredits() fails to retrieve 
* the user's credit balance info
* @param error - describes the error
* 
*/
    public static void GetOfferwallCreditsFailedEvent(IronSourceError error) {
        UnityEngine.Debug.Log("[OFFERWALL] " + error.getCode());
        UnityEngine.Debug.Log("[OFFERWALL] " + error.getDescription());
    }

    /// @brief called when the user completely closed the offerwall.
    /// 
    private static void OfferwallClosedEvent() {
      CheckForCredits();
    }

    public static void CheckForCredits() {
        IronSource.Agent.getOfferwallCredits();
    }

    /// <summary>
    /// Checks if the player has kids mode or ad free mode, ads will not play when true.
    /// </summary>
    /// <returns>returns true when ads should not play</returns>
    public static bool HasKidsMode() {
        return SaveState.GetBool("hasAdFreeMode") || SaveState.GetBool("isKidsMode");
    }

    #endregion
}
