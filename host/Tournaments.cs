// The tournaments ("Events"): the stand-in tournament server the start runs (option --tournaments FILE; what it is
// told stays in StateFile in the game's data folder) with the client's server address and keys pointed at it, and the
// events panel (ValreVoManager with its screens and list items) built into the map with the HUD's EVENTS button.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public static class Tournaments
{
	public const string StateFile = "TournamentServer.state.json";
	public static TournamentServer Server { get; private set; }

	// At the start, with a tournaments file: the server, started from what it kept in the data folder, and the client
	// pointed at it. Without one the client keeps the code's address and keys.
	public static void Start(string tournamentsFile)
	{
		Server?.Dispose();
		Server = null;
		if (tournamentsFile == null) return;
		Server = new TournamentServer(tournamentsFile, Path.Combine(Application.persistentDataPath, StateFile));
		ValreVoManager.baseUrl = Server.BaseUrl;
		ValreVoManager.gamePublicKey = Server.PublicKey;
		ValreVoManager.gamePublicApiKey = Server.ApiKey;
	}

	// Web requests are answered in real time: runs frames until every request sent (and any it leads to) is answered.
	public static void Settle()
	{
		// An answer may lead to the next request a few frames later: settled once half a second passes with none.
		for (int idle = 0; Server != null && idle < 30; idle++)
		{
			if (UnityWebRequest.InFlight > 0) idle = 0;
			while (UnityWebRequest.InFlight > 0) Thread.Sleep(1);
			StandIn.Frame();
		}
	}

	// Returns the HUD's EVENTS button (MapHUD's eventsButton).
	public static Button Build(Transform canvas, GameObject hud, PanelManager panels)
	{
		GameObject root = Scenes.Page(canvas, "ValreVo", true, typeof(DisableMapControls));
		panels.panels = panels.panels.Append(Scenes.PanelOf(root, PanelID.ValreVo)).ToArray();
		// MapHUD shows the button when the remote settings enable events; without a server (no --tournaments) its holder
		// stays off, so no run reaches the address the code names.
		GameObject holder = Scenes.UI(hud.transform, "Events");
		holder.SetActive(Server != null);
		Button events = Scenes.Button(holder.transform, "Btn_Events", "EVENTS", () => panels.SwitchToScreen(PanelID.MapHUD, PanelID.ValreVo));

		var mgr = root.AddComponent<ValreVoManager>();
		Transform t = root.transform;
		GameObject welcome = Scenes.UI(t, "Welcome");
		Scenes.Label(welcome.transform, "Txt_Title", "EVENTS");
		Scenes.Label(welcome.transform, "Txt_Welcome", "Play events against players everywhere and win prizes! Your player name:");
		mgr.Set("registerPlayerNameLabel", Scenes.Label(welcome.transform, "Txt_PlayerName", "Player"));
		Scenes.Button(welcome.transform, "Btn_Accept", "OK", mgr.WelcomeScreenAccepted);
		Scenes.Button(welcome.transform, "Btn_WelcomeClose", "CLOSE", mgr.CloseValreVo);

		GameObject browse = Scenes.UI(t, "Browse");
		Scenes.Label(browse.transform, "Txt_Title", "EVENTS");
		mgr.Set("noTournamentsMessage", Scenes.Label(browse.transform, "Txt_NoEvents", "No events right now. Come back soon!").gameObject)
			.Set("tournamentListParent", Scenes.UI(browse.transform, "List").transform).Set("tournamentListItemPrefab", Prefab("ValreVo/TournamentListItem", ListItem));
		Scenes.Button(browse.transform, "Btn_BrowseClose", "CLOSE", mgr.CloseTournamentsBrowser);

		var recent = Scenes.UI(t, "RecentEvent").AddComponent<RecentTournamentPopup>();
		Transform r = recent.transform;
		Scenes.Label(r, "Txt_Heading", "EVENT OVER");
		recent.Set("titleLabel", Scenes.Label(r, "Txt_Title", "")).Set("rankLabel", Scenes.Label(r, "Txt_Rank", "")).Set("prizeLabel", Scenes.Label(r, "Txt_Prize", ""))
			.Set("image", Scenes.UI(r, "Image", typeof(RawImage)).GetComponent<RawImage>())
			.Set("claimButtonLabel", Scenes.Button(r, "Btn_Claim", "", recent.ClaimOrClosePressed).GetComponentInChildren<Text>(true));

		var details = Scenes.UI(t, "EventDetails").AddComponent<TournamentDetails>();
		Transform d = details.transform;
		details.Set("titleLabel", Scenes.Label(d, "Txt_Title", "")).Set("subtitleLabel", Scenes.Label(d, "Txt_Subtitle", ""))
			.Set("timeLeftLabel", Scenes.Label(d, "Txt_TimeLeft", "")).Set("attemptsLabel", Scenes.Label(d, "Txt_Attempts", ""))
			.Set("prizesLabel", Scenes.Label(d, "Txt_Prizes", "")).Set("image", Scenes.UI(d, "Image", typeof(RawImage)).GetComponent<RawImage>())
			.Set("enterButton", Scenes.Button(d, "Btn_Enter", "ENTER", details.EnterPressed))
			.Set("leaderboardButton", Scenes.Button(d, "Btn_Leaderboard", "LEADERBOARD", details.LeaderboardPressed));
		Scenes.Button(d, "Btn_DetailsBack", "BACK", details.BackPressed);
		mgr.enableWhenFeaturedEvent = new[] { Scenes.Label(d, "Txt_Featured", "FEATURED EVENT").gameObject };
		mgr.enableWhenNotFeaturedEvent = new GameObject[0];
		mgr.featuredPrizesInfo = new ValreVoManager.FeaturedPrizeInfo[0];

		GameObject board = Scenes.UI(t, "Leaderboard");
		mgr.Set("leaderboardEventTitleLabel", Scenes.Label(board.transform, "Txt_EventTitle", ""));
		Scenes.Label(board.transform, "Txt_Top", "TOP PLAYERS");
		mgr.Set("leaderboardListParent", Scenes.UI(board.transform, "TopList").transform);
		Scenes.Label(board.transform, "Txt_Yours", "YOUR SCORE");
		mgr.Set("yourScoreListItemParent", Scenes.UI(board.transform, "YourScore").transform).Set("leaderboardListItemPrefab", Prefab("ValreVo/LeaderboardRow", Row));
		Scenes.Button(board.transform, "Btn_LeaderboardClose", "CLOSE", mgr.CloseLeaderboardsScreen);

		GameObject placeholder = Scenes.UI(t, "PlaceholderGame");
		mgr.Set("placeholderScoreLabel", Scenes.Label(placeholder.transform, "Txt_PlaceholderScore", "0"));
		mgr.Set("busyPopup", Scenes.Label(t, "Busy", "PLEASE WAIT...").gameObject).Set("welcomeScreen", welcome).Set("browseTournamentsScreen", browse)
			.Set("recentTournamentPopup", recent).Set("tournamentDetails", details).Set("leaderboardScreen", board).Set("placeholderGameScreen", placeholder);
		return events;
	}

	static GameObject Prefab(string path, Func<GameObject> builder)
	{
		StandIn.RegisterPrefab(path, builder);
		return Resources.Load<GameObject>(path);
	}

	static GameObject ListItem()
	{
		GameObject go = Scenes.UI(null, "EventItem");
		var item = go.AddComponent<TournamentListItem>();
		Button open = Scenes.Button(go.transform, "Btn_Event", "", item.OnClicked);
		item.Set("titleLabel", open.GetComponentInChildren<Text>(true)).Set("subtitleLabel", Scenes.Label(go.transform, "Txt_Subtitle", ""))
			.Set("timeLeftLabel", Scenes.Label(go.transform, "Txt_TimeLeft", "")).Set("featuredMarker", Scenes.Label(go.transform, "Txt_Featured", "FEATURED").gameObject)
			.Set("image", Scenes.UI(go.transform, "Image", typeof(RawImage)).GetComponent<RawImage>());
		return go;
	}

	static GameObject Row()
	{
		GameObject go = Scenes.UI(null, "Row");
		go.AddComponent<LeaderboardListItem>().Set("rankLabel", Scenes.Label(go.transform, "Txt_Rank", "")).Set("nameLabel", Scenes.Label(go.transform, "Txt_Player", ""))
			.Set("scoreLabel", Scenes.Label(go.transform, "Txt_Points", "")).Set("highlight", Scenes.UI(go.transform, "Highlight"));
		return go;
	}
}
