/*
 * Checks localisation, achievements, map characters and the pledge screens. Most tests start the
 * Play host on the map and read the screen text; others dispatch observer events or call the
 * achievement and locale classes directly. Tests that need state to last across starts pass the
 * same fresh data folder from NewData to several Plays in turn. PoleRound supplies a played debug
 * round for the achievement and character unlocks.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using BELMEZA.Minigame;
using UnityEngine;
using Xunit;

// Localisation, achievements, characters and the pledge popups, played through the host's commands.
public class LocalisationAchievementsAndPledgeTests
{
	/// <summary>
	/// Returns a fresh folder under the temp path on every call, so its saved data is not used by
	/// any other test.
	/// </summary>
	static string NewData() => Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	// A debug round of the pole (won by not tapping) until the score is reached, then lost by tapping.
	static void PoleRound(Play play, string score)
	{
		// Waits up to 120 s for the given score. It then taps, followed by either cancelling the
		// ad offer when it shows or a one-second wait, for up to 60 rounds until GameOver. Finally
		// it waits for the map button on the game-over screen.
		play.WaitFor("state", "score: " + score, 120f);
		for (int i = 0; i < 60 && !play.Type("state").Contains("state: GameOver"); i++)
		{
			play.Type("tap");
			play.Type(play.Type("screen").Contains("Do you want to watch an ad") ? "click Btn_Cancel" : "wait 1");
		}
		play.WaitFor("screen", "Btn_ToMap", 10f);
	}

	[Fact]
	public void ChangingTheLanguageSwitchesTextsAndLogoAtOnceAndTheNextStartOpensInIt()
	{
		string data = NewData();
		using (Play play = Play.OnMap(null, data))
		{
			play.Type("click Btn_Settings");
			play.Type("click Btn_Lang_Japanese");
			string screen = play.Type("screen");
			// Choosing Japanese relabels the map's Quick Play button, the settings title and the
			// logo sprite at once, while settings is still open.
			Assert.Contains("Txt_Label: \"クイックプレイ\"", screen);
			Assert.Contains("Txt_Title: \"設定\"", screen);
			Assert.Contains("Logo (sprite Logo_Japanese)", screen);
			play.Type("click Btn_CloseSettings");
			// screen was read before settings closed, so these map labels were already in Japanese
			// behind the open panel.
			foreach (string label in new[] { "広告なし", "無料トークン" })
				Assert.Contains("Txt_Label: \"" + label + "\"", screen);
			play.Type("click Btn_Shop");
			screen = play.Type("screen");
			foreach (string label in new[] { "5トークン", "75トークン", "キッズモード" })
				Assert.Contains("Txt_Label: \"" + label + "\"", screen);
			play.Type("click Btn_ShopBack");
			play.Type("tap 207 1708"); // the station popup's PLAY x1.5
			Assert.Contains("Txt_Label: \"プレイ x1.5\"", play.WaitFor("screen", "Btn_PlayMulti", 4f));
			play.Type("click Btn_Back");
			play.Type("click Btn_Settings"); // reopened, it still follows the language
			play.Type("click Btn_Lang_Spanish");
			Assert.Contains("Txt_Title: \"AJUSTES\"", play.Type("screen"));
		}
		using (var play = new Play(data))
		{
			// A plain start with the same data opens the title in Spanish, the last language
			// chosen.
			play.Start();
			string screen = play.Type("screen");
			Assert.Contains("Logo_Spanish", screen);
			Assert.Contains("Txt_Label: \"JUGAR\"", screen);
		}
	}

	[Fact]
	public void AWonMinigameCompletesItsAchievementWhichIsClaimedOnceAndKeptOverARestart()
	{
		string data = NewData();
		using (var play = new Play(data))
		{
			play.Start(new HostOptions { debugGame = "Winter/Winter_Pole" });
			PoleRound(play, "100");
			// Winning the pole completes win_minigame, and the daily achievement's localised
			// description appears on screen.
			Assert.True(Unlockables.achievements.Get("win_minigame").IsComplete());
			Achievement daily = Unlockables.achievements.allActiveList.First(a => a.def.daily);
			Assert.Contains(LocManager.Instance.Get(LocManager.Categories.Achievements, daily.def.GetDescLocaleId()), play.WaitFor("screen", "AchievementItem"));
		}
		using (Play play = Play.OnMap(null, data))
		{
			// Reopened with the same data, three daily achievements are active. Claiming
			// win_minigame raises tokens from 3 to 4 once. After that the button is gone and a
			// second Claim returns false.
			Assert.Equal(3, Unlockables.achievements.allActiveList.Count(a => a.def.daily));
			play.Type("click Btn_Achievements");
			string screen = play.Type("screen");
			Assert.Contains("win_minigame", screen);
			Assert.Contains("Txt_Progress: \"3/4\"", screen); // characters_4: the three start characters
			Assert.Contains("tokens: 3", play.Type("state"));
			play.Type("click Btn_Claim");
			Assert.Contains("tokens: 4", play.Type("state"));
			Assert.Contains("no active button named Btn_Claim", play.Type("click Btn_Claim"));
			Assert.False(Unlockables.achievements.Claim(Unlockables.achievements.Get("win_minigame")));
		}
		using (Play play = Play.OnMap(null, data))
			Assert.True(Unlockables.achievements.Get("win_minigame").IsClaimed());
	}

	[Fact]
	public void AStationsMarkerShowsWhileItsAchievementIsOpen()
	{
		using (Play play = Play.OnMap())
		{
			// Reads the Winter station's marker on every call, so each check sees its current
			// state.
			Func<bool> marker = () => GameObject.Find("Station_Winter").transform.Find("AchievementMarker").gameObject.activeSelf;
			Assert.True(marker());
			// Neither 90 on Winter nor 100 on Extreme completes score_winter_100, so the marker
			// stays until the Winter 100.
			Observers.game.Dispatch(new GameObserver.NewRoundMinigameScore { score = 90, roundType = RoundType.Normal, minigameType = MinigameType.Winter, station = StationType.Winter });
			Observers.game.Dispatch(new GameObserver.NewRoundMinigameScore { score = 100, roundType = RoundType.Normal, minigameType = MinigameType.Extreme, station = StationType.Extreme });
			play.Type("wait 0.1");
			Assert.True(marker());
			Observers.game.Dispatch(new GameObserver.NewRoundMinigameScore { score = 100, roundType = RoundType.Normal, minigameType = MinigameType.Winter, station = StationType.Winter });
			play.Type("wait 0.1");
			Assert.False(marker());
			Assert.Contains("achievement complete: score_winter_100", play.Log);
		}
	}

	[Fact]
	public void AnAchievementCompletedFromAPolledEventStillReachesTheStationsMarker()
	{
		using (Play play = Play.OnMap())
		{
			Func<bool> marker = () => GameObject.Find("Station_Winter").transform.Find("AchievementMarker").gameObject.activeSelf;
			// Polled on the next frame; its score completes the achievement while the hub is polling.
			Observers.system.ListenOnce<SystemObserver.RefreshLocales>(this, ev => Observers.game.Dispatch(new GameObserver.NewRoundMinigameScore { score = 100, roundType = RoundType.Normal, minigameType = MinigameType.Winter, station = StationType.Winter }));
			// Switching to Spanish is the step expected to raise RefreshLocales. The one-off
			// listener above then dispatches the winning Winter score, and the marker must still
			// hide.
			play.Type("click Btn_Settings");
			play.Type("click Btn_Lang_Spanish");
			play.Type("click Btn_CloseSettings");
			play.Type("wait 0.1");
			Assert.True(Unlockables.achievements.Get("score_winter_100").IsComplete());
			Assert.False(marker());
		}
	}

	[Fact]
	public void TappingACharacterPlaysItsReactionAndSendsItsEvent()
	{
		using (Play play = Play.OnMap())
		{
			CharacterDef touched = null;
			// Keeps the def of the most recently touched map character.
			Observers.game.ListenSignal<GameObserver.MapCharacterInteraction>(this, ev => touched = ev.def);
			Assert.Contains("NewTag", play.Type("screen"));
			play.Type("tap 74 1459"); // Hapless
			Assert.Equal("Hapless", touched.type);
			string screen = play.Type("screen");
			Assert.Contains("Character_Hapless <Touched>", screen);
			Assert.Contains("      Reaction", screen);
			Assert.True(Unlockables.achievements.Get("touch_character").IsComplete());
			play.Type("tap 1006 960"); // Careless, locked: no reaction
			Assert.Contains("Character_Careless <Idle>", play.Type("screen"));
		}
	}

	[Fact]
	public void ARoundScorePastAnUnlockScoreUnlocksTheCharacter()
	{
		using (var play = new Play())
		{
			play.Start(new HostOptions { debugGame = "Winter/Winter_Pole" });
			// A round reaching 500 unlocks Careless but not Oblivious. The new character also
			// completes characters_4.
			PoleRound(play, "500");
			Assert.Contains("Txt_NewCharacter: \"NEW CHARACTER!\"", play.Type("screen"));
			CharacterDef careless = Defs.characters.Get("Careless");
			Assert.True(Unlockables.character.IsUnlocked(careless));
			Assert.False(Unlockables.character.IsUnlocked(Defs.characters.Get("Oblivious")));
			Assert.True(Unlockables.achievements.Get("characters_4").IsComplete());
		}
	}

	[Fact]
	public void TheDailyPledgePicksACharacterInTheCarouselAndTheTravelCompletes()
	{
		using (Play play = Play.OnMap())
		{
			play.Type("tap 207 1708"); // Extreme, where the train stands
			play.WaitFor("screen", "Btn_Play", 3f);
			play.Type("click Btn_Play");
			play.WaitFor("screen", "Menu_", 3f);
			// Swipes the carousel 800 px left. A second later it takes the second Menu_ line, with
			// the five-letter "Menu_" prefix cut off by Substring(5), as the expected character.
			play.Type("press 900 960");
			play.Type("move 100 960");
			play.Type("release");
			play.Type("wait 1");
			string screen = play.Type("screen");
			string second = screen.Split('\n').Where(l => l.Contains("Menu_")).ElementAt(1).Trim().Substring(5);
			// Whichever pledge button is shown is clicked. Either way, the stored pledged
			// character must equal that carousel entry.
			if (screen.Contains("Btn_PledgeCharacter")) play.Type("click Btn_PledgeCharacter");
			else play.Type("click Btn_AlreadyPledged");
			Assert.Equal(second, ((PledgeCharacterType)SaveState.GetInt("pledgedCharacter")).ToString());
			play.WaitFor("state", "scene: Game, state: InMinigame", 3f);
			Assert.True(Unlockables.achievements.Get("event_pledge").IsComplete());
		}
	}

	[Fact]
	public void TheWeeklyLeaderboardShowsTheTenCharactersTheSameAllWeek()
	{
		using (Play play = Play.OnMap())
		{
			play.Type("click Btn_Leaderboard");
			string screen = play.Type("screen");
			// GetThisWeek gives the expected ten characters and days left. Carriage returns are
			// stripped so the indented lines match. Calling it again after opening the pledge
			// screen must give the same pledge counts.
			PledgeLeaderboardsPopup.LeaderboardInfo week = PledgeLeaderboardsPopup.GetThisWeek();
			for (int c = 0; c < 10; c++)
				Assert.Contains("Column_" + (c + 1) + "\n          Character_Container\n            " + week.scores[c].character + "(Clone)", screen.Replace("\r", ""));
			Assert.Contains("Portrait_Hapless(Clone)", screen);
			Assert.Contains("Leaderboard resets in " + week.daysRemaining + " day(s)", screen);
			play.Type("click Btn_ToPledge");
			Assert.Contains("txt_RankNumber: \"1st\"", play.Type("screen"));
			Assert.Equal(week.scores.Select(s => s.numPledges), PledgeLeaderboardsPopup.GetThisWeek().scores.Select(s => s.numPledges));
		}
	}

	[Fact]
	public void LocaleLookupsFillPlaceholdersMatchEnglishTextAndShowAMissingId()
	{
		using (Play play = Play.OnMap())
		{
			LocManager loc = LocManager.Instance;
			// A category lookup fills {0} with 5. The lower-case id without a category finds the
			// same text unfilled, and an unknown id comes back as itself.
			Assert.Equal("You earned 5 tokens!", loc.Get(LocManager.Categories.Overworld, "OFFERWALL_DESC", 5));
			Assert.Equal("You earned {0} tokens!", loc.Get("offerwall_desc")); // no arguments: the text as written
			Assert.Equal("no_such_id", loc.Get("no_such_id"));
			loc.SetLanguage(LocManager.Languages.Korean);
			Assert.Equal("플레이", loc.Get("PLAY"));
			// Every achievement def must have its description in the Achievements category.
			Assert.All(Defs.achievements.allDefsList, d => Assert.True(loc.Contains(LocManager.Categories.Achievements, d.GetDescLocaleId())));
		}
	}

	[Fact]
	public void AchievementRowsReadEmptyCellsAndUnknownIdsAndTheDailySetKeepsItsCaps()
	{
		using (Play play = Play.OnMap())
		{
			// Rows are split on commas with empty cells kept. The star row yields no station, the
			// default star icon path and its id prefixed with achievement_.
			var star = new StarAchievementDef("s,1,true,stars,token,,,,Water,2".Split(','));
			Assert.Equal(StationType.None, star.location);
			Assert.Equal("Achievements/Icons/Icn_Achievement_Star", star.GetIconPath());
			Assert.Equal("achievement_s", star.GetDescLocaleId());
			var chars = new CharacterAchievementDef("c,1,false,characters,,,,,2,false,true,,Hapless&Nobody".Split(','));
			Assert.Contains("failed to find character id 'Nobody'", play.Log);
			// The unknown character Nobody is logged and dropped, so progress is one of the two
			// required.
			Assert.Equal(1, Unlockables.achievements.GetProgress(new Achievement(chars), out int required));
			Assert.Equal(2, required);
			Assert.Null(new EventAchievementDef("e,1,false,events,,,,,Game,NoSuchEvent".Split(',')).nameType);
			Assert.Equal(typeof(GameObserver.SafetyPledge), ((EventAchievementDef)Defs.achievements.Get("event_pledge")).nameType);
			CultureInfo culture = CultureInfo.CurrentCulture;
			// Parsing under de-DE, where the decimal separator is a comma, requires 0.5 and 2.5 to
			// be read culture-independently. The finally block restores the culture even if an
			// assert fails.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // a device with comma decimals
			try
			{
				var fast = new FinishMinigameAchievementDef("f,0.5,true,minigames,token,,,,Extreme/Extreme_Anvil,True,2.5".Split(','));
				Assert.Equal(0.5f, fast.weight);
				Assert.Equal(2.5f, fast.requiredTime);
			}
			finally { CultureInfo.CurrentCulture = culture; }
			// For seeds 0 to 19, the daily pick holds three achievements from three different
			// categories, and the same seed gives the same set again.
			for (int seed = 0; seed < 20; seed++)
			{
				var set = Unlockables.achievements.PickDaily(new System.Random(seed));
				Assert.Equal(3, set.Count);
				Assert.Equal(3, set.Select(a => a.def.group.category).Distinct().Count());
				Assert.Equal(set, Unlockables.achievements.PickDaily(new System.Random(seed)));
			}
		}
	}

	[Fact]
	public void CompletingThreeAchievementsCompletesTheTotal()
	{
		using (Play play = Play.OnMap())
		{
			Assert.False(Unlockables.achievements.Get("total_3").IsComplete());
			// Touching Hapless, a confirmed pledge and a Winter score of 100 each complete an
			// achievement, which makes the three that total_3 needs.
			play.Type("tap 74 1459");
			Observers.game.Dispatch(new GameObserver.SafetyPledge { confirmed = true });
			Observers.game.Dispatch(new GameObserver.NewRoundMinigameScore { score = 100, roundType = RoundType.Normal, minigameType = MinigameType.Winter, station = StationType.Winter });
			Assert.True(Unlockables.achievements.Get("total_3").IsComplete());
		}
	}
}
