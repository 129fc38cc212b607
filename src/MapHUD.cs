/*
 * Runs the overworld map HUD: it polls every quarter second to show or hide the shop, no-ads,
 * watch-ad and events buttons and the NEW tags on cards and achievements, and handles the mall,
 * store, quick-play and offer-wall buttons. Init must run before the polling coroutine, because
 * the watch-ad toggles use the animator it caches. When the game starts in the SubmitScore state,
 * Init opens the events menu and OnEnable switches this panel off instead of starting the poll.
 * OnDisable stops the coroutine so it does not keep running while the HUD is hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapHUD : MonoBehaviour
{


    [SerializeField] private GameObject shopButtonParent;


    [SerializeField] private Button watchAdButton;

		[SerializeField] private GameObject noAdsButtonParent;

		[SerializeField] private GameObject cardsNewTag;
		[SerializeField] private GameObject achievementsNewTag;

		[SerializeField] private Button eventsButton;

    private Animator watchAdButtonAnimator;
    private readonly int showHash = Animator.StringToHash("Show");
    private readonly int hideHash = Animator.StringToHash("Hide");

    private bool kidsMode;
    private Coroutine queryUpdateButtonsRoutine;

		public void Init()
		{
			watchAdButtonAnimator = watchAdButton.GetComponent<Animator>();

			if (ValreVoManager.startState == ValreVoManager.StartStates.SubmitScore)
			{
				eventsButton.onClick.Invoke(); // open events menu
			}
		}

		private void OnEnable()
    {
			// auto go to events if started in submitscore state
			if (ValreVoManager.startState == ValreVoManager.StartStates.SubmitScore)
			{
				PanelManager.Instance.TurnOffScreenImmediately(PanelID.MapHUD);
			}
			else
			{
				queryUpdateButtonsRoutine = StartCoroutine(QueryUpdateButtons());
			}

			AdManager.CheckForCredits();
    }

    private void OnDisable()
    {
	    if (queryUpdateButtonsRoutine != null)
	    {
		    StopCoroutine(queryUpdateButtonsRoutine);
		    queryUpdateButtonsRoutine = null;
	    }
    }

    private IEnumerator QueryUpdateButtons()
    {
	    // Each showing flag holds the last state applied, so SetActive or an animator trigger runs
	    // only when a state changes, not every tick.
	    bool showingShopButton = shopButtonParent.activeSelf;
	    bool showingNoAdsButton = noAdsButtonParent.activeSelf;
	    bool showingWatchAdButton = false;
	    bool showingEventsButton = eventsButton.gameObject.activeSelf;

	    WaitForSeconds delay = new WaitForSeconds(0.25f);

	    // showingWatchAdButton starts false, so the first state is applied here directly;
	    // otherwise a Hide trigger would never fire when ads are not ready at start.
	    SetWatchAdButtonVisible(AdManager.IsOfferWallReady());
	    showingWatchAdButton = AdManager.IsOfferWallReady();

			while (true)
		  {
			  // achievements and cards buttons - need to query each frame because claiming doesn't emit an event
			  // update new tags
			  UpdateNewTags();

			  // gold packs shop button
			  bool showShopButton = !SaveState.GetBool("isKidsMode") && IAPManager.Instance.IsInitialized();
				if (showShopButton != showingShopButton)
				{
					showingShopButton = showShopButton;
					shopButtonParent.SetActive(showingShopButton);
				}
			  
			  // no ads button
			  bool hasPurchasedNoAds = (!SaveState.GetBool("isKidsMode") || !SaveState.GetBool("hasAdFreeMode")) && IAPManager.Instance.IsInitialized();
			  if (hasPurchasedNoAds != showingNoAdsButton)
			  {
				  showingNoAdsButton = hasPurchasedNoAds;
				  noAdsButtonParent.SetActive(showingNoAdsButton);
			  }
			  
			  // watch ad button
			  bool adsReady = AdManager.IsOfferWallReady();
				if (adsReady != showingWatchAdButton)
				{
					SetWatchAdButtonVisible(adsReady);
					showingWatchAdButton = adsReady;
				}

			    
				// events button
				bool showEventsButton = RemoteSettingsHandler.GetBool(RemoteSettingsHandler.Keys_Bools.ValreVo_EventsEnabled, false);
				if (showEventsButton != showingEventsButton)
				{
					showingEventsButton = showEventsButton;
					eventsButton.gameObject.SetActive(showingEventsButton);
				}

				// One shared WaitForSeconds is reused for every pass instead of a new one each
				// loop.
				yield return delay;
			}
    }

	private void SetWatchAdButtonVisible(bool _visible)
    {
      watchAdButton.interactable = _visible;
      // The button is made non-interactable at once, while the Show or Hide trigger runs its
      // animation.
      watchAdButtonAnimator.SetTrigger(_visible ? showHash : hideHash);
    }

    private void UpdateNewTags()
    {
	  // achievements new tag
	  bool hasNewAchievements = false;
	  // One complete but unclaimed achievement is enough, so the search stops at the first.
	  foreach (Achievement achievement in Unlockables.achievements.allActiveList)
	  {
		  if (achievement.IsComplete() && !achievement.IsClaimed())
		  {
			  // has a new achievement
			  hasNewAchievements = true;
			  break;
		  }
	  }

	  achievementsNewTag.SetActive(hasNewAchievements);

	  // cards tag
	  bool hasNewCards = false;
	  // A card counts as new when it is unlocked but not yet seen.
	  foreach (CardUnlockables.RootSave.CardSave cardSave in Unlockables.cards.saves.Values)
	  {
		  if (cardSave.unlocked.value)
		  {
			  if (!cardSave.hasSeen.value)
			  {
				  hasNewCards = true;
			  }
		  }
	  }

	  cardsNewTag.SetActive(hasNewCards);
    }

    public void ShowFreeTokenAd()
    {
      AdManager.ShowOfferwall();
    }
    /// <summary>
    /// Sets both buttons at once; the polling loop checks the kids-mode save flag again on its next
    /// pass.
    /// </summary>
    public void RefreshKidsMode(bool _kidsMode)
    {
	  kidsMode = _kidsMode;
	  
	  shopButtonParent.SetActive(!kidsMode);
	  noAdsButtonParent.SetActive(!kidsMode);
    }

	/// <summary>
	/// With this returning false, MallPressed shows the mall button's popup when it has one and
	/// otherwise opens the mall.
	/// </summary>
	private bool CanOpenMallBillboard()
	{
		return false;
	}

	public void MallPressed()
	{
		if (!CanOpenMallBillboard())
		{
			PopupWindowNotifierWithPopulate popupNotifier = MapController.Instance.mallButton.GetComponent<PopupWindowNotifierWithPopulate>();
			if (popupNotifier != null)
			{
				popupNotifier.ShowPopup();
				return;
			}
		}

		// open mall
		OpenMall();
	}

	/// <summary>
	/// Opens the shop web page and dispatches a VisitMall game event.
	/// </summary>
	public void OpenMall()
	{
		Dictionary<string, object> parms = new Dictionary<string, object>();

		Debug.Log("Billboard not ready");
		parms.Add("billboard", false);

		Application.OpenURL("https://shop.example/");


		Observers.game.Dispatch<GameObserver.VisitMall>(new GameObserver.VisitMall());
	}

	// google play
	public void OriginalAppStorePressed()
	{
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.game");
	}

	public void OnPressQuickPlay()
	{
		MapController.Instance.OnPressQuickPlay();
	}
}
