/*
 * Shows the results panel after a minigame round and runs its intro sequence. Show stores the
 * round results and callbacks, sets up the banner, background, optional leaderboards and buttons,
 * and opens either the regular or the DOTD sub-screen. The intro is chained through animation
 * events: the top half finishing reveals the safety bonus, its fade-in starts Update's transfer of
 * bonus points into the score, and its fade-out shows achievements and enables the carousel. After
 * that, Update eases the banner and the character pose to follow the carousel. Every exit path
 * ends in Close, which deactivates the object, so OnDisable tears down the leaderboards,
 * background, sub-screens and observer listeners.
 */
using DG.Tweening;
using BELMEZA.Minigame;
using static Inventory;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

/// <summary>
/// Both sub-screen components must sit on this object; Show fetches them with GetComponent and
/// closes both before opening the one that matches the round type.
/// </summary>
[RequireComponent(typeof(RegularGameOverScreen))]
[RequireComponent(typeof(DOTDGameOverScreen))]
public class GameOverScreen : MonoBehaviour
{
	const int kMinLeaderboardItems = 8;
	const int kMaxLeaderboardItems = 8;

	/// <summary>
	/// Each frame Update moves the banner dt*5 of the remaining distance toward its target, so at
	/// 60 fps roughly 8% of the gap closes per frame.
	/// </summary>
	const float kBannerLerpSpeed = 5f;

	/// <summary>
	/// Wraps one star object, its Animator and whether the star is earned; the constructor plays
	/// "Off" so every star starts hidden until TurnOnStars reveals it.
	/// </summary>
	private class StarUI
	{
		public readonly GameObject gobj;
		public readonly Animator animator;
		public readonly bool unlocked;

		public StarUI(GameObject gobj, bool unlocked)
		{
			this.gobj = gobj;
			this.animator = gobj.GetComponent<Animator>();
			this.unlocked = unlocked;

			Enable(false);
		}

		public void Enable(bool enabled)
		{
			animator.Play(enabled ? "On" : "Off");
		}
	}

#pragma warning disable 0649
	[Header("Billboard")]
	[SerializeField] private GameObject scoreButtonLocked;
	[SerializeField] private GameObject scoreMultiplierButton;

	[SerializeField] private PopupWindowNotifierWithPopulate popup;
	[SerializeField] private Carousel carousel;
	[SerializeField] private Transform bannerParent;
	[SerializeField] private Text bannerScoreText;
	/// <summary>
	/// Show places the banner at hiddenBannerPosY, where it stays until the intro finishes; Update
	/// then eases it toward a height between startBannerPosY (carousel on item 0) and
	/// targetBannerPosY (carousel at index 1 or beyond).
	/// </summary>
	[SerializeField] private float hiddenBannerPosY;
	[SerializeField] private float startBannerPosY;
	[SerializeField] private float targetBannerPosY;
	[SerializeField] private GameObject normalNewNotification;
	[SerializeField] private GameObject quickPlayNewNotification;
	[SerializeField] private Animator character;
	[SerializeField] private Animator dotdCharacter;

	[Header("Content")]
	[SerializeField] private Animator topHalf;
	[SerializeField] private Animator bottomHalf;
	[SerializeField] private Animator safetyBonus;
	[SerializeField] private ScrollRect scrollRect;
	[SerializeField] private Transform backgroundParent;
	[SerializeField] private Animator characterAnimator;
	[SerializeField] private GameObject regularButtonContainer;
	[SerializeField] private GameObject quickPlayButtonContainer;
	[SerializeField] private GameObject tournamentButtonContainer;
	[SerializeField] private GameObject quickPlayButton;
	[SerializeField] private GameObject quickPlayButtonLocked;
	[SerializeField] private GameObject achievementContainer;
	[SerializeField] private GameObject achievementContent;
	[SerializeField] private GameObject achievementItemPrefab;
	[SerializeField] private CanvasGroup achievementsContainerCanvasGroup;
	[SerializeField] private GameObject[] flags;

	[SerializeField] private GameObject starsContainer;

	[Header("Leaderboard")]
	[SerializeField] private RectTransform friendsLeaderboardParent;
	[SerializeField] private RectTransform globalLeaderboardParent;
#pragma warning restore 0649

	private MinigameRoundResults roundResults;

	private Action onPlayPressed;
	private Action onToMapPressed;

	private LeaderboardUI friendsLeaderboard, globalLeaderboard;

	private int numStarsHighscore;
	/// <summary>
	/// InitStars fills this with Star_01 to Star_03 in order, and TurnOnStars reveals them in that
	/// order.
	/// </summary>
	private List<StarUI> stars = new List<StarUI>();

	/// <summary>
	/// Stays false from Show until the safety bonus fade-out event calls OnFinishedIntro, and gates
	/// the banner and character updates in Update.
	/// </summary>
	private bool introFinished;
	/// <summary>
	/// Hysteresis state for the character pose, so the pose does not flicker while the carousel
	/// index moves around 0.5.
	/// </summary>
	private bool characterIsLeft;
	private float targetLerpBannerPosY;

	private Text scoreText;
	private Text safetyBonusText;

	/// <summary>
	/// Set true by the safety bonus fade-in event; Update then drains safetyBonusRemaining at 30
	/// points per second into the score, while safetyBonusTimer keeps the count visible for at
	/// least one second.
	/// </summary>
	private bool applySafetyBonus;
	private float safetyBonusRemaining;
	private float safetyBonusTimer;

	private bool pendingButtonPress;

	GameObject background;

	RegularGameOverScreen regularScreen;
	DOTDGameOverScreen dotdScreen;

	private bool isTransitioningToGameOverScreen = true;

	/// <summary>
	/// Every button handler and EnableButtonContainer read roundResults, so Show must run before
	/// any of them.
	/// </summary>
	public void Show(MinigameRoundResults roundResults, Action onPlayPressed, Action onToMapPressed)
	{
		this.roundResults = roundResults;
		this.onPlayPressed = onPlayPressed;
		this.onToMapPressed = onToMapPressed;

		PanelManager.Instance.EnableScreen(PanelID.GameOver);

		// In kids mode the inventory panel stays off and the currency plus button is left alone.
		if (!SaveState.GetBool("isKidsMode"))
		{
			PanelManager.Instance.EnableScreen(PanelID.Inventory);
			GameAccessors.Instance.uiCurrency.TryShowPlusButton(false);
		}

		scrollRect.horizontal = true;

		// The prefab must contain these child paths; otherwise Find returns null and GetComponent
		// throws.
		scoreText = topHalf.transform.Find("Content/Txt_Score").GetComponent<Text>();
		safetyBonusText = safetyBonus.transform.Find("Content/Txt_SafetyScore").GetComponent<Text>();

		// The texts start at the base score and the full bonus; Update later moves the points from
		// one to the other.
		scoreText.text = roundResults.baseScore.ToString();
		safetyBonusText.text = roundResults.safetyBonus.ToString();

		Color flagColor = Defs.minigames.GetType(roundResults.minigameType).flagColor;
		GameInterstitial.SetFlagColor(bannerParent.gameObject, flagColor);
		GameInterstitial.SetFlagColors(flags, flagColor);

		// Slide in banner.
		bannerParent.localPosition = new Vector3(bannerParent.localPosition.x, hiddenBannerPosY,
			bannerParent.localPosition.z);
		targetLerpBannerPosY = startBannerPosY;

		if (bannerScoreText != null)
		{
			// The banner shows the saved highscore for this round type and minigame, or 0 when
			// none has been saved.
			string key_highscore = SaveState.ToMinigameKey(roundResults.roundType, roundResults.minigameType, "highscore");
			int highscore = SaveState.GetInt(key_highscore, 0);

			bannerScoreText.text = highscore.ToString();
		}

		GameObject backgroundPrefab = GameInterstitial.GetBackgroundPrefab(roundResults.roundType,
			roundResults.minigameType);

		if (backgroundPrefab != null)
		{
			background = Instantiate(backgroundPrefab, backgroundParent);
		}

		// Leaderboards need an existing instance and a signed-in user, and QuickPlay and
		// Tournament rounds never show them.
		bool isSignedIn = Leaderboards.instance && Leaderboards.instance.IsSignedIn();

		if (roundResults.roundType == RoundType.QuickPlay || roundResults.roundType == RoundType.Tournament)
		{
			isSignedIn = false;
		}
		
		// When signed in, the carousel has three items (the billboard plus the friends and global
		// boards). Otherwise it has one item, and horizontal scrolling is turned off.
		if (isSignedIn)
		{
			// Setup leaderboards.
			carousel.numItems = 3;
			friendsLeaderboardParent.parent.gameObject.SetActive(true);
			globalLeaderboardParent.parent.gameObject.SetActive(true);

			RectTransform friendsItemPrefab = Resources.Load<RectTransform>("PreGame/LeaderboardItem");
			friendsLeaderboard = new LeaderboardUI(friendsLeaderboardParent, friendsItemPrefab, null);
			friendsLeaderboard.SetMinItems(kMinLeaderboardItems);

			ILeaderboard friendsLeader = Leaderboards.instance.GetLeaderboard( 
				roundResults.roundType, roundResults.minigameType);

			if (friendsLeader != null)
			{
				// Both boards request ranks 1 to 8; only the user scope differs.
				friendsLeader.range = new Range(1, kMinLeaderboardItems);
				friendsLeader.userScope = UserScope.FriendsOnly;
				friendsLeaderboard.Refresh(friendsLeader, true);
			}

			RectTransform globalItemPrefab = Resources.Load<RectTransform>("PreGame/LeaderboardItem");
			globalLeaderboard = new LeaderboardUI(globalLeaderboardParent, globalItemPrefab, null);
			globalLeaderboard.SetMinItems(kMinLeaderboardItems);

			ILeaderboard globalLeader = Leaderboards.instance.GetLeaderboard(
				roundResults.roundType, roundResults.minigameType);

			if (globalLeader != null)
			{
				globalLeader.range = new Range(1, kMinLeaderboardItems);
				globalLeader.userScope = UserScope.Global;
				globalLeaderboard.Refresh(globalLeader, true);
			}
		}
		else
		{
			carousel.numItems = 1;

			// Turn off leaderboard billboard.
			friendsLeaderboardParent.parent.gameObject.SetActive(false);
			globalLeaderboardParent.parent.gameObject.SetActive(false);
			scrollRect.horizontal = false;
		}

		if (normalNewNotification != null)
		{
			// Notify new character unlock.
			normalNewNotification.SetActive(roundResults.didUnlockCharacter);
		}

		if (quickPlayNewNotification != null)
		{
			// Notify new character unlock.
			quickPlayNewNotification.SetActive(roundResults.didUnlockCharacter);
		}

		// Exactly one container is shown, chosen by round type: QuickPlay, Tournament, or the
		// regular one for every other type.
		EnableButtonContainer(true);

		regularScreen = GetComponent<RegularGameOverScreen>();
		dotdScreen = GetComponent<DOTDGameOverScreen>();

		regularScreen.Close();
		dotdScreen.Close();

		// DOTD rounds hide the score multiplier button and skip button polling. Other types poll
		// every 0.2 s through QueryUpdateButtonsRegular, which sets the multiplier button again.
		if (roundResults.roundType == RoundType.DumbestOfTheDumb)
		{
			scoreMultiplierButton.gameObject.SetActive(false);

			dotdScreen.Show(this);
			if (roundResults.didUnlockCharacter)
			{
				dotdScreen.ShowNotification(DOTDGameOverScreen.NotificationType.CharacterUnlock);
			}
		}
		else
		{
			scoreMultiplierButton.gameObject.SetActive(true);

			StartCoroutine(QueryUpdateButtonsRegular());

			regularScreen.Show(roundResults);
		}

		float scoreMultiplier = 1.5f;
		
		popup.popupInfo.message = string.Format("Do you want to watch an ad to play another game with a {0}x score multiplier?", scoreMultiplier);

		// The continue button appears only when a rewarded ad is ready, kids mode is off and no
		// extra lives are left. Its parent follows the same flag, and the locked variant is always
		// hidden.
		if (roundResults.roundType == RoundType.QuickPlay)
		{
			bool isKidsMode = SaveState.GetBool("isKidsMode");
			bool adLoaded = AdManager.IsIncentivisedReady();
			bool enabled = adLoaded && !isKidsMode && GameStateManager.Instance.NumExtraLives == 0;
			quickPlayButton.SetActive(enabled);
			quickPlayButtonLocked.SetActive(false);
			quickPlayButton.transform.parent.gameObject.SetActive(enabled);
		}

		// This state is reset so that a repeated Show replays the intro; the carousel stays
		// disabled until OnFinishedIntro.
		introFinished = false;
		carousel.Disable();

		applySafetyBonus = false;
		safetyBonus.gameObject.SetActive(false);
		achievementContainer.SetActive(false);

		// Each listener is Reset before Listen on every Show. The chain is: top half "complete"
		// shows the safety bonus, "completeFadeIn" starts the count, and "completeFadeOut" follows
		// Update playing SafetyBonus_Disappear.
		topHalf.GetComponent<AnimEventListener>().Reset();
		topHalf.GetComponent<AnimEventListener>().Listen("complete", () =>
		{
			safetyBonus.gameObject.SetActive(true);
		});

		safetyBonus.GetComponent<AnimEventListener>().Reset();

		safetyBonus.GetComponent<AnimEventListener>().Listen("completeFadeIn", () =>
		{
			applySafetyBonus = true;
			safetyBonusRemaining = roundResults.safetyBonus;
			safetyBonusTimer = 1f;
		});
		
		// The end of the intro reveals achievements, shrinks the top half and sets introFinished,
		// which enables the carousel.
		safetyBonus.GetComponent<AnimEventListener>().Listen("completeFadeOut", () =>
		{
			StartCoroutine(TurnOnAchievementsContainer());
			topHalf.Play("TopHalf_Shrink");
			OnFinishedIntro();
		});

		// Completing an achievement during the screen rebuilds the list; OnDisable's
		// Observers.RemoveAll(this) drops this listener.
		Observers.system.Listen<SystemObserver.AchievementComplete>(this, (ev) => {
			this.PopulateAchievements();
		});

		characterIsLeft = false;
		pendingButtonPress = false;

		PopulateAchievements();

		InitStars();
		StartCoroutine(TurnOnStars());

		// Turn on cross-promo icon when GameOverScreen is showing. 
		CrossPromo.instance.ShowIcon();
	}

	/// <summary>
	/// Builds the star list from the station's best star count, unless there is no container.
	/// </summary>
	private void InitStars()
	{
		if (starsContainer == null) {
			return;
		}

		StationType station = StationUnlockables.GetStationFrom(roundResults.roundType, roundResults.minigameType);

		numStarsHighscore = Unlockables.station.GetStarsHighscore(station);
		stars = new List<StarUI>(Mathf.Max(numStarsHighscore, 0));

		// A count of -1 or the Hatches station means no stars are shown, and the list stays empty.
		if (station == StationType.Hatches || numStarsHighscore == -1) {
			// Should not be showing.
			starsContainer.SetActive(false);
			return;
		}

		starsContainer.SetActive(true);

		// Turn off stars for a temporary effect. Turn them on later.
		for (int i = 0; i < 3; i++) {
			Transform starTransform = starsContainer.transform.Find("Star_0" + (i + 1));

			// A star is earned when its index is below the highscore count; with 2, Star_01 and
			// Star_02 are unlocked and Star_03 is not.
			bool unlocked = i < numStarsHighscore;

			stars.Add(new StarUI(starTransform.gameObject, unlocked));
		}
	}

	/// <summary>
	/// Waits 0.4 s, then reveals one star every 0.25 s, so three stars take about 1.15 s; unearned
	/// stars replay "Off".
	/// </summary>
	private System.Collections.IEnumerator TurnOnStars()
	{
		yield return new WaitForSeconds(0.4f);

		foreach (StarUI star in stars) {
			star.Enable(star.unlocked);
			yield return new WaitForSeconds(0.25f);
		}

		// Only a full three-star highscore sets "All" on every star animator.
		if (numStarsHighscore == 3) {
			foreach (StarUI star in stars) {
				// Do the Master animation.
				star.animator.SetBool("All", true);
			}
		}
	}

	private void OnEnable()
	{
		isTransitioningToGameOverScreen = true;
		achievementsContainerCanvasGroup.alpha = 0;
	}

	/// <summary>
	/// Uses real time so a changed Time.timeScale does not stretch the 0.1 s the container stays
	/// transparent.
	/// </summary>
	IEnumerator TurnOnAchievementsContainer()
	{
		achievementContainer.SetActive(true);
		achievementsContainerCanvasGroup.alpha = 0;
		yield return new WaitForSecondsRealtime(0.1f);
		achievementsContainerCanvasGroup.alpha = 1;
	}

	/// <summary>
	/// Close deactivates the object, so this cleanup runs on every exit path.
	/// </summary>
	private void OnDisable()
	{
		if (friendsLeaderboard != null) {
			friendsLeaderboard.Destroy();
		}

		if (globalLeaderboard != null) {
			globalLeaderboard.Destroy();
		}

		// The sub-screens are fetched only in Show, so this check covers a disable that happens
		// before any Show.
		if (regularScreen && dotdScreen)
		{
			regularScreen.Close();
			dotdScreen.Close();
		}

		PanelManager.Instance.DisableScreen(PanelID.Inventory);

		// Turn off cross-promo icon when GameOverScreen is closed.
		CrossPromo.instance.HideIcon();

		Destroy(background);

		Observers.RemoveAll(this);
	}

	/// <summary>
	/// Rebuilds the achievement strip from scratch, so repeated calls never duplicate items.
	/// </summary>
	private void PopulateAchievements()
	{
		// Remove old children.
		Helpers.RemoveAllChildren(achievementContent.transform);

		List<Achievement> activeAchievements = new List<Achievement>();

		activeAchievements.AddRange(Unlockables.achievements.allActiveList);

		// Filter active achievements to be displayed.
		for (int i = activeAchievements.Count - 1; i >= 0; i--)
		{
			// Iterates backwards so RemoveAt does not shift entries that are still unvisited; only
			// unclaimed daily achievements survive.
			if (Unlockables.achievements.IsClaimed(activeAchievements[i]))
			{
				activeAchievements.RemoveAt(i);
			}
			else if (!activeAchievements[i].def.daily)
			{
				activeAchievements.RemoveAt(i);
			}
		}

		Unlockables.achievements.Sort(activeAchievements);

		// After sorting, at most the first two entries are shown; zero entries leave the strip
		// empty.
		int numItems = Mathf.Min(activeAchievements.Count, 2);

		for (int i = 0; i < numItems; i++)
		{
			Achievement achievement = activeAchievements[i];

			GameObject item = Instantiate(achievementItemPrefab);
			item.transform.SetParent(achievementContent.transform, false);

			AchievementsItemUI itemUI = item.GetComponent<AchievementsItemUI>();
			itemUI.Populate(achievement);
		}
	}

	public void EnableButtonContainer(bool enabled)
	{
		quickPlayButtonContainer.SetActive(roundResults.roundType == RoundType.QuickPlay);
		tournamentButtonContainer.SetActive(roundResults.roundType == RoundType.Tournament);
		regularButtonContainer.SetActive(roundResults.roundType != RoundType.QuickPlay && roundResults.roundType != RoundType.Tournament);
	}

	private void OnFinishedIntro()
	{
		introFinished = true;
		carousel.Enable();
	}

	/// <summary>
	/// The continue action runs only in the ad's completion callback, which closes the screen,
	/// grants the extra-life reward and resumes QuickPlay.
	/// </summary>
	public void QuickPlayContinuePressed()
	{
		LogLeaveGameOver(playAgain: true, extraLife: true);

		AdManager.ShowIncentivized("QuickPlayContinuePressed", () =>
		{
			Close();
			GameStateManager.Instance.GiveReward("quick_play_extra_life");
			GameStateManager.Instance.QuickPlayKeepGoing();
		}, null);
	}

	/// <summary>
	/// Outside kids mode, DOTD rounds show a token notification instead of replaying:
	/// NotEnoughTokens at zero tokens, otherwise PlayCostsTokens.
	/// </summary>
	public void PlayAgainPressed()
	{
		MinigameManager.Instance.ClearMinigameQueue();

		bool isKidsMode = SaveState.GetBool("isKidsMode");

		if (!isKidsMode && roundResults.roundType == RoundType.DumbestOfTheDumb)
		{
			if (Currencies.Get(CurrencyTypes.Tokens) == 0)
			{
				dotdScreen.ShowNotification(DOTDGameOverScreen.NotificationType.NotEnoughTokens);
			}
			else
			{
				dotdScreen.ShowNotification(DOTDGameOverScreen.NotificationType.PlayCostsTokens);
			}
		}
		else
		{
			PlayAgain();
		}
	}

	/// <summary>
	/// Optionally spends and saves one token, then closes and invokes onPlayPressed, either right
	/// away or from the interstitial's completion callback.
	/// </summary>
	public void PlayAgain(bool _spendToken = false, bool _watchInterstitial = false)
	{
		pendingButtonPress = true;

		if (_spendToken)
		{
		    Currencies.Subtract(CurrencyTypes.Tokens, 1);
			Inventory.Save();
        }

		LogLeaveGameOver(playAgain: true, watchInterstitial: _watchInterstitial, spendToken: _spendToken);

		if (_watchInterstitial)
		{
			AdManager.ShowIntersitial(() =>
			{
				Close();
				if (onPlayPressed != null)
				{
					onPlayPressed();
				}

				pendingButtonPress = false;
			});
		}
		else
		{
			Close();
			if (onPlayPressed != null)
			{
				onPlayPressed();
			}
		}
	}

	/// <summary>
	/// The interstitial is shown only when a map callback was supplied; on completion the callback
	/// runs first, then the screen closes.
	/// </summary>
	public void ToMapPressed()
	{
		MinigameManager.Instance.ClearMinigameQueue();
		pendingButtonPress = true;
		LogLeaveGameOver(toMap: true);

		if (onToMapPressed != null)
		{
			AdManager.ShowIntersitial(() =>
			{
				onToMapPressed();
				Close();
			});
		}
	}

	/// <summary>
	/// Each frame, updates both leaderboards once they exist, then handles the post-intro banner
	/// and character, and the safety bonus count.
	/// </summary>
	private void Update()
	{
		float dt = Time.deltaTime;

		if (friendsLeaderboard != null && globalLeaderboard != null) {
			friendsLeaderboard.Update(dt);
			globalLeaderboard.Update(dt);
		}

		if (introFinished)
		{
			// The carousel index is clamped to 0 to 1, so an index of 0.5 puts the banner target
			// halfway between the start and target heights.
			float carouselIndex = Mathf.Clamp(carousel.currentIndexF, 0, 1);

			// Lerp banner.
			targetLerpBannerPosY = Mathf.Lerp(startBannerPosY, targetBannerPosY, carouselIndex);

			Vector3 p = bannerParent.localPosition;

			p.y = Mathf.Lerp(p.y, targetLerpBannerPosY, dt * kBannerLerpSpeed);

			bannerParent.localPosition = p;

			// The character turns left once a scroll passes index 0.5, and turns back only after
			// scrolling stops at index 0.
			if (roundResults.roundType != RoundType.DumbestOfTheDumb)
			{
				// Update character animation.
				if (!characterIsLeft && carousel.scrolling && carousel.currentIndexF >= 0.5f)
				{
					characterIsLeft = true;
				}
				else if (characterIsLeft && !carousel.scrolling && carousel.currentIndex == 0)
				{
					characterIsLeft = false;
				}

				character.SetBool("isLeft", characterIsLeft);
			}
		}

		// Example: with a base of 100 and a bonus of 45, after 0.5 s the remaining bonus is 30, so
		// the score shows 115 and the bonus shows 30; the count finishes at 1.5 s.
		if (applySafetyBonus)
		{
			safetyBonusTimer -= dt;

			safetyBonusRemaining -= dt * 30;

			safetyBonusRemaining = Mathf.Max(safetyBonusRemaining, 0f);

			if (GameStateManager.Instance && !GameStateManager.Instance.paused &&
				!AudioController.IsPlaying("UI_GameOverTick") && safetyBonusRemaining > 0f)
			{
				AudioController.Play("UI_GameOverTick");
			}

			// Both conditions must hold, so a zero bonus still stays on screen for one second
			// before SafetyBonus_Disappear plays.
			if (safetyBonusTimer <= 0 && safetyBonusRemaining <= 0)
			{
				applySafetyBonus = false;
				safetyBonus.Play("SafetyBonus_Disappear");
				AudioController.Stop("UI_GameOverTick");
			}

			// Casting the remaining bonus to int truncates it, so the score and bonus texts always
			// add up to the base score plus the full bonus.
			scoreText.text = (roundResults.baseScore + (roundResults.safetyBonus - (int)safetyBonusRemaining)).ToString();
			safetyBonusText.text = ((int)safetyBonusRemaining).ToString();
		}
	}

	/// <summary>
	/// The loop has no exit; Unity stops it when the GameObject is deactivated by Close.
	/// </summary>
	IEnumerator QueryUpdateButtonsRegular()
	{
		while (true)
		{
			UpdateButtonsRegular();

			yield return new WaitForSeconds(0.2f);
		}
	}

	/// <summary>
	/// Shows the locked overlay while no rewarded ad is ready, and hides the multiplier button in
	/// kids mode.
	/// </summary>
	void UpdateButtonsRegular()
	{
		if (gameObject.activeSelf)
		{
			// Regular game play again button.
			bool isKidsMode = SaveState.GetBool("isKidsMode");
			bool adLoaded = AdManager.IsIncentivisedReady();

			scoreButtonLocked.gameObject.SetActive(!adLoaded);
			scoreMultiplierButton.gameObject.SetActive(!isKidsMode);
		}
	}

	/// <summary>
	/// Hide the UI.
	/// </summary>
	public void Close()
	{
		this.gameObject.SetActive(false);
	}

	#region Multi Play
	/// <summary>
	/// On ad completion, closes the screen, restarts the game and grants the score multiplier
	/// reward; the second callback clears pendingButtonPress.
	/// </summary>
	public void PlayAgainMulti()
	{
		pendingButtonPress = true;
		LogLeaveGameOver(playAgain: true, scoreMultiplier: true);

		AdManager.ShowIncentivized("PlayAgainMulti", () =>
		{
			// Play again button.
			Close();
			GameStateManager.Instance.RestartGame();
			GameStateManager.Instance.GiveReward("score_multiplier");
		}, () =>
		{
			pendingButtonPress = false;
		});
	}
	#endregion

	private void LogLeaveGameOver(bool playAgain = false, bool scoreMultiplier = false, bool watchInterstitial = false,
		bool extraLife = false, bool toMap = false, bool spendToken = false)
	{
		
	}
}
