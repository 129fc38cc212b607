/*
 * Drives whole rounds of the game through a Play host, then asserts on the state and screen text
 * it returns. Each test starts the host on the title, on the map, or in a debug round of one named
 * minigame, and issues text commands such as tap, click, key and wait. Debug starts a debug round.
 * LoseRoundByTapping taps until no lives are left and then hands over to LoseRound, which waits
 * for the game-over state and cancels the ad offer along the way. Several tests also call the
 * GameStateManager and MinigameManager singletons directly, or listen on observer signals, to
 * count minigames, force a wheel win or save round results.
 */
using System;
using System.Collections.Generic;
using BELMEZA.Minigame;
using UnityEngine;
using Xunit;

// The core game flow, played through the host's commands.
public class CoreFlowTests
{
	/// <summary>
	/// Builds a Play with an optional data folder and starts it in a debug round of the given
	/// world/name id, e.g. "Extreme/Extreme_Anvil". Passing the same dataPath to a second Play lets
	/// it share the first one's saved data, as the restart test does.
	/// </summary>
	static Play Debug(string game, string dataPath = null)
	{
		var play = new Play(dataPath);
		play.Start(new HostOptions { debugGame = game });
		return play;
	}

	// Loses the minigames until the game-over screen shows (declining the extra-life offer).
	static void LoseRound(Play play)
	{
		// Waits up to 120 s for the lives to run out. It then polls at most 20 times, half a
		// second apart (10 s in all), and cancels the ad offer whenever it is on screen, until the
		// state reads GameOver.
		play.WaitFor("state", "lives: 0", 120f);
		for (int i = 0; i < 20 && !play.Type("state").Contains("state: GameOver"); i++)
		{
			if (play.Type("screen").Contains("Do you want to watch an ad"))
				play.Type("click Btn_Cancel");
			play.Type("wait 0.5");
		}
		// Fails the test if those ten seconds of polling never reached GameOver.
		Assert.Contains("state: GameOver", play.Type("state"));
	}

	[Fact]
	public void TitleShowsTheLanguagesLogoPlayGoesToTheMapEscapeAsksToQuit()
	{
		using (var play = new Play())
		{
			// Starting without options opens the title. There the default language's logo
			// (English) is shown and the Japanese one is not.
			play.Start();
			string screen = play.Type("screen");
			Assert.Contains("Logo_English", screen);
			Assert.DoesNotContain("Logo_Japanese", screen);
			play.Type("key Escape");
			Assert.Contains("Are you sure that you want to quit?", play.Type("screen"));
			// Cancel dismisses the quit prompt and keeps the game running, so Play can then lead
			// to the map.
			play.Type("click Btn_Cancel");
			play.Type("click Btn_Play");
			play.WaitFor("state", "scene: Overworld, state: Overworld", 3f);
		}
	}

	[Fact]
	public void ARoundWinsScoresLosesLivesAndGoesFasterEveryThirdMinigame()
	{
		using (Play play = Debug("Extreme/Extreme_Anvil"))
		{
			// Thirty taps win the first anvil minigame. The score goes to 1 with all three lives
			// kept, and the interstitial shows that score.
			play.WaitFor("state", "(InPlay)", 3f);
			for (int i = 0; i < 30; i++)
				play.Type("tap");
			string won = play.WaitFor("state", "lives: 3, score: 1", 2f);
			play.WaitFor("state", "state: Interstitial", 10f);
			Assert.Contains("Txt_LevelScore: \"1", play.Type("screen"));
			// The next minigames are left alone, and each loss costs a life.
			play.WaitFor("state", "lives: 2", 20f);
			// Difficulty is read between the second and third minigames, so the comparison
			// isolates the single step that the Faster screen adds.
			float difficulty = GameStateManager.Instance.Difficulty;
			play.WaitFor("state", "lives: 1", 20f);
			play.WaitFor("state", "state: Faster", 10f);
			Assert.Contains("FASTER!", play.Type("screen"));
			Assert.Equal(difficulty + 1f, GameStateManager.Instance.Difficulty);
			play.WaitFor("state", "state: InMinigame", 5f);
		}
	}

	[Fact]
	public void AWorldsNextMinigameIsNeverTheOneJustPlayed()
	{
		using (Play play = Debug("Extreme/Extreme_Anvil"))
		{
			var played = new List<string>();
			// Records each started minigame's def id, in the order the minigames start.
			Observers.game.ListenSignal<GameObserver.MinigameStarted>(this, ev => played.Add(ev.minigame.def.id));
			// Starts a Normal round limited to the Medieval world, with the game state manager
			// called as each minigame finishes. The sequence then follows the round's own picking
			// rather than the debug round's single game.
			MinigameManager.Instance.StartRound(new RoundStartParams {
				roundType = RoundType.Normal, minigameType = MinigameType.Medieval, onMinigameFinished = GameStateManager.Instance.OnMinigameFinished });
			MinigameManager.Instance.Show();
			for (int i = 0; i < 200 && played.Count < 5; i++)
			{
				play.Type("wait 0.5");
				// Refills a life whenever fewer than two remain, so the round cannot end before
				// five minigames have started. The loop gives up after 200 half-second waits (100
				// s).
				if (GameStateManager.Instance.Lives < 2) GameStateManager.Instance.GainLife();
			}
			Assert.Equal(5, played.Count);
			Assert.All(played, id => Assert.StartsWith("Medieval/", id));
			// Each pair of neighbours must differ: A, B, A passes; A, A fails.
			for (int i = 1; i < played.Count; i++)
				Assert.NotEqual(played[i - 1], played[i]);
			for (int i = 0; i < 40; i++) // Play again: the new round starts with another minigame
			{
				// Forty restarts make it unlikely that a repeat slips through by chance. After
				// each one, the last two recorded minigames must still differ.
				GameStateManager.Instance.RestartGame();
				Assert.NotEqual(played[played.Count - 2], played[played.Count - 1]);
			}
		}
	}

	[Fact]
	public void GameOverShowsTheScorePlayAgainRestartsToMapReturns()
	{
		using (Play play = Debug("Winter/Winter_Pole"))
		{
			play.WaitFor("state", "score: 100", 15f); // the pole is won by not tapping
			// Tapping once in each of the next three minigames loses them, because the pole is
			// lost by tapping. The score stays at 100.
			for (int i = 0; i < 3; i++)
			{
				play.WaitFor("state", "(InPlay)", 10f);
				play.Type("tap");
				play.Type("wait 1");
			}
			LoseRound(play);
			string screen = play.Type("screen");
			// Score and best score both show 100, since this round's score is the only one saved
			// so far.
			Assert.Contains("Txt_Score: \"100\"", screen);
			Assert.Contains("Txt_BestScore: \"100\"", screen);
			play.Type("click Btn_PlayAgain");
			// Play again starts a fresh round with three lives and a score of 0.
			play.WaitFor("state", "state: InMinigame, lives: 3, score: 0", 5f);
			LoseRoundByTapping(play);
			play.Type("click Btn_ToMap");
			// The load handler must be attached after the travel request exists but before the map
			// finishes loading. That is why the check polls every 0.05 s, for up to 5 s.
			play.Until(() => GameStateManager.Instance.TravelRequest != null, 5f, 0.05f);
			int mapLoaded = 0;
			GameStateManager.Instance.TravelRequest.FinishedLoadingDest += request => mapLoaded++;
			play.WaitFor("state", "scene: Overworld, state: Overworld", 5f);
			// The extra second gives a second load event time to arrive before the count is
			// checked.
			play.Type("wait 1");
			Assert.Equal(1, mapLoaded); // the map's state set up once
		}
	}

	/// <summary>
	/// Taps once a second, up to 60 times, until the state shows no lives left. It then hands over
	/// to LoseRound to get past the ad offer to game over.
	/// </summary>
	static void LoseRoundByTapping(Play play)
	{
		for (int i = 0; i < 60 && !play.Type("state").Contains("lives: 0"); i++)
		{
			play.Type("tap");
			play.Type("wait 1");
		}
		LoseRound(play);
	}

	// In the round's third minigame: the HUD with its pause button is back for every minigame.
	[Fact]
	public void PauseStopsTimeResumeGoesOnQuitReturnsToTheMap()
	{
		using (Play play = Debug("Extreme/Extreme_Anvil"))
		{
			// One life left means two minigames have been lost, so the next one in play is the
			// round's third.
			play.WaitFor("state", "lives: 1", 30f);
			play.WaitFor("state", "(InPlay)", 10f);
			play.Type("click Btn_Pause");
			// The time ratio is sampled right after pausing. Two seconds later it must be exactly
			// equal, and half a second after resuming it must be lower.
			float ratio = MinigameManager.Instance.currentMinigame.GetTimeRemainingRatio();
			play.Type("wait 2");
			Assert.Contains("PAUSED", play.Type("screen"));
			Assert.Equal(ratio, MinigameManager.Instance.currentMinigame.GetTimeRemainingRatio());
			play.Type("click Btn_Resume");
			play.Type("wait 0.5");
			Assert.True(MinigameManager.Instance.currentMinigame.GetTimeRemainingRatio() < ratio);
			play.Type("click Btn_Pause");
			play.Type("click Btn_Quit");
			play.WaitFor("state", "scene: Overworld, state: Overworld", 5f);
			// After quitting, the state text carries no minigame line.
			Assert.DoesNotContain("minigame:", play.Type("state"));
		}
	}

	[Fact]
	public void TheWheelOfMisfortuneForcedWinHandsItsPrizeToTheGame()
	{
		using (Play play = Debug("WheelOfMisfortune/WheelOfMisfortune"))
		{
			PlayerPrefs.SetInt("consecutiveLosses", 3); // three stored losses force a win
			MinigameManager.Instance.RestartRound();
			GameStateManager.Instance.RemoveLife();
			play.WaitFor("state", "(InPlay)", 3f);
			// None is only the start value. WOMPrize fails if the spin signal never replaced it.
			var prize = MinigameWheelOfMisfortune.WOMPrizes.None;
			Observers.minigame.ListenSignal<MinigameObserver.SpinWheelOfMisfortune>(this, ev => prize = ev.prize);
			play.Type("click Btn_Spin");
			// Polls for up to ten seconds for the result's OK button.
			for (int i = 0; i < 20 && !play.Type("screen").Contains("Btn_OK"); i++)
				play.Type("wait 0.5");
			play.Type("click Btn_OK");
			WOMPrize(play, prize);
		}
	}

	/// <summary>
	/// Checks the prize the wheel reported against the state one second after OK. Life must show
	/// three lives. Tokens must show game over with two lives, score 0 and four tokens. Character
	/// must show the new-character banner.
	/// </summary>
	static void WOMPrize(Play play, MinigameWheelOfMisfortune.WOMPrizes prize)
	{
		string state = play.Type("wait 1") + play.Type("state");
		Assert.NotEqual(MinigameWheelOfMisfortune.WOMPrizes.None, prize);
		if (prize == MinigameWheelOfMisfortune.WOMPrizes.Life) Assert.Contains("lives: 3", state);
		if (prize == MinigameWheelOfMisfortune.WOMPrizes.Tokens) Assert.Contains("state: GameOver, lives: 2, score: 0, tokens: 4", state);
		if (prize == MinigameWheelOfMisfortune.WOMPrizes.Character) Assert.Contains("NEW CHARACTER!", play.Type("screen"));
	}

	[Fact]
	public void DumbestOfTheDumbReplayCostsAToken()
	{
		using (Play play = Play.OnMap())
		{
			// Builds a DumbestOfTheDumb round by hand from the map, keeps its panel hidden, and
			// sets the game state to InMinigame directly.
			MinigameManager.Instance.StartRound(new RoundStartParams {
				roundType = RoundType.DumbestOfTheDumb, minigameType = MinigameType.None, onMinigameFinished = GameStateManager.Instance.OnMinigameFinished });
			MinigameManager.Instance.Hide();
			GameStateManager.Instance.SetGameState(GameState.InMinigame, true, false);
			play.WaitFor("state", "scene: Game, state: InMinigame", 3f);
			SaveState.Save("isKidsMode", true); // no wheel in kids mode, and no token cost: clear it again for the replay
			LoseRound(play);
			SaveState.Save("isKidsMode", false);
			play.Type("click Btn_PlayAgain");
			// The replay asks for a token first. Once that is confirmed, the round restarts with
			// the token count down to 2.
			Assert.Contains("Playing again costs 1 token.", play.Type("screen"));
			play.Type("click Btn_NoticeOK");
			play.WaitFor("state", "state: InMinigame, lives: 3, score: 0, tokens: 2", 5f);
		}
	}

	[Fact]
	public void QuickPlayFromTheMapPlaysTheMixedPool()
	{
		using (Play play = Play.OnMap())
		{
			var worlds = new HashSet<MinigameType>();
			// Collects each started minigame's world type in a set, so repeats count once.
			Observers.game.ListenSignal<GameObserver.MinigameStarted>(this, ev => worlds.Add(ev.minigame.def.type));
			play.Type("click Btn_QuickPlay");
			play.WaitFor("state", "scene: Game, state: InMinigame", 5f);
			Assert.Equal(RoundType.QuickPlay, MinigameManager.Instance.roundType);
			for (int i = 0; i < 10; i++) // the round and its replays draw from every world
				GameStateManager.Instance.RestartGame();
			// More than one world across the first round and its ten restarts shows that the pool
			// is mixed.
			Assert.True(worlds.Count > 1);
		}
	}

	[Fact]
	public void BestScoreAndTokensAreThereAfterARestart()
	{
		// A folder under the temp path, unique per run, so the two Plays share saved data with
		// each other and with no other test.
		string data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		using (Play play = Debug("Winter/Winter_Pole", data))
		{
			play.WaitFor("state", "score: 100", 15f);
			LoseRoundByTapping(play);
			GameStateManager.Instance.RewardWOMPrize(MinigameWheelOfMisfortune.WOMPrizes.Tokens); // the wheel's token
		}
		using (Play play = Debug("Winter/Winter_Pole", data))
		{
			// The second Play reads the same data. The wheel's tokens prize is still there as 4
			// tokens, and losing again shows the first run's best score of 100.
			Assert.Contains("tokens: 4", play.Type("state"));
			LoseRoundByTapping(play);
			Assert.Contains("Txt_BestScore: \"100\"", play.Type("screen"));
		}
	}

	[Fact]
	public void ARoundsStarsAreSavedForItsStationAndThreeWinItsShield()
	{
		using (Play play = Debug("Winter/Winter_Pole"))
		{
			// Sets up an Extreme Normal round without playing it. Score is added directly, and
			// each results object saves the round as it stands.
			MinigameManager.Instance.StartRound(new RoundStartParams { roundType = RoundType.Normal, minigameType = MinigameType.Extreme });
			GameStateManager.Instance.AddScore(350);
			new MinigameRoundResults(GameStateManager.Instance, MinigameManager.Instance).Save();
			// A score of 350 gives two stars and no shield. Adding 300, for 650 in all, gives
			// three stars and the station's first shield.
			Assert.Equal(2, Unlockables.station.GetStarsHighscore(StationType.Extreme));
			Assert.Equal(0, StationUnlockables.GetTotalShieldCount());
			GameStateManager.Instance.AddScore(300);
			new MinigameRoundResults(GameStateManager.Instance, MinigameManager.Instance).Save();
			Assert.Equal(3, Unlockables.station.GetStarsHighscore(StationType.Extreme));
			Assert.Equal(1, StationUnlockables.GetTotalShieldCount());
		}
	}

	[Fact]
	public void TheDebugRoundPlaysTheChosenMinigameAlone()
	{
		// A known id starts the Game scene in a Debug round with only that minigame in play.
		using (Play play = Debug("Rio/Rio_Maracas"))
		{
			Assert.Contains("scene: Game", play.Type("state"));
			play.WaitFor("state", "minigame: Rio/Rio_Maracas (InPlay)", 3f);
			Assert.Equal(RoundType.Debug, MinigameManager.Instance.roundType);
		}
		// An unknown id logs the load failure and leaves no minigame line in the state.
		using (Play play = Debug("Rio/NoSuchMinigame"))
		{
			play.Type("wait 1");
			Assert.Contains("Unable to load next minigame", play.Log);
			Assert.DoesNotContain("minigame:", play.Type("state"));
		}
	}
}
