using System;
using System.IO;
using System.Net.Http;
using System.Text;
using BELMEZA.Minigame;
using Newtonsoft.Json.Linq;
using Xunit;
using Crypto = ValreVoEncryption.Crypto;

// The tournaments against the stand-in tournament server: each test has a server of its own (its own data file).
public class TournamentTests
{
	const string Weekly = "{id:'weekly',title:'Weekly Challenge',subtitle:'Every world',endsIn:3600,attempts:3,prizes:[{title:'First place',rankFrom:1,rankTo:1},{title:'Second place',rankFrom:2,rankTo:2}]";

	static string Data(params string[] tournaments)
	{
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
		File.Delete(settings);
		play.Type("wait 2");
		play.Type("click Btn_Play");
		play.Type("wait 3");
		play.Type("click Btn_Confirm");
		play.Type("wait 3");
		play.Type("click EVENTS");
		play.Type("wait 1");
		return play;
	}

	static string Registered(Play play, string name = "Zed")
	{
		play.Type("type Txt_PlayerName " + name);
		play.Type("click Btn_Accept");
		return play.Type("wait 1") + play.Type("screen");
	}

	// Enters the weekly tournament, plays the round out and goes back to the map; returns the round's score.
	static string PlayedRound(Play play)
	{
		play.Type("click Weekly Challenge");
		play.Type("click Btn_Enter");
		for (int i = 0; i < 400 && !play.Type("state").Contains("state: GameOver"); i++)
		{
			if (GameStateManager.Instance.Lives > 1) GameStateManager.Instance.SetStats(1, GameStateManager.Instance.Score); // the first loss ends the round
			string screen = play.Type("screen");
			if (screen.Contains("Btn_Pledge")) play.Type("click Btn_Pledge");
			if (screen.Contains("Do you want to watch an ad")) play.Type("click Btn_Cancel");
			play.Type("tap");
			play.Type("wait 1");
		}
		string state = play.Type("state");
		Assert.Contains("state: GameOver", state);
		play.Type("click Btn_TournamentToMap");
		play.Type("wait 5");
		return state.Substring(state.IndexOf("score: ") + 7).Split(',')[0];
	}

	[Fact]
	public void FirstOpenRegistersLaterStartsAuthenticateARefusedAuthenticationClearsTheRegistration()
	{
		string data = Data(Weekly + "}"), saves = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		using (Play play = Events(data, saves))
		{
			Assert.Contains("Txt_PlayerName", play.Type("screen"));
			Assert.Contains("Txt_Label: \"Weekly Challenge\"", Registered(play));
		}
		using (Play play = Events(data, saves)) // the same service knows the device
		{
			string screen = play.Type("screen");
			Assert.DoesNotContain("Txt_PlayerName", screen);
			Assert.Contains("Txt_Label: \"Weekly Challenge\"", screen);
		}
		using (Play play = Events(Data(Weekly + "}"), saves)) // a service that does not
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
		using (Play play = Events(Data(Weekly + "}", "{id:'later',title:'Later Cup',startsIn:600,endsIn:3600}",
			"{id:'fr',title:'France Cup',endsIn:3600,regions:['FR']}", "{id:'special',title:'Real Prize Special',endsIn:3000}")))
		{
			string screen = Registered(play);
			Assert.DoesNotContain("Txt_NoEvents", screen);
			Assert.True(screen.IndexOf("\"Real Prize Special\"") < screen.IndexOf("\"Weekly Challenge\""));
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
	public void AFinishedTournamentShowsInTheRecentPopupAndItsPrizeIsClaimedOnce()
	{
		using (Play play = Events(Data(Weekly + "}")))
		{
			Registered(play);
			PlayedRound(play);
			Tournaments.Server.End("weekly");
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
			Assert.DoesNotContain("RANK 1", play.Type("screen"));
		}
	}

	// The service's side, as the client's requests reach it.
	static (int status, JObject answer) Send(TournamentServer server, string method, string path, string session, object body, string apiKey = null)
	{
		var request = new HttpRequestMessage(new HttpMethod(method), server.BaseUrl + path);
		request.Headers.Add("x-api-key", apiKey ?? server.ApiKey);
		if (session != null) request.Headers.Add("session-id", session);
		if (body != null) request.Content = new StringContent(JObject.FromObject(body).ToString(), Encoding.UTF8, "application/json");
		HttpResponseMessage response = new HttpClient().Send(request);
		string text = response.Content.ReadAsStringAsync().Result;
		return ((int)response.StatusCode, text == "" ? null : JObject.Parse(text));
	}

	static string Session(TournamentServer server, ValreVoEncryption.KeyPair device)
	{
		var reg = Send(server, "POST", "/players/register", null, new { encryptedPayload = Crypto.Encrypt(server.PublicKey, device.Public, true) }).answer;
		string token = Crypto.Decrypt(device.Private, (string)reg["encryptedPlayerToken"], true);
		var auth = new { encryptedPayload = Crypto.Encrypt(server.PublicKey, token, true), playerName = "Zed" };
		return (string)Send(server, "POST", "/players/auth", null, auth).answer["sessionId"];
	}

	[Fact]
	public void TheClientsEncryptionRoundTripsWithTheServersKeyThroughRegisterAuthAndAPrizeClaim()
	{
		using (var server = new TournamentServer(Data("{id:'special',title:'Real Prize Special',endsIn:60,prizes:[{title:'Amazon voucher',rankFrom:1,rankTo:1,claimUrl:'https://prizes.example/claim'}]}")))
		{
			var device = ValreVoEncryption.KeyPair.Generate(true);
			string session = Session(server, device);
			string match = (string)Send(server, "POST", "/tournaments/special/enter", session, new { }).answer["matchId"];
			Assert.Equal(200, Send(server, "PUT", "/matches/" + match + "/score", session, new { score = 5 }).status);
			server.End("special");
			JToken award = Send(server, "GET", "/matches/" + match, session, null).answer["awardedPrizes"][0];
			Assert.Equal("UNCLAIMED", (string)award["status"]);
			var claim = Send(server, "POST", "/prizes/claim", session, new { awardedPrizeIds = new[] { (string)award["awardedPrizeId"] } }).answer;
			Assert.Equal("https://prizes.example/claim?prize=" + award["awardedPrizeId"], Crypto.Decrypt(device.Private, (string)claim["prizes"][0]["encryptedPrizeInfoV2"], true));
			Assert.Equal("CLAIMED", (string)Send(server, "GET", "/matches/" + match, session, null).answer["awardedPrizes"][0]["status"]);
		}
	}

	[Fact]
	public void RequestsWithoutTheApiKeyOrASessionOrAnAttemptLeftAreRefusedWithAMessage()
	{
		using (var server = new TournamentServer(Data("{id:'once',title:'One Go',endsIn:60,attempts:1}")))
		{
			string session = Session(server, ValreVoEncryption.KeyPair.Generate(true));
			Assert.Equal((403, "Invalid API key"), Message(Send(server, "GET", "/tournaments", session, null, "YOUR_GAME_API_KEY")));
			Assert.Equal((401, "Invalid session"), Message(Send(server, "GET", "/tournaments", "s1", null)));
			Assert.Equal(400, Send(server, "POST", "/players/auth", null, new { encryptedPayload = Crypto.Encrypt(server.PublicKey, "nobody", true) }).status);
			string match = (string)Send(server, "POST", "/tournaments/once/enter", session, new { }).answer["matchId"];
			Assert.Equal((403, "No attempts remaining"), Message(Send(server, "POST", "/matches/" + match + "/enter", session, new { })));
			Assert.Equal(200, Send(server, "PUT", "/matches/" + match + "/score", session, new { score = 1 }).status);
			Assert.Equal((403, "No attempt to score"), Message(Send(server, "PUT", "/matches/" + match + "/score", session, new { score = 9 })));
		}
	}

	static (int, string) Message((int status, JObject answer) a) => (a.status, (string)a.answer["message"]);
}
