/*
 * Drives the game through Play's text commands against a tournament server fed by a temporary data
 * file per test, and asserts on the screen and state text it returns. Events starts a game with
 * events switched on and opens the events list, Registered fills in the player name, and
 * PlayedRound enters the weekly tournament and plays until game over. Tests that share a saves
 * folder across several Play instances check what persists between starts, and
 * Tournaments.Server.End ends a tournament mid-test so results and prizes appear.
 */
using System;
using System.IO;
using BELMEZA.Minigame;
using Xunit;

// The tournaments against the stand-in tournament server: each test has tournaments of its own (its own data file),
// and the server keeps what it is told in the play's data folder.
public class TournamentTests
{
	/// <summary>
	/// Left without its closing brace so a test can append more fields before closing it, as in
	/// Weekly + ",scores:{...}}"; Weekly + "}" is the plain form.
	/// </summary>
	const string Weekly = "{id:'weekly',title:'Weekly Challenge',subtitle:'Every world',endsIn:3600,attempts:3,prizes:[{title:'First place',rankFrom:1,rankTo:1},{title:'Second place',rankFrom:2,rankTo:2}]";

	static string Data(params string[] tournaments)
	{
		// A fresh GUID name per call keeps each test's tournaments apart; Data() with no arguments
		// writes an empty tournaments list.
		string file = Path.Combine(Path.GetTempPath(), "tournaments-" + Guid.NewGuid().ToString("N") + ".json");
		File.WriteAllText(file, "{tournaments:[" + string.Join(",", tournaments) + "]}");
		return file;
	}

	// Starts the game, goes to the map and opens the events.
	static Play Events(string data, string saves = null)
	{
		var play = new Play(saves);
		string settings = Path.GetTempFileName(); // the map's EVENTS button shows only with events enabled
		File.WriteAllText(settings, "{ValreVo_EventsEnabled:true}");
		play.Start(new HostOptions { tournaments = data, remoteSettings = settings });
		// Deleted only after Start, which was given its path.
		File.Delete(settings);
		play.ToMap();
		play.Type("click EVENTS");
		play.Type("wait 1");
		return play;
	}

	/// <summary>
	/// Returns the wait output joined with the screen, so callers can assert on the event list
	/// shown once the name is accepted.
	/// </summary>
	static string Registered(Play play, string name = "Zed")
	{
		play.Type("type Txt_PlayerName " + name);
		play.Type("click Btn_Accept");
		return play.Type("wait 1") + play.Type("screen");
	}

	// Enters the weekly tournament, plays the round out and goes back to the map; returns the round's score.
	static string PlayedRound(Play play, Action entered = null)
	{
		play.Type("click Weekly Challenge");
		play.Type("click Btn_Enter");
		entered?.Invoke();
		// Capped at 400 passes so a round that never reaches GameOver fails the assertion below
		// instead of hanging.
		for (int i = 0; i < 400 && !play.Type("state").Contains("state: GameOver"); i++)
		{
			if (GameStateManager.Instance.Lives > 1) GameStateManager.Instance.SetStats(1, GameStateManager.Instance.Score); // the first loss ends the round
			string screen = play.Type("screen");
			// Popups are dismissed first, since they would otherwise take the taps; Btn_Cancel
			// declines the ad offer.
			if (screen.Contains("Btn_Pledge")) play.Type("click Btn_Pledge");
			if (screen.Contains("Do you want to watch an ad")) play.Type("click Btn_Cancel");
			play.Type("tap");
			play.Type("wait 1");
		}
		string state = play.Type("state");
		Assert.Contains("state: GameOver", state);
		play.Type("click Btn_TournamentToMap");
		play.Type("wait 5");
		// For a state such as "state: GameOver, score: 1234, tokens: 5", skipping the 7 characters
		// of "score: " and cutting at the next comma gives "1234".
		return state.Substring(state.IndexOf("score: ") + 7).Split(',')[0];
	}

	[Fact]
	public void FirstOpenRegistersLaterStartsAuthenticateAndShowEarlierResultsARefusedAuthenticationClearsTheRegistration()
	{
		// The same data file and saves folder are used by all three starts, so each start sees
		// what the one before left.
		string data = Data(Weekly + "}"), saves = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		using (Play play = Events(data, saves))
		{
			Assert.Contains("Txt_PlayerName", play.Type("screen"));
			Assert.Contains("Txt_Label: \"Weekly Challenge\"", Registered(play));
			PlayedRound(play);
		}
		using (Play play = Events(data, saves)) // the service kept the device, its match and score
		{
			string screen = play.Type("screen");
			Assert.DoesNotContain("Txt_PlayerName", screen);
			Assert.Contains("Txt_Label: \"Weekly Challenge\"", screen);
			// Closing and reopening the events list after ending the tournament shows its finished
			// result.
			Tournaments.Server.End("weekly");
			play.Type("click Btn_BrowseClose");
			play.Type("click EVENTS");
			screen = play.Type("wait 1") + play.Type("screen");
			Assert.Contains("Txt_Rank: \"RANK 1\"", screen);
			Assert.Contains("Txt_Prize: \"First place\"", screen);
		}
		// Removing the kept state file leaves the server without the player, so the next start
		// fails to authenticate and must register again.
		File.Delete(Path.Combine(saves, Tournaments.StateFile));
		using (Play play = Events(data, saves)) // a service that lost what it kept
		{
			Assert.Contains("NETWORK ERROR: Unknown player", play.Type("screen"));
			play.Type("click Btn_Confirm");
			play.Type("click EVENTS");
			Assert.Contains("Txt_PlayerName", play.Type("screen"));
		}
		Directory.Delete(saves, true);
	}

	[Fact]
	public void LiveTournamentsAreListedFeaturedFirstAndWithNoneTheMessageShows()
	{
		// Only the weekly and special tournaments are live here: 'later' starts in 600 seconds and
		// 'fr' is limited to the FR region.
		using (Play play = Events(Data(Weekly + "}", "{id:'later',title:'Later Cup',startsIn:600,endsIn:3600}",
			"{id:'fr',title:'France Cup',endsIn:3600,regions:['FR']}", "{id:'special',title:'Real Prize Special',endsIn:3000}")))
		{
			string screen = Registered(play);
			Assert.DoesNotContain("Txt_NoEvents", screen);
			Assert.True(screen.IndexOf("\"Real Prize Special\"") < screen.IndexOf("\"Weekly Challenge\""));
			// The special one ends in 3000 seconds, 50 minutes, so a moment later it reads 0d /
			// 00:49.
			Assert.Contains("Txt_TimeLeft: \"0d / 00:4", screen);
			Assert.DoesNotContain("Later Cup", screen);
			Assert.DoesNotContain("France Cup", screen);
		}
		using (Play play = Events(Data()))
		{
			string screen = Registered(play);
			Assert.Contains("Txt_NoEvents: \"No events right now. Come back soon!\"", screen);
			Assert.DoesNotContain("EventItem", screen);
		}
	}

	[Fact]
	public void DetailsShowThePrizesAndEnterStartsATournamentRound()
	{
		using (Play play = Events(Data(Weekly + "}")))
		{
			Registered(play);
			play.Type("click Weekly Challenge");
			string screen = play.Type("screen");
			Assert.Contains("Txt_Subtitle: \"Every world\"", screen);
			Assert.Contains("Txt_Attempts: \"3 attempts", screen);
			Assert.Contains("Txt_Prizes: \"#1: First place\n#2: Second place\"", screen);
			play.Type("click Btn_Enter");
			play.Type("wait 3");
			Assert.Contains("state: InMinigame", play.Type("state"));
			Assert.Equal(RoundType.Tournament, MinigameManager.Instance.roundType);
		}
	}

	[Fact]
	public void TheRoundsScoreIsSubmittedAndShowsAmongTheNeighbours()
	{
		// Zed's score falls between Ben's 50000 and Cal's -1, so Zed ranks 3; the YourScore block
		// shows ranks 2 to 4, while Ann at rank 1 appears only in the full list.
		using (Play play = Events(Data(Weekly + ",scores:{Ann:99999,Ben:50000,Cal:-1}}")))
		{
			Registered(play, "Zed");
			string score = PlayedRound(play);
			string screen = play.Type("screen");
			Assert.Contains("Txt_EventTitle: \"Weekly Challenge\"", screen);
			string yours = screen.Substring(screen.IndexOf("YourScore"));
			Assert.Contains("\"2\"\n            Txt_Player: \"Ben\"", yours);
			Assert.Contains("\"3\"\n            Txt_Player: \"Zed\"\n            Txt_Points: \"" + score + "\"", yours);
			Assert.Contains("\"4\"\n            Txt_Player: \"Cal\"", yours);
			Assert.DoesNotContain("Ann", yours);
			Assert.Contains("Txt_Player: \"Ann\"", screen);
		}
	}

	[Fact]
	public void AScoreTheServerRefusesShowsAnErrorAndIsNotKeptAsPlayed()
	{
		using (Play play = Events(Data(Weekly + "}")))
		{
			Registered(play);
			// The callback runs after Btn_Enter, so the tournament ends mid-round and the
			// submitted score is refused.
			PlayedRound(play, () => { play.Type("wait 3"); Tournaments.Server.End("weekly"); }); // it ends while the round is played
			string screen = play.Type("screen");
			Assert.Contains("NETWORK ERROR: {\"message\":\"Tournament has ended\"}", screen);
			Assert.DoesNotContain("Txt_EventTitle", screen);
			play.Type("click Btn_Confirm");
			play.Type("click EVENTS");
			screen = play.Type("wait 1") + play.Type("screen");
			Assert.Contains("Txt_NoEvents", screen);
			Assert.DoesNotContain("Txt_Rank", screen);
		}
	}

	[Fact]
	public void AFinishedTournamentShowsInTheRecentPopupAndItsPrizeIsClaimedOnce()
	{
		using (Play play = Events(Data(Weekly + "}")))
		{
			Registered(play);
			PlayedRound(play);
			Tournaments.Server.End("weekly");
			// Tokens are read before the claim; the claim should add 10.
			string tokens = play.Type("state").Split(", tokens: ")[1].Split(',')[0];
			play.Type("click Btn_LeaderboardClose");
			play.Type("wait 1");
			string screen = play.Type("screen");
			Assert.Contains("Txt_Rank: \"RANK 1\"", screen);
			Assert.Contains("Txt_Prize: \"First place\"", screen);
			Assert.Contains("Txt_NoEvents", screen);
			play.Type("click Btn_Claim");
			play.Type("wait 1");
			Assert.Contains("tokens: " + (int.Parse(tokens) + 10), play.Type("state"));
			play.Type("click Btn_BrowseClose");
			play.Type("click EVENTS");
			play.Type("wait 1");
			// Once claimed, the finished result is no longer offered.
			Assert.DoesNotContain("RANK 1", play.Type("screen"));
		}
	}
}
