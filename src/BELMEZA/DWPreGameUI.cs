/*
 * Runs the pre-game popup for an overworld station, plus a small pause screen used inside
 * minigames. SetStationType must come before Show: it resolves the round and minigame types that
 * Show and InitBillboard read. Show looks up the station's PopupData, instantiates its prefab from
 * Resources and enables the panel. It then fills in the saved high score, the flag tint, the
 * ad-multiplier text and the billboard, which holds minigame names and, when signed in, friends
 * and global leaderboards. Update ticks those leaderboards each frame, and OnDisable tears down
 * the spawned prefab and billboard lists so the next Show starts empty.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using SVGImporter;
using BELMEZA;
using BELMEZA.Minigame;

[RequireComponent(typeof(Panel))]
public class MinigamePopup : MonoBehaviour
{
	/// <summary>
	/// Passed to SetMinItems on both the friends and the global leaderboard lists.
	/// </summary>
	const int kMinBillboardItems = 8;
	/// <summary>
	/// Used as the count in Range(1, kMaxLeaderboardItems), so each board asks for ranks 1 through
	/// 8.
	/// </summary>
	const int kMaxLeaderboardItems = 8;

	/// <summary>
	/// Ties a station to the Resources name of its popup prefab (relative to popupResourceRoot) and
	/// to the billboard title that Show activates for it; that title must also be one of
	/// billboardTitles.
	/// </summary>
	[System.Serializable]
	class PopupData
	{
		public StationType StationType;
		public string PopupResource;
		public GameObject titleImage;
	}

	#region InspectorReferences

	[Header("Billboard")]
	[SerializeField] private Carousel billboardCarousel;
	[SerializeField] private GameObject[] billboardTitles;
	[SerializeField] private RectTransform minigameNamesParent;
	[SerializeField] private Text bestScoreText;
	[SerializeField] private GameObject bannerParent;
	[SerializeField] private GameObject bannerTintObject;
    
	[Header("Leaderboard")]
	[SerializeField] private RectTransform friendsLeaderboardParent;
	[SerializeField] private RectTransform globalLeaderboardParent;

	[Header("Per-Minigame Hierarchy")]
	[SerializeField] private string popupResourceRoot;
	/// <summary>
	/// Searched front to back by GetPopupData, so with duplicate stations the first entry wins; a
	/// station with no entry makes Show return before anything is displayed.
	/// </summary>
	[SerializeField] private PopupData[] minigamePopups;
    
	[Header("Misc")]
	[SerializeField] private GameObject scoreMultButtonLocked;
	[SerializeField] private GameObject scoreMultButtonUnlocked;
	[SerializeField] private GameObject scoreMultiplierButton;
    [SerializeField] private PopupWindowNotifierWithPopulate scoreMultNotifier;
    [SerializeField] private GameObject[] flags;
	[SerializeField] private GameObject starsContainer;

	#endregion

	public StationType stationType { get; private set; } = StationType.None; // no station yet, so the first SetStationType always applies
	public RoundType roundType { get; private set; }
	public MinigameType minigameType { get; private set; }
    
	/// <summary>
	/// Rebuilt by every InitBillboard call and cleared in OnDisable.
	/// </summary>
	private MinigameNamesUI minigameNames;
    private LeaderboardUI friendsLeaderboard, globalLeaderboard;
    /// <summary>
    /// The per-station prefab instance made by SpawnPopup; OnDisable destroys it.
    /// </summary>
    private GameObject spawnedPopup;

    private void Awake()
    {
        // Awake covers kids mode at load time only; later changes go through RefreshKidsMode.
        if (SaveState.GetBool("isKidsMode"))
        {
            scoreMultiplierButton.gameObject.SetActive(false);
        }
    }

    private void OnEnable()
	{
		if(starsContainer != null)
		{
			// Stars light from the station's best star count, e.g. starTotal 2 unlocks stars 1 and
			// 2 and locks star 3; 3 or more unlocks all three, 0 locks all.
			int starTotal = Unlockables.station.GetStarsHighscore(stationType);
			for(int i = 0; i < 3; ++i)
			{
				// Children must be named "Star 01 Locked" / "Star 01 Unlocked" through "Star 03
				// ...".
				Transform lockedObj = starsContainer.transform.Find(string.Format("Star 0{0} Locked", i + 1));
				Transform unlockedObj = starsContainer.transform.Find(string.Format("Star 0{0} Unlocked", i + 1));

				bool isUnlocked = i < starTotal;
				lockedObj.gameObject.SetActive(!isUnlocked);
				unlockedObj.gameObject.SetActive(isUnlocked);
			}
		}
	}

	private void OnDisable()
    {
        Destroy(spawnedPopup);

        if (minigameNames != null)
            minigameNames.Clear();
        if (friendsLeaderboard != null)
            friendsLeaderboard.Destroy();
        if (globalLeaderboard != null)
            globalLeaderboard.Destroy();
    }

	/// <summary>
	/// Depends on SetStationType having run; with no PopupData for the current station nothing is
	/// spawned or shown.
	/// </summary>
	public void Show()
	{
        //Look up popup
        PopupData popupData = GetPopupData(stationType);
        if (popupData == null)
            return;

        //Hide/Unhide billboard titles
        for (int i = 0; i < billboardTitles.Length; i++)
        {
            GameObject billboardTitle = billboardTitles[i];
            
            // Only the title referenced by this station's PopupData stays active; if that
            // reference is not in billboardTitles, every title ends up hidden.
            billboardTitle.SetActive(billboardTitle == popupData.titleImage);
        }

        // GetPopupPrefab repeats the station lookup, which has already succeeded above.
        SpawnPopup(GetPopupPrefab());
        PanelManager.Instance.EnableOnlyScreen(PanelID.MinigamePopup);

        // Refresh Billboard
		var scoreKey = SaveState.ToMinigameKey(roundType, minigameType, "highscore");
        var highScore = SaveState.GetInt(scoreKey);

        if (bannerParent != null)
            bannerParent.gameObject.SetActive(highScore > 0);

        if (bestScoreText != null)
            bestScoreText.text = highScore.ToString();

		Color mainFlagColor = Defs.minigames.GetType(minigameType).flagColor;
        GameInterstitial.SetFlagColor(bannerTintObject, mainFlagColor);
        GameInterstitial.SetFlagColors(flags, mainFlagColor);

		#region scoreMult Text

		// Fixed value, so the message always reads "1.5x".
		float scoreMult = 1.5f;

		scoreMultNotifier.popupInfo.message = string.Format("Do you want to watch an ad to play this game with {0}x score multiplier?", scoreMult.ToString());

		#endregion

		InitBillboard();

        // Ad readiness is checked only here, so the locked/unlocked pair reflects the moment Show
        // ran.
        scoreMultButtonLocked.SetActive(!AdManager.IsIncentivisedReady());
        scoreMultButtonUnlocked.SetActive(AdManager.IsIncentivisedReady());
    }

    private void SpawnPopup(GameObject _prefab)
    {
        //basic validation
        if(!_prefab)
        {
            Debug.LogError("Trying to instantiate invalid popup from null prefab");
            return;
        }

        //instantiate
        if(_prefab)
        {
            spawnedPopup = Instantiate<GameObject>(_prefab, transform);
            spawnedPopup.SetActive(true);
        }
    }

    public void RefreshKidsMode(bool _kidsMode)
    {
        scoreMultiplierButton.SetActive(!_kidsMode);
    }

    public void SetStationType(StationType stationType)
	{
		// Re-selecting the same station returns early, skipping both the type lookup and the
		// resource unload.
		if(this.stationType == stationType)
		{
			return;
		}

		this.stationType = stationType;

		RoundType roundType;
		MinigameType minigameType;
		StationUnlockables.GetMinigameStartInfo(stationType, out roundType, out minigameType);
		
        this.roundType = roundType;
		this.minigameType = minigameType;

		//station changed, purge resource cache
		Resources.UnloadUnusedAssets();
	}

	private GameObject GetPopupPrefab()
    {
        // Builds the path as root + "/" + resource, e.g. "Popups" and "Station1" give
        // "Popups/Station1"; a missing asset comes back null and SpawnPopup logs it and spawns
        // nothing.
        return Resources.Load(popupResourceRoot + "/" + GetPopupData(stationType).PopupResource) as GameObject;
    }

    private void InitBillboard()
    {
        minigameNames = new MinigameNamesUI(minigameNamesParent);
        foreach (var minigame in Defs.minigames.GetMinigames(minigameType))
            minigameNames.AddItem(minigame);

        // Signed in: two lists built from the same prefab path, differing only in userScope.
        if (Leaderboards.instance.IsSignedIn())
        {
            var leaderboardItemPrefab = Resources.Load<RectTransform>("PreGame/LeaderboardItem");
            friendsLeaderboard = new LeaderboardUI(friendsLeaderboardParent, leaderboardItemPrefab);
            friendsLeaderboard.SetMinItems(kMinBillboardItems);
            var leaderboard = Leaderboards.instance.GetLeaderboard(roundType, minigameType);
            if (leaderboard != null)
            {
                // Range takes a starting rank and a count, so this asks for ranks 1 to 8.
                leaderboard.range = new Range(1, kMaxLeaderboardItems);
                leaderboard.userScope = UserScope.FriendsOnly;
                friendsLeaderboard.Refresh(leaderboard, forcePlayer: true);
            }

            var globalItemPrefab = Resources.Load<RectTransform>("PreGame/LeaderboardItem");
			globalLeaderboard = new LeaderboardUI(globalLeaderboardParent, globalItemPrefab);
            globalLeaderboard.SetMinItems(kMinBillboardItems);
            var globalBoard = Leaderboards.instance.GetLeaderboard(roundType, minigameType);
            if (globalBoard != null)
            {
                globalBoard.range = new Range(1, kMaxLeaderboardItems);
                globalBoard.userScope = UserScope.Global;
                globalLeaderboard.Refresh(globalBoard, forcePlayer: true);
            }
        }
        else
        {
            // Not signed in: the carousel drops to a single page and both leaderboard panels are
            // hidden, leaving only the names page.
            billboardCarousel.numItems = 1;
			friendsLeaderboardParent.parent.gameObject.SetActive(false);
			globalLeaderboardParent.parent.gameObject.SetActive(false);
        }
    }

    public void PlayPressed()
    {
        OverworldLogic.StartMinigame(stationType, true);
    }

    public void ScoreMultiPlayPressed()
    {
        // The reward and minigame start happen only inside the callback handed to
        // ShowIncentivized.
        AdManager.ShowIncentivized("ScoreMultiPlayPressed", () =>
        {
            GameStateManager.Instance.GiveReward("score_multiplier");
            OverworldLogic.StartMinigame(stationType, true);
        });
    }

    public void BackPressed()
	{
		PanelManager.Instance.DisableScreen(PanelID.MinigamePopup);
		OverworldLogic.Instance.ShowMapHUD();
	}

	private void Update()
	{
        float dt = Time.deltaTime;

        // Both lists exist only after a signed-in InitBillboard and are dropped together by
        // OnDisable.
        if (friendsLeaderboard != null && globalLeaderboard != null)
        {
            friendsLeaderboard.Update(dt);
            globalLeaderboard.Update(dt);
        }
	}
		
	private PopupData GetPopupData(StationType type)
	{
		// Linear search returning the first matching entry, or null.
		for (int i = 0; i < minigamePopups.Length; i++)
		{
			if(minigamePopups[i].StationType == type)
			{
                return minigamePopups[i];
			}
		}
			
		return null;
	}
}

namespace BELMEZA
{
    namespace Minigame
    {
        public class PauseScreen : MonoBehaviour
        {
            public void TryQuit()
            {
                Quit();
            }

            void Quit()
            {
                // Inside the interstitial callback the game is unpaused first, then the minigame
                // is told it was exited from pause, then play returns to the overworld.
                AdManager.ShowIntersitial(() =>
                {
                    GameStateManager.Instance.SetPaused(false);
                    MinigameManager minigameManager = MinigameManager.Instance;
                    if (minigameManager != null)
                        minigameManager.PauseExit();
                    GameStateManager.Instance.ReturnToOverworld();
                });
            }

            /// <summary>
            /// Swaps the pause panel back to the in-game HUD after clearing the paused state.
            /// </summary>
            public void UnPause()
            {
                GameStateManager.Instance.SetPaused(false);
                PanelManager.Instance.DisableScreen(PanelID.Pause);
                PanelManager.Instance.EnableScreen(PanelID.GameHUD);
            }
        }
    }
}
