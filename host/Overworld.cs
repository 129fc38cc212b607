// The builder of the map scene ("Overworld"): the rail network (nodes, two-way connections with splines, stations,
// safety nodes), the train, the map camera and the map's UI, created in code and wired as the inspector would.
// The map lies on the ground (y = 0) under a camera looking straight down from 20 units; fully zoomed out (the view
// whenever no trip is running) a ground point (x, z) is at screen (540 + 83.14 x, 960 + 83.14 z), so the stations
// are tapped at: Extreme 207 1708, Medieval 873 1708, Outdoors 207 1209, Rio 873 1209, Track 207 711,
// Water 873 711, Winter 207 212, DumbestOfTheDumb 873 212, and Space (beyond the grid's top) 540 1875.
using System;
using System.Collections.Generic;
using System.Reflection;
using BELMEZA.Minigame;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Overworld
{
	/// <summary>
	/// The order here is the node order: station i stands at the i-th row of the positions in
	/// Build, and the count (8) is both the first junction's index and where the safety nodes
	/// start.
	/// </summary>
	static readonly StationType[] Stations = { StationType.Extreme, StationType.Medieval, StationType.Outdoors, StationType.Rio,
		StationType.Track, StationType.Water, StationType.Winter, StationType.DumbestOfTheDumb };
	// The stations with a minigame popup: the worlds, Space included (its node comes after the junctions).
	static readonly StationType[] Worlds = { StationType.Extreme, StationType.Medieval, StationType.Outdoors, StationType.Rio,
		StationType.Track, StationType.Water, StationType.Winter, StationType.Space };

	public static void Build()
	{
		// One placeholder popup prefab is registered for each world under PreGame/, the
		// popupResourceRoot that BuildMinigamePopup gives the minigame popup, with the same Popup_
		// names as its PopupResource entries.
		foreach (StationType s in Worlds)
			StandIn.RegisterPrefab("PreGame/Popup_" + s, () => Scenes.Label(null, "Popup_" + s, "Welcome to " + s + " station!").gameObject);
		new GameObject("Leaderboards", typeof(Leaderboards));

		// First, so its Awake runs before the stations' OnEnable.
		var logic = new GameObject("OverworldLogic").AddComponent<OverworldLogic>();
		GameObject mapRoot = new GameObject("MapRoot");
		GameObject mapCamera = MapCamera();

		// Nodes: 0-7 stations, 8-10 junctions (the safety nodes).
		var nodes = new List<Node>();
		// Each row is a ground (x, z): the stations form a 2 by 4 grid at x = ±4 and z = 9, 3, -3,
		// -9, and the junctions sit on x = 0 midway between rows. Extreme at (-4, 9) lands on
		// screen at (540 - 332.56, 960 + 748.26), about 207 1708.
		float[,] at = { { -4, 9 }, { 4, 9 }, { -4, 3 }, { 4, 3 }, { -4, -3 }, { 4, -3 }, { -4, -9 }, { 4, -9 }, { 0, 6 }, { 0, 0 }, { 0, -6 } };
		for (int i = 0; i < at.GetLength(0); i++)
		{
			var pos = new Vector3(at[i, 0], 0f, at[i, 1]);
			// Rows past the stations become junctions numbered from 1, so row 8 is Junction_1.
			nodes.Add(i < Stations.Length ? Station(mapRoot.transform, Stations[i], pos) : NodeAt(mapRoot.transform, "Junction_" + (i - Stations.Length + 1), pos));
		}
		Transform tracks = GameScenes.Go(mapRoot.transform, "Tracks").transform;
		// The links pairs and the bends are read by the same index, so both must hold the same
		// count (16). Junction 8 joins stations 0 to 3, junction 9 joins 2 to 5, junction 10 joins
		// 4 to 7, and the grid's edges join 0-1, 2-4, 3-5 and 6-7.
		int[,] links = { { 0, 1 }, { 0, 8 }, { 1, 8 }, { 8, 2 }, { 8, 3 }, { 2, 9 }, { 3, 9 }, { 2, 4 }, { 3, 5 }, { 9, 4 }, { 9, 5 }, { 4, 10 }, { 5, 10 }, { 10, 6 }, { 10, 7 }, { 6, 7 } };
		float[] bends = { 1f, 0.3f, -0.3f, 0.3f, -0.3f, 0.3f, -0.3f, -0.8f, 0.8f, 0.3f, -0.3f, 0.3f, -0.3f, 0.3f, -0.3f, -1f };
		for (int i = 0; i < bends.Length; i++)
		{
			Node a = nodes[links[i, 0]], b = nodes[links[i, 1]];
			a.SetupConnection(b, ConnectionType.TwoWay, Track(tracks, a, b, bends[i]));
		}
		// Space is added only after the links, at index 11, so that indices 8 to 10 stay the
		// junctions; at (0, 11) it is tapped at about (540, 1875) and its tracks join it to
		// Extreme and Medieval.
		nodes.Add(Station(mapRoot.transform, StationType.Space, new Vector3(0f, 0f, 11f)));
		for (int i = 0; i < 2; i++)
			nodes[11].SetupConnection(nodes[i], ConnectionType.TwoWay, Track(tracks, nodes[11], nodes[i], 0.3f));
		tracks.gameObject.SetActive(false); // the splines are read as data; the rails' art is not built
		var nodeMap = GameScenes.Go(mapRoot.transform, "NodeMap").AddComponent<NodeMap>();
		nodeMap.AllNodes = nodes.ToArray();
		// GetRange(8, 3) picks the three junctions, which holds only while Space comes after them
		// in the list.
		nodeMap.SafetyNodes = nodes.GetRange(Stations.Length, 3).ToArray();

		// The train: three cars on the path spline the route is built into.
		GameObject pathObject = GameScenes.Go(mapRoot.transform, "TrainPath", typeof(Spline), typeof(NodeSplinePath));
		GameObject trainObject = GameScenes.Go(mapRoot.transform, "Train");
		var cars = new List<TrainSegment>();
		for (int i = 0; i < 3; i++)
		{
			// Every car follows the one TrainPath spline.
			var car = GameScenes.Go(trainObject.transform, "Car" + i).AddComponent<TrainSegment>().Set("path", pathObject.GetComponent<Spline>());
			car.TrainArt = GameScenes.Go(car.transform, i == 0 ? "Locomotive" : "Carriage");
			cars.Add(car);
		}
		// With no trip chosen the train runs from Medieval to Extreme, the two stations the top
		// track joins directly.
		var train = trainObject.AddComponent<OverworldTrain>().Set("trainPath", pathObject.GetComponent<NodeSplinePath>()).Set("segments", cars)
			.Set("trainSpeed", 3f).Set("segmentSeparation", 0.8f).Set("defaultFrom", nodes[1]).Set("defaultTarget", nodes[0]);
		logic.Set("train", train).Set("nodeMap", nodeMap).Set("mapCamera", mapCamera).Set("mapRoot", mapRoot);

		BuildUI();
		GameScenes.Go(null, "EventSystem", typeof(EventSystem));
	}

	/// <summary>
	/// At 20 units up with a vertical field of view of 60°, the half height seen is 20 tan 30° =
	/// 11.55 units over 960 pixels, which gives the 83.14 pixels per unit the map's screen
	/// positions use.
	/// </summary>
	static GameObject MapCamera()
	{
		GameObject root = new GameObject("MapCamera");
		GameObject cam = GameScenes.Go(root.transform, "Camera", typeof(Camera), typeof(TouchCamera));
		cam.tag = "MainCamera";
		cam.transform.localPosition = new Vector3(0f, 20f, 0f);
		cam.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
		var zoom = root.AddComponent<PinchZoom>();
		zoom.childCamera = cam.GetComponent<Camera>();
		zoom.childCamera.fieldOfView = zoom.maxZoom = 60f;
		zoom.minZoom = 30f;
		// The bounds, 13 by 23.2 units centred on the origin, are about the 13 by 23.1 units of
		// ground the camera sees at its widest zoom of 60°.
		zoom.Set("bounds", new Rect(-6.5f, -11.6f, 13f, 23.2f));
		root.AddComponent<PinchZoomTracking>();
		return root;
	}

	static Node NodeAt(Transform parent, string name, Vector3 pos)
	{
		var node = GameScenes.Go(parent, name).AddComponent<Node>();
		node.transform.position = pos;
		return node;
	}

	/// <summary>
	/// An Animator holding the given states and starting in defaultState.
	/// </summary>
	static Animator Animated(Transform parent, string name, string[] states, string defaultState)
	{
		var anim = GameScenes.Go(parent, name).AddComponent<Animator>();
		foreach (string s in states) anim.AddState(s, 0.5f);
		return anim.DefaultState(defaultState);
	}

	static Node Station(Transform parent, StationType type, Vector3 pos)
	{
		GameObject go = GameScenes.Go(parent, "Station_" + type);
		go.transform.position = pos;
		// The collider is the station's tap target: at full zoom out its 1.6 units come to about
		// 133 pixels.
		go.AddComponent<BoxCollider>().size = new Vector3(1.6f, 1f, 1.6f);
		var station = go.AddComponent<OverworldStation>();
		Transform t = go.transform;
		Animator button = Animated(t, "StationButton", new[] { "Idle", "Touched" }, "Idle").AddTransition("Touched", "Touched");
		station.Set("stationType", type).Set("geoPinAnimator", Animated(t, "GeoPin", new[] { "StartOn", "On", "Off" }, "Off"))
			.Set("stationButtonAnimator", button);
		GameObject shield = GameScenes.Go(t, "Shield");
		Animator shieldIcon = Animated(shield.transform, "ShieldIcon", new[] { "Idle", "Pulse" }, "Idle").AddTransition("Pulse", "Pulse");
		station.Set("shieldHierarchy", shield).Set("shieldAnimator", shieldIcon);
		GameObject marker = GameScenes.Go(t, "AchievementMarker");
		marker.SetActive(false);
		station.Set("achievementMarker", marker);
		// Dumbest of the Dumb gets no stars; every other station gets three locked and unlocked
		// star pairs.
		if (type != StationType.DumbestOfTheDumb)
		{
			GameObject stars = GameScenes.Go(t, "Stars");
			for (int i = 1; i <= 3; i++)
			{
				GameScenes.Go(stars.transform, "Star_Locked (" + i + ")");
				GameScenes.Go(stars.transform, "Star_Unlocked (" + i + ")");
			}
			station.Set("starsContainer", stars);
		}
		return go.GetComponent<Node>();
	}

	// A connection's spline: from a through a point bent sideways (by bend, in units) to b.
	static Spline Track(Transform parent, Node a, Node b, float bend)
	{
		var spline = GameScenes.Go(parent, "Track_" + a.name + "_" + b.name).AddComponent<Spline>();
		Vector3 pa = a.transform.position, pb = b.transform.position;
		// The cross product with up gives the horizontal direction at right angles to the track,
		// so bend moves the middle point to one side. From Extreme (-4, 9) to Medieval (4, 9) the
		// direction is (8, 0, 0), side comes out as (0, 0, 1), and bend 1 puts the middle point at
		// (0, 0, 10).
		Vector3 side = Vector3.Cross(pb - pa, Vector3.up).normalized;
		foreach (Vector3 p in new[] { pa, (pa + pb) * 0.5f + side * bend, pb })
		{
			var node = GameScenes.Go(spline.transform, "SplineNode").AddComponent<SplineNode>();
			node.transform.position = p;
			spline.splineNodesArray.Add(node);
		}
		return spline;
	}

	static void BuildUI()
	{
		Transform canvas = Scenes.UI(null, "Canvas", typeof(Canvas)).transform;
		var controller = new GameObject("MapController").AddComponent<MapController>();
		var panels = new GameObject("PanelManager").AddComponent<PanelManager>();

		GameObject hud = Scenes.Page(canvas, "MapHUD", false);
		// The instance is looked up only when the button is pressed, not when it is built.
		Scenes.Button(hud.transform, "Btn_QuickPlay", "QUICK PLAY", () => MapController.Instance.OnPressQuickPlay());

		GameObject inventory = Scenes.Page(canvas, "Inventory", false);
		var currency = inventory.AddComponent<UICurrency>();
		// The plus button does nothing yet; OutsideServices.Shop adds the listener that opens the
		// shop.
		currency.PlusButton = Scenes.Button(inventory.transform, "Btn_Plus", "+", () => { }).gameObject;
		currency.Set("amountText", Scenes.Label(inventory.transform, "Txt_Tokens", "0"));

		PopupWindowUI popups = Scenes.Popups(canvas);
		// Every popup window gets DisableMapControls.
		foreach (PopupWindowContainer window in popups.popups)
			window.gameObject.AddComponent<DisableMapControls>();
		// The Popups screen counts as shown while a Yes/No popup is up (no second quit prompt under it).
		Panel popupsPanel = Scenes.PanelOf(Array.Find(popups.popups, w => w.popupID == PopupWindowContainer.PopupIDs.YesNo).gameObject, PanelID.Popups);

		MinigamePopup minigamePopup = BuildMinigamePopup(canvas, popups);

		GameObject dotd = Scenes.Page(canvas, "DOTDPopup", true, typeof(DisableMapControls));
		var dotdPopup = dotd.AddComponent<DOTDPopup>();
		Scenes.Label(dotd.transform, "Txt_Title", "DUMBEST OF THE DUMB");
		Scenes.Label(dotd.transform, "Txt_Minigames", "Minigames from every world");
		dotdPopup.Set("bestScoreText", Scenes.Label(dotd.transform, "Txt_BestScore", "0")).Set("starsText", Scenes.Label(dotd.transform, "Txt_Stars", "0/3"));
		Scenes.Button(dotd.transform, "Btn_Play", "PLAY", dotdPopup.PlayPressed);
		Scenes.Button(dotd.transform, "Btn_Back", "BACK", dotdPopup.BackPressed);

		GameObject safety = Scenes.Page(canvas, "TrainSafetyUI", true);
		var safetyUI = safety.AddComponent<TrainSafetyUI>();
		Scenes.Label(safety.transform, "Txt_Title", "SAFETY BONUS");
		safetyUI.Set("bonusText", Scenes.Label(safety.transform, "Txt_SafetyBonus", "0"));
		Scenes.Button(safety.transform, "Btn_SafetyOK", "OK", safetyUI.OKPressed);

		// This array must be assigned before Tournaments.Build, which appends its panel to it.
		// Shop needs the HUD and the currency built above, since it adds its open buttons and the
		// plus listener to them.
		panels.panels = new[] {
			Scenes.PanelOf(hud, PanelID.MapHUD), Scenes.PanelOf(inventory, PanelID.Inventory), popupsPanel,
			Scenes.PanelOf(Scenes.Page(canvas, "Settings", true, typeof(DisableMapControls)), PanelID.Settings), Scenes.PanelOf(OutsideServices.Shop(Scenes.Page(canvas, "Shop", true), hud, currency), PanelID.Shop),
			Scenes.PanelOf(minigamePopup.gameObject, PanelID.MinigamePopup),
		};
		controller.popupController = popups;
		controller.minigamePopup = minigamePopup;
		controller.dotdPopup = dotdPopup;
		controller.trainSafetyUI = safetyUI;
		controller.uiCurrency = currency;
		Tournaments.Build(canvas, hud, panels);
		MapPanels.BuildMap(canvas, controller, panels);
		MapHudHost.Build(hud.transform);
		// Localising comes last so that the labels every builder above created are included.
		Scenes.Localise(canvas);
	}

	static MinigamePopup BuildMinigamePopup(Transform canvas, PopupWindowUI popups)
	{
		GameObject go = Scenes.Page(canvas, "MinigamePopup", true, typeof(DisableMapControls));
		var popup = go.AddComponent<MinigamePopup>();
		Transform t = go.transform;

		// One title (the world's name) and one spawned popup a station.
		Type dataType = typeof(MinigamePopup).GetNestedType("PopupData", BindingFlags.NonPublic);
		Array data = Array.CreateInstance(dataType, Worlds.Length);
		var titles = new GameObject[data.Length];
		Transform titleParent = Scenes.UI(t, "Titles").transform;
		for (int i = 0; i < data.Length; i++)
		{
			// The true flag lets a non-public constructor be used.
			object entry = Activator.CreateInstance(dataType, true);
			// Each title shows the world's name in capitals, such as SPACE.
			titles[i] = Scenes.Label(titleParent, "Title_" + Worlds[i], Worlds[i].ToString().ToUpperInvariant()).gameObject;
			GameScenes.SetField(entry, "StationType", Worlds[i]);
			GameScenes.SetField(entry, "PopupResource", "Popup_" + Worlds[i]);
			GameScenes.SetField(entry, "titleImage", titles[i]);
			data.SetValue(entry, i);
		}

		GameObject stars = Scenes.UI(t, "Stars");
		for (int i = 1; i <= 3; i++)
		{
			// A star shows - when locked and * when unlocked.
			Scenes.Label(stars.transform, "Star 0" + i + " Locked", "-");
			Scenes.Label(stars.transform, "Star 0" + i + " Unlocked", "*");
		}
		GameObject bestScore = Scenes.UI(t, "BestScore");
		Scenes.Label(bestScore.transform, "Txt_BestLabel", "BEST SCORE");
		GameObject boards = Scenes.UI(t, "Leaderboards");
		GameObject multiplier = Scenes.UI(t, "ScoreMultiplier");
		// Pressing PLAY x1.5 first shows the SCORE x1.5 popup, and only its confirm calls
		// ScoreMultiPlayPressed.
		var notifier = multiplier.AddComponent<PopupWindowNotifierWithPopulate>();
		notifier.popupController = popups;
		notifier.popupInfo.title = "SCORE x1.5";
		notifier.onConfirm.AddListener(popup.ScoreMultiPlayPressed);

		popup.Set("billboardCarousel", Scenes.UI(t, "Billboard").AddComponent<Carousel>()).Set("billboardTitles", titles)
			.Set("minigameNamesParent", (RectTransform)Scenes.UI(t, "MinigameNames").transform)
			.Set("bestScoreText", Scenes.Label(bestScore.transform, "Txt_BestScore", "0"))
			.Set("bannerParent", Scenes.Label(t, "Txt_Banner", "YOU HAVE A BEST SCORE HERE").gameObject)
			.Set("bannerTintObject", GameScenes.Go(t, "BannerTint", typeof(MeshRenderer)))
			.Set("friendsLeaderboardParent", (RectTransform)Scenes.UI(Scenes.UI(boards.transform, "Friends").transform, "List").transform)
			.Set("globalLeaderboardParent", (RectTransform)Scenes.UI(Scenes.UI(boards.transform, "Global").transform, "List").transform)
			.Set("popupResourceRoot", "PreGame").Set("minigamePopups", data)
			.Set("scoreMultButtonLocked", Scenes.Label(multiplier.transform, "Txt_MultLocked", "no ad ready").gameObject)
			.Set("scoreMultButtonUnlocked", Scenes.Button(multiplier.transform, "Btn_PlayMulti", "PLAY x1.5", notifier.ShowPopup).gameObject)
			.Set("scoreMultiplierButton", multiplier).Set("scoreMultNotifier", notifier)
			.Set("flags", new[] { GameScenes.Go(t, "Flag_Left", typeof(MeshRenderer)), GameScenes.Go(t, "Flag_Right", typeof(MeshRenderer)) })
			.Set("starsContainer", stars);
		Scenes.Button(t, "Btn_Play", "PLAY", popup.PlayPressed);
		Scenes.Button(t, "Btn_Back", "BACK", popup.BackPressed);
		return popup;
	}
}
