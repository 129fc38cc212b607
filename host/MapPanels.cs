// The map's panels: the settings (languages, videos, website), logo,
// achievements list, characters and pledge popups, and the Pledging scene's allegiance popup. Map characters are
// tapped (fully zoomed out) at: Hapless 74 1459, Clumsy 1006 1459, Reckless 74 960, Careless 1006 960,
// Oblivious 74 461, Daredevil 1006 461.
using System;
using System.Linq;
using BELMEZA.Minigame;
using SVGImporter;
using UnityEngine;
using UnityEngine.UI;

public static class MapPanels
{
	/// <summary>
	/// Each name's index is cast to LocManager.Languages to name its button, and the same index is
	/// passed to SetLanguage. The order here therefore has to follow that enum: index 2 names its
	/// button Btn_Lang_ plus the enum's third value and selects language 2.
	/// </summary>
	static readonly string[] LanguageNames = { "English", "日本語", "한국어", "Español", "Português" };

	// From Scenes.Register: the prefabs the map and its popups load.
	public static void Register()
	{
		// Registers two SVGRenderer prefabs for each pledge character. The figure goes under
		// PledgeCharacters/ plus the enum value's name, and the portrait goes under
		// PledgeCharacters/portrait_ plus that name.
		foreach (PledgeCharacterType c in Enum.GetValues(typeof(PledgeCharacterType)))
		{
			// The foreach variable is fresh in each iteration, so each factory lambda keeps its
			// own character rather than the last one.
			StandIn.RegisterPrefab("PledgeCharacters/" + c, () => new GameObject(c.ToString(), typeof(SVGRenderer)));
			StandIn.RegisterPrefab("PledgeCharacters/portrait_" + c, () => new GameObject("Portrait_" + c, typeof(SVGRenderer)));
		}
		StandIn.RegisterPrefab("Map/NewTag", () => Scenes.Loc(Scenes.Label(null, "NewTag", "NEW")).gameObject);
		// The list item builds its labels and buttons under itself and binds them by field name.
		// The claim button calls ClaimPressed on the same AchievementsItemUI the fields are set
		// on.
		StandIn.RegisterPrefab("UI/AchievementListItem", () =>
		{
			GameObject item = Scenes.UI(null, "AchievementListItem");
			var ui = item.AddComponent<AchievementsItemUI>();
			ui.Set("title", Scenes.Loc(Scenes.Label(item.transform, "Txt_Title", ""))).Set("progressText", Scenes.Label(item.transform, "Txt_Progress", ""))
				.Set("completeMark", Scenes.Loc(Scenes.Label(item.transform, "Txt_Done", "DONE")).gameObject)
				.Set("claimButton", Scenes.Button(item.transform, "Btn_Claim", "CLAIM", ui.ClaimPressed))
				.Set("claimedMark", Scenes.Loc(Scenes.Label(item.transform, "Txt_Claimed", "CLAIMED")).gameObject);
			return item;
		});
	}

	// From the end of Overworld.BuildUI.
	public static void BuildMap(Transform canvas, MapController controller, PanelManager panels)
	{
		// The canvas must already hold children named MapHUD and Settings. Find returns null for a
		// missing name, and the first use of the result below then throws.
		Transform hud = canvas.Find("MapHUD");
		Scenes.Button(hud, "Btn_Settings", "SETTINGS", () => panels.EnableScreen(PanelID.Settings));
		Scenes.Button(hud, "Btn_Leaderboard", "LEADERBOARD", () => panels.EnableScreen(PanelID.PledgeLeaderboard));
		// LocalisedImageSwitch picks the logo's sprite from the Resources category under the key
		// logo.
		GameObject logo = GameScenes.Go(hud, "Logo", typeof(SpriteRenderer));
		var logoSwitch = logo.AddComponent<LocalisedImageSwitch>();
		logoSwitch.imageToSwitch = logo.GetComponent<SpriteRenderer>();
		logoSwitch.Category = LocManager.Categories.Resources;
		logoSwitch.englishText = "logo";

		// Settings: a button a language, videos and the website.
		Transform settings = canvas.Find("Settings");
		var language = settings.gameObject.AddComponent<LanguageSettings>();
		Scenes.Label(settings, "Txt_Title", "SETTINGS");
		Scenes.Label(settings, "Txt_Language", "LANGUAGE");
		for (int i = 0; i < LanguageNames.Length; i++)
		{
			// This copies i for each iteration. The lambdas run on click, after the loop has
			// ended, and without the copy they would all see the final i of 5, past the last
			// language.
			int lang = i;
			Scenes.Button(settings, "Btn_Lang_" + (LocManager.Languages)i, LanguageNames[i], () => language.SetLanguage(lang));
		}
		Scenes.Button(settings, "Btn_Videos", "VIDEOS", settings.gameObject.AddComponent<MapSettings>().SettingsVideosPressed);
		// The website button opens the URL localised under website_url in the Resources category,
		// with defaultUrlToOpen set alongside it.
		var site = settings.gameObject.AddComponent<LocalisedURLOpener>();
		site.Category = LocManager.Categories.Resources;
		site.englishText = "website_url";
		site.defaultUrlToOpen = "https://www.example.com/";
		Scenes.Button(settings, "Btn_Website", "WEBSITE", site.OpenURL);
		Scenes.Button(settings, "Btn_CloseSettings", "CLOSE", () => panels.DisableScreen(PanelID.Settings));

		// The achievements list.
		GameObject achievements = Scenes.Page(canvas, "Achievements", true, typeof(DisableMapControls));
		Scenes.Label(achievements.transform, "Txt_Title", "ACHIEVEMENTS");
		// Loading UI/AchievementListItem needs Register to have run first, because Register is
		// what puts the prefab under this path.
		achievements.AddComponent<AchievementsListUI>().Set("content", Scenes.UI(achievements.transform, "Content").transform)
			.Set("itemPrefab", Resources.Load<GameObject>("UI/AchievementListItem"));
		Scenes.Button(achievements.transform, "Btn_CloseAchievements", "CLOSE", () => achievements.SetActive(false));
		Scenes.Button(hud, "Btn_Achievements", "ACHIEVEMENTS", () => achievements.SetActive(true));

		// The weekly pledge leaderboard: ten columns, the current pledge's name and portrait.
		GameObject board = Scenes.Page(canvas, "PledgeLeaderboard", true, typeof(DisableMapControls));
		var leaderboard = board.AddComponent<PledgeLeaderboardsPopup>();
		Scenes.Label(board.transform, "Txt_Title", "Weekly pledge leaderboard");
		Transform columns = Scenes.UI(board.transform, "Columns").transform;
		Transform names = Scenes.UI(board.transform, "PledgeName").transform;
		// Makes one column and one name label for each index below kNumColumns. Each index is cast
		// to PledgeCharacterType, so an index with no enum member would name its label by the
		// number.
		for (int c = 0; c < PledgeLeaderboardsPopup.kNumColumns; c++)
		{
			Scenes.UI(Scenes.UI(columns, "Column_" + (c + 1)).transform, "Character_Container");
			Scenes.Label(names, "Txt_" + (PledgeCharacterType)c, ((PledgeCharacterType)c).ToString());
		}
		// The columns are bound with minColumnY 0 and maxColumnY 800. The reset text starts empty.
		leaderboard.Set("columnsParent", columns.gameObject).Set("minColumnY", 0f).Set("maxColumnY", 800f)
			.Set("leaderboardResetText", Scenes.Label(board.transform, "Txt_Reset", "")).Set("pledgeNameParent", names)
			.Set("pledgePortraitParent", Scenes.UI(board.transform, "PledgePortrait").transform);
		Scenes.Button(board.transform, "Btn_ToPledge", "PLEDGE", leaderboard.PledgePressed);
		// BACK lets the popup run its BackPressed before the panel manager hides the leaderboard.
		Scenes.Button(board.transform, "Btn_BackLeaderboard", "BACK", () => { leaderboard.BackPressed(); panels.DisableScreen(PanelID.PledgeLeaderboard); });

		Button pledge, pledged;
		// The popup's two buttons come back through out parameters with empty handlers. The map
		// attaches its own pledge behaviour here, which differs from the Pledging scene's.
		controller.pledgeAllegiancePopup = Allegiance(canvas, true, out pledge, out pledged);
		pledge.onClick.AddListener(controller.pledgeAllegiancePopup.PledgePressed);
		Scenes.Button(controller.pledgeAllegiancePopup.transform, "Btn_BackAllegiance", "BACK", controller.pledgeAllegiancePopup.BackPressed);
		// Concat appends the leaderboard and allegiance panels to the manager's array, keeping
		// every panel already in it.
		panels.panels = panels.panels.Concat(new[] { Scenes.PanelOf(board, PanelID.PledgeLeaderboard), controller.pledgeAllegiancePopup.GetComponent<Panel>() }).ToArray();

		// Finds MapRoot by name among the active objects; the characters are placed under it.
		Characters(GameObject.Find("MapRoot").transform);
	}

	// The allegiance popup: a carousel page ("Menu_<Name>") a pledge character with its rank sticker, rank and pledges.
	static PledgeAllegiancePopup Allegiance(Transform canvas, bool page, out Button pledge, out Button pledged)
	{
		// On the map the popup is a page that blocks map controls. In the Pledging scene, where
		// page is false, it is a plain UI object.
		GameObject go = page ? Scenes.Page(canvas, "Allegiance", true, typeof(DisableMapControls)) : Scenes.UI(canvas, "Allegiance");
		Scenes.PanelOf(go, PanelID.Allegiance);
		var popup = go.AddComponent<PledgeAllegiancePopup>();
		Scenes.Label(go.transform, "Txt_Title", "Pledge allegiance to your favourite!");
		var carousel = Scenes.UI(go.transform, "Carousel").AddComponent<Carousel>();
		// The carousel gets one page for each leaderboard column and is enabled before its pages
		// are made.
		carousel.numItems = PledgeLeaderboardsPopup.kNumColumns;
		carousel.Enable();
		for (int c = 0; c < carousel.numItems; c++)
		{
			Transform menu = Scenes.UI(carousel.transform, "Menu_" + (PledgeCharacterType)c).transform;
			Scenes.Label(menu, "Txt_Name", ((PledgeCharacterType)c).ToString());
			GameScenes.Go(menu, "img_ranksticker", typeof(SVGRenderer));
			Scenes.Label(menu, "txt_RankNumber", "");
			Scenes.Label(menu, "txt_PledgeNumber", "");
		}
		// Both buttons start with no-op handlers. Callers add the real listeners through the out
		// parameters.
		pledge = Scenes.Button(go.transform, "Btn_PledgeCharacter", "PLEDGE", () => { });
		pledged = Scenes.Button(go.transform, "Btn_AlreadyPledged", "PLEDGED", () => { });
		popup.Set("carousel", carousel).Set("itemsParent", carousel.transform).Set("pledgeButton", pledge).Set("alreadyPledgedButton", pledged.gameObject)
			.Set("rankStickerColours", Enumerable.Range(0, 10).Select(i => Color.Lerp(Color.yellow, Color.grey, i / 9f)).ToArray());
		return popup;
	}

	// A map character a character def, its reaction played on a tap (TouchableEvent).
	static void Characters(Transform mapRoot)
	{
		// Characters pair up left and right: even indices go to x -5.6 and odd ones to 5.6. The z
		// value drops by 6 for each pair through integer division, so indices 0 and 1 sit at z 6,
		// 2 and 3 at 0, and 4 and 5 at -6.
		for (int i = 0; i < Defs.characters.all.Count; i++)
		{
			string id = Defs.characters.all[i].type;
			GameObject go = GameScenes.Go(mapRoot, "Character_" + id);
			go.transform.position = new Vector3(i % 2 == 0 ? -5.6f : 5.6f, 0f, 6f - 6f * (i / 2));
			// A unit box collider gives taps something to hit.
			go.AddComponent<BoxCollider>().size = Vector3.one;
			// Idle loops from the start. Firing the Touched trigger plays the one-second Touched
			// state.
			var anim = go.AddComponent<Animator>().AddState("Idle", 1f, true).AddState("Touched", 1f).AddTransition("Touched", "Touched").DefaultState("Idle");
			GameObject reaction = GameScenes.Go(go.transform, "Reaction");
			// The Reaction child is bound as deathAnimator. The interaction sound is
			// Map_Character_ followed by the id.
			var character = go.AddComponent<MapCharacter>().Set("id", id).Set("centerAnchor", go.transform).Set("interactAudio", "Map_Character_" + id)
				.Set("idleAnimator", GameScenes.Go(go.transform, "Idle")).Set("deathAnimator", reaction).Set("spineAnimatior", anim)
				.Set("newPrefab", Resources.Load<GameObject>("Map/NewTag"));
			// The TouchableEvent interaction runs CharacterTouched on this character.
			go.AddComponent<TouchableEvent>().onInteract.AddListener(character.CharacterTouched);
		}
	}

	// From the end of GameScenes.BuildPledging: the day's pledge picks the character in the allegiance popup.
	public static void BuildPledging(Transform canvas, SafetyPledgeScreen screen)
	{
		Button pledge, pledged;
		PledgeAllegiancePopup popup = Allegiance(canvas, false, out pledge, out pledged);
		// Listeners run in the order they were added, so the popup's PledgePressed runs before the
		// screen's. The PLEDGED button only tells the screen.
		pledge.onClick.AddListener(popup.PledgePressed);
		pledge.onClick.AddListener(screen.PledgePressed);
		pledged.onClick.AddListener(screen.PledgePressed);
		// The Pledging scene gets its own PanelManager, holding only this popup's Panel.
		GameScenes.Go(null, "PanelManager").AddComponent<PanelManager>().panels = new[] { popup.GetComponent<Panel>() };
		screen.Set("allegiance", popup);
		// Localise runs last so that it covers every label created above.
		Scenes.Localise(canvas);
	}
}
