/*
 * Drives a whole game session through a Play host: each test starts the game, optionally with host
 * options and a remote-settings JSON, walks to the Extreme station's popup, plays rounds until the
 * lives run out, then types clicks and checks the host's text replies and its accumulated log. The
 * helpers share game state through GameStateManager.Instance and SaveState. Their order matters:
 * ToStation before PlayRound, and PlayRound before ToGameOver, which declines any extra-life popup
 * so a test reaches game over whether or not one appeared.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using BELMEZA.Minigame;
using UnityEngine;
using Xunit;

// Ads, shop and purchases, analytics, remote settings, cross promotion, played through the host's commands.
// The store answers every purchase unpaid; paid flags are set only here, in test code.
public class AdsShopAndPromoTests
{
	/// <summary>
	/// Read from the singleton on every use, so after the shop test calls play.Start() again it
	/// sees whatever Instance is current then.
	/// </summary>
	static GameStateManager Gsm => GameStateManager.Instance;

	/// <summary>
	/// Null options fall back to a default HostOptions; settings JSON, when given, goes to a temp
	/// file whose path is stored in options.remoteSettings.
	/// </summary>
	static Play Start(HostOptions options = null, string settingsJson = null)
	{
		options = options ?? new HostOptions();
		if (settingsJson != null)
			File.WriteAllText(options.remoteSettings = Path.GetTempFileName(), settingsJson);
		var play = new Play();
		play.Start(options);
		// The file is deleted as soon as Start returns, so only what the game reads during Start
		// can take the settings into account.
		if (settingsJson != null) File.Delete(options.remoteSettings);
		return play;
	}

	static void Type(Play play, params string[] commands)
	{
		foreach (string c in commands) play.Type(c);
	}

	/// <summary>
	/// Escaping makes the brackets in texts such as "[IronSource] ..." match literally instead of
	/// as a character class; it counts non-overlapping hits across the whole log so far.
	/// </summary>
	static int Count(Play play, string text) => Regex.Matches(play.Log, Regex.Escape(text)).Count;
	/// <summary>
	/// Types a fresh "screen" command on each call, so inside Until it re-checks the current screen
	/// every time.
	/// </summary>
	static bool ExtraLifeOffered(Play play) => play.Type("screen").Contains("Popup_ExtraLife");
	static bool In(GameState state) => Gsm.GameState == state;
	/// <summary>
	/// Null-guarded for the time before the accessors exist; activeInHierarchy counts the screen as
	/// hidden when any parent is inactive.
	/// </summary>
	static bool GameOverShown => GameAccessors.Instance != null && GameAccessors.Instance.GameOver.gameObject.activeInHierarchy;

	// To the map, and the Extreme station's popup.
	static Play ToStation(HostOptions options = null, string settingsJson = null)
	{
		Play play = Start(options, settingsJson);
		play.ToMap();
		Type(play, "tap 207 1708", "wait 4");
		return play;
	}

	// Plays the station's round (after the day's pledge) until its lives are gone.
	static void PlayRound(Play play, string playButton = "click Btn_Play")
	{
		Type(play, playButton, "wait 3", "click Btn_Pledge");
		play.Until(() => Gsm.Lives == 0 && (GameOverShown || ExtraLifeOffered(play)));
	}

	/// <summary>
	/// Declines the extra life when it is offered, so this works whether the popup appears (first
	/// loss of a round) or not (ad-free, no video, already used).
	/// </summary>
	static void ToGameOver(Play play)
	{
		play.Until(() => GameOverShown || ExtraLifeOffered(play));
		if (ExtraLifeOffered(play)) play.Type("click Btn_Cancel");
		play.Until(() => GameOverShown);
	}

	[Fact]
	public void PlayAgainAndToMapShowAnInterstitialFirst()
	{
		using (Play play = ToStation())
		{
			PlayRound(play);
			ToGameOver(play);
			Assert.DoesNotContain("CrossPromoIcon", play.Type("screen")); // cross promo is off without remote settings
			// One interstitial per button: the count goes 1 after Play Again and 2 after To Map,
			// and Lives back at 3 shows the new round began.
			play.Type("click Btn_PlayAgain");
			Assert.Equal(1, Count(play, "[IronSource] blank interstitial shown"));
			play.Until(() => !GameOverShown && Gsm.Lives == 3);
			ToGameOver(play);
			play.Type("click Btn_ToMap");
			Assert.Equal(2, Count(play, "[IronSource] blank interstitial shown"));
			play.Until(() => In(GameState.Overworld));
		}
	}

	[Fact]
	public void NoInterstitialInAdFreeOrKidsMode()
	{
		using (Play play = ToStation())
		{
			// Saved before the round so the extra-life check already sees ad-free mode; the second
			// half switches to kids mode instead.
			SaveState.Save("hasAdFreeMode", true);
			PlayRound(play);
			Assert.False(ExtraLifeOffered(play));
			ToGameOver(play);
			play.Type("click Btn_PlayAgain");
			play.Until(() => !GameOverShown && Gsm.Lives == 3);
			SaveState.Save("hasAdFreeMode", false);
			SaveState.Save("isKidsMode", true);
			ToGameOver(play);
			play.Type("click Btn_ToMap");
			play.Until(() => In(GameState.Overworld));
			// Matches every interstitial line, so neither mode may show any.
			Assert.Equal(0, Count(play, "interstitial shown"));
		}
	}

	[Fact]
	public void ExtraLifeIsOfferedOnceARoundAndGivesThreeLives()
	{
		using (Play play = ToStation())
		{
			PlayRound(play);
			Assert.True(ExtraLifeOffered(play));
			// Watching the video restores three lives and returns to the minigame; the next loss
			// in the same round then goes straight to game over without a second offer.
			play.Type("click Btn_Confirm");
			Assert.Contains("[IronSource] blank rewarded video shown: ExtraLifePopup", play.Log);
			play.Until(() => Gsm.Lives == 3 && In(GameState.InMinigame));
			play.Until(() => Gsm.Lives == 0 && GameOverShown);
			Assert.False(ExtraLifeOffered(play));
			play.Type("click Btn_PlayAgain");
			play.Until(() => Gsm.Lives == 0 && (GameOverShown || ExtraLifeOffered(play)));
			Assert.True(ExtraLifeOffered(play)); // a new round offers it again
		}
	}

	[Fact]
	public void QuickPlayOffersNoExtraLifeButItsContinueWatchesAVideo()
	{
		using (Play play = ToStation())
		{
			Type(play, "click Btn_Back");
			Type(play, "click Btn_QuickPlay", "wait 3");
			play.Until(() => Gsm.Lives == 0 && (GameOverShown || ExtraLifeOffered(play)));
			Assert.False(ExtraLifeOffered(play));
			play.Until(() => play.Type("screen").Contains("Btn_QuickPlayContinue"));
			play.Type("click Btn_QuickPlayContinue");
			Assert.Contains("rewarded video shown: QuickPlayContinuePressed", play.Log);
			play.Until(() => Gsm.Lives == 3 && In(GameState.InMinigame));
		}
	}

	[Fact]
	public void ScoreMultiplierPlaysWatchAVideoAndRaiseTheMultiplierOnce()
	{
		using (Play play = ToStation())
		{
			// Confirming the multiplier play starts the round itself, so PlayRound gets "wait 0.1"
			// instead of another click on Btn_Play, and the round's analytics start value is 1.5.
			Type(play, "click Btn_PlayMulti", "click Btn_Confirm");
			Assert.Contains("rewarded video shown: ScoreMultiPlayPressed", play.Log);
			PlayRound(play, "wait 0.1");
			Assert.Contains("design Round:Normal:Extreme:Start 1.5", play.Log);
			ToGameOver(play);
			play.Type("click Btn_PlayAgainMulti");
			Assert.Contains("rewarded video shown: PlayAgainMulti", play.Log);
			play.Until(() => !GameOverShown && Gsm.Lives == 3);
			Assert.Equal(1.5f, Gsm.ScoreMultiplier); // raised from a fresh round's 1, not stacked on the last round's
		}
	}

	[Fact]
	public void WithNoVideoReadyNothingIsGiven()
	{
		// With adsFill false the popup shows the locked text instead of the multiplier button, no
		// extra life is offered and Play Again Multi leaves game over on screen with nothing
		// changed.
		using (Play play = ToStation(new HostOptions { adsFill = false }))
		{
			string popup = play.Type("screen");
			Assert.Contains("Txt_MultLocked", popup);
			Assert.DoesNotContain("Btn_PlayMulti", popup);
			PlayRound(play);
			Assert.False(ExtraLifeOffered(play));
			ToGameOver(play);
			Type(play, "click Btn_PlayAgainMulti", "wait 1");
			Assert.True(GameOverShown);
			Assert.False(AudioController.SoundMuted); // the sound muted for the video comes back
			Assert.Equal(1f, Gsm.ScoreMultiplier);
			Assert.Equal(0, Gsm.Lives);
			Assert.Equal(0, Count(play, "rewarded video shown"));
		}
	}

	[Fact]
	public void ShopShowsTheStoreItemsAndEveryPurchaseIsAnsweredUnpaid()
	{
		using (Play play = ToStation())
		{
			play.Type("click Btn_Back");
			SaveState.Save("hasAdFreeMode", true);
			// Joins the click's reply and a screen dump so the assertions below see both.
			string shop = play.Type("click Btn_Shop") + play.Type("screen");
			foreach (string item in new[] { "Btn_PileOTokens", "Btn_MountainOTokens", "Btn_KidsMode" })
				Assert.Contains(item + " [button]", shop);
			Assert.DoesNotContain("Btn_RemoveAds", shop);
			Assert.Contains("PurchasedText: \"PURCHASED\"", shop);
			Assert.DoesNotContain("Btn_RestorePurchases", shop);
			SaveState.Save("hasAdFreeMode", false);
			int tokens = Inventory.Currencies.Get(Inventory.CurrencyTypes.Tokens);
			foreach (string item in new[] { "Btn_PileOTokens", "Btn_MountainOTokens", "Btn_KidsMode" })
			{
				Type(play, "click " + item, "wait 0.1");
				Assert.Contains("Sorry, the purchase failed! Your payment was declined", play.Type("screen"));
				play.Type("click Btn_Confirm");
			}
			// Each item is declined: tokens stay the same, no purchase flag is saved and no
			// business event reaches analytics.
			Assert.Equal(tokens, Inventory.Currencies.Get(Inventory.CurrencyTypes.Tokens));
			Assert.False(SaveState.GetBool("isKidsMode") || SaveState.GetBool("hasPurchased"));
			Assert.Equal(0, Count(play, "[GameAnalytics] business"));

			// A new start: the store restores nothing.
			play.Start();
			play.Type("wait 1");
			Assert.True(IAPManager.Instance.IsInitialized());
			Assert.False(SaveState.GetBool("isKidsMode") || SaveState.GetBool("hasAdFreeMode"));
		}
	}

	// The sixth shield (its pulse not shown yet) pops the map's reward popup: OK pays three tokens and clears the shields.
	[Fact]
	public void TheSixthShieldsRewardPopupGivesThreeTokensAndResetsTheShields()
	{
		using (Play play = Start())
		{
			// Writes a shield state for each of the first StationShieldsToEarnToken stations, the
			// first with a different value from the rest.
			for (int i = 0; i < OverworldStation.StationShieldsToEarnToken; i++)
				SaveState.Save(SaveState.ToStationKey((StationType)i, "shieldActive"), i == 0 ? 1 : 2);
			play.ToMap();
			string popup = play.Type("screen");
			Assert.Contains("Txt_Title: \"ALL SHIELDS WON!\"", popup);
			Assert.Contains("Txt_Message: \"You won 3 tokens!\"", popup);
			int tokens = Inventory.Currencies.Get(Inventory.CurrencyTypes.Tokens);
			play.Type("click Btn_Confirm");
			Assert.Equal(tokens + 3, Inventory.Currencies.Get(Inventory.CurrencyTypes.Tokens));
			// Confirming also clears every station's shield, so the total drops back to zero.
			Assert.Equal(0, StationUnlockables.GetTotalShieldCount());
		}
	}

	[Fact]
	public void RoundStartAndMinigameResultsReachAnalytics()
	{
		using (Play play = ToStation())
		{
			PlayRound(play);
			Assert.Contains("[GameAnalytics] design Round:Normal:Extreme:Start 1", play.Log);
			// One Lost line per minigame lost, three in a round whose lives go from three to none.
			Assert.Equal(3, Regex.Matches(play.Log, @"design Minigame:Extreme/\w+:Lost 0").Count);
			ToGameOver(play);
			// \d needs at least one digit after Score, so any score value passes.
			Assert.Matches(@"\[GameAnalytics\] design Round:Normal:Extreme:Score \d", play.Log);
		}
	}

	[Fact]
	public void AnEventsVersionAboveTheGamesAsksForAnUpdate()
	{
		string tournaments = Path.GetTempFileName();
		File.WriteAllText(tournaments, "{tournaments:[]}");
		// Remote settings enable events with version 2, above the game's own, and the tournament
		// file holds an empty list; the temp tournament file is deleted after the using block, the
		// settings file by Start.
		using (Play play = Start(new HostOptions { tournaments = tournaments }, "{\"ValreVo_EventsEnabled\": true, \"ValreVo_EventsVersion\": 2}"))
		{
			play.ToMap();
			Type(play, "click Btn_Events", "wait 1");
			Assert.Contains("Please update to the latest version", play.Type("screen"));
		}
		File.Delete(tournaments);
	}

	[Fact]
	public void CrossPromoShowsAQualifyingGameAndOpensItsLink()
	{
		using (Play play = ToStation(null, "{\"CrossPromoEnabled\": true}"))
		{
			PlayRound(play);
			ToGameOver(play);
			// Opening the icon and pressing Get logs the store link and an analytics click, then
			// closes the panel.
			Type(play, "click Btn_CrossPromoIcon", "click Btn_CrossPromoGet");
			Assert.Contains("[Application] OpenURL https://play.example.com/store/apps/details?id=com.standin.trainquiz", play.Log);
			Assert.Contains("[GameAnalytics] design CrossPromo:PanelClicked", play.Log);
			Assert.DoesNotContain("CrossPromoPanel", play.Type("screen"));
		}
	}
}
