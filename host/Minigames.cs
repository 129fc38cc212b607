// The minigame prefabs (Resources "Minigames/<id>"), built in code and wired as the inspector would. Each root holds
// its minigame component; a hidden title shows in the intro and its clip tells its AnimEventRelay the intro is over;
// the outro objects (successAnims/failAnims, or a gameplay Animator's outro trigger) tell theirs the outro is over.
using System;
using System.Reflection;
using BELMEZA.Minigame;
using BELMEZA.Utility;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Scenes;

public static class Minigames
{
	public static void Register()
	{
		// Each entry registers a prefab under Minigames/ plus its path. It gives the intro title
		// text and a wiring step for that game's own fields.
		Add<MiniGameExtremeAnvil>("Extreme/Extreme_Anvil", "Tap to lift the anvil!", g => TapBase(g, "Anvil"));
		Add<MiniGameMedievalBeastFeeding>("Medieval/Medieval_BeastFeeding", "Tap to feed the beast!", g => TapBase(g, "BeastFeeding"));
		Add<MinigameGoTBrewing>("Medieval/Medieval_GoTBrewing", "Tap to stir the brew!", g =>
		{
			TapBase(g, "Brewing");
			Set(g, "gameCharacterAnimator", Anim(Child(g.transform, "Brewer"), "Idle", 1f, true));
		});
		Add<MinigameWaterPiranha>("Water/Water_Piranha", "Tap to scare the piranhas off!", Piranha);
		// The rats start at x -3, to the left of the player at 2, directly under the game's root.
		Add<MinigameMedievalPlague>("Medieval/Medieval_Plague", "Tap to shoo the rats!", g => TapToEscape(g, g.transform, "Rats", -3f));
		Add<MinigameMedievalJousting>("Medieval/Medieval_Jousting", "Tap when the bar is in the middle!", g =>
		{
			// Jousting, Chopping and Vault share the timed bar. They differ only by the gesture
			// that must land: tap, swipe down or swipe up.
			TimedBar(g, GestureTypes.Tap);
			Set(g, "minigameAnimator", Anim(Child(g.transform, "Knights"), "Charge", 1f, true));
		});
		Add<MinigameOutdoorsChopping>("Outdoors/Outdoors_Chopping", "Swipe down when the bar is in the middle!", g =>
		{
			TimedBar(g, GestureTypes.SwipeDown);
			Set(g, "minigameAnimator", Anim(Child(g.transform, "Chopper"), "Idle", 1f, true));
		});
		Add<MinigameTrackVault>("Track/Track_Vault", "Swipe up when the bar is in the middle!", g =>
		{
			TimedBar(g, GestureTypes.SwipeUp);
			// Vault's goal sits 3 units to the right. Vault, Pole and Wheel pass false because
			// their outros come from their own animators.
			Set(g, "goal", Child(g.transform, "Goal", 3f).transform);
			Set(g, "character", OutroAnimator(Child(g.transform, "Vaulter"), "Success", "Fail"));
		}, false);
		Add<MinigameWinterPole>("Winter/Winter_Pole", "Don't touch the pole!", g =>
			Set(g, "characterAnim", OutroAnimator(Child(g.transform, "Character"), "Success", "Failed")), false);
		Add<MinigameTrainSafetySeatTemptation>("Train/Train_SeatTemptation", "Don't take the seat!", g =>
			Set(g, "grannyAnimator", Anim(Child(g.transform, "Granny"), "Stop", 2f)));
		Add<MinigameRioMaracas>("Rio/Rio_Maracas", "Shake!", g =>
		{
			Set(g, "progressBar", Bar(g.transform, "ProgressBar"));
			Set(g, "maracasAnim", Anim(Child(g.transform, "Maracas"), "Shake", 0.5f, true));
		});
		Add<MinigameWheelOfMisfortune>("WheelOfMisfortune/WheelOfMisfortune", "Wheel of Misfortune", Wheel, false);
	}

	internal static void Add<T>(string id, string title, Action<T> wire, bool outros = true) where T : MiniGame
	{
		// Registration builds nothing yet; the lambda builds a fresh game each time it is invoked.
		StandIn.RegisterPrefab("Minigames/" + id, () =>
		{
			// The root's name is the id after its last slash, so Extreme/Extreme_Anvil gives
			// Extreme_Anvil. An id with no slash gives -1 + 1 = 0 and keeps the whole id.
			T game = new GameObject(id.Substring(id.LastIndexOf('/') + 1)).AddComponent<T>();
			// The title and default outros are bound before wire runs, so a wiring step can
			// overwrite them.
			Set(game, "title", Relayed(game.transform, "Title", title, 1f, "OnIntroFinished"));
			if (outros)
			{
				// Each outro is a one-item array. Success reports after 1.5 seconds and fail after
				// 1.2, both by sending OnOutroFinished.
				Set(game, "successAnims", new[] { Relayed(game.transform, "Outro_Success", "Nailed it!", 1.5f, "OnOutroFinished") });
				Set(game, "failAnims", new[] { Relayed(game.transform, "Outro_Fail", "Ouch!", 1.2f, "OnOutroFinished") });
			}
			wire(game);
			return game.gameObject;
		});
	}

	/// <summary>
	/// The audio names follow the sound prefix: Anvil gives Anvil_Progress1 through
	/// Anvil_Progress3.
	/// </summary>
	static void TapBase(MiniGameTapBase game, string sound)
	{
		Set(game, "charAnim", Anim(Child(game.transform, "Character"), "Idle", 1f, true));
		Set(game, "friction", new ScaledFloat(0.2f, 0.4f));
		Set(game, "tapProgressBar", Bar(game.transform, "ProgressBar"));
		game.progressAudio1 = sound + "_Progress1";
		game.progressAudio2 = sound + "_Progress2";
		game.progressAudio3 = sound + "_Progress3";
	}

	/// <summary>
	/// The enemy and player go under the same parent. The player is at x 2, and every caller puts
	/// the enemy to its left: -3 for the rats and -4.5 for the piranhas.
	/// </summary>
	static void TapToEscape(MinigameTapToEscapeBase game, Transform parent, string enemy, float enemyX)
	{
		Set(game, "enemy", Child(parent, enemy, enemyX));
		Set(game, "player", Child(parent, "Player", 2f));
		Set(game, "enemyMoveSpeed", new ScaledFloat(1f, 1.6f));
		Set(game, "tapPower", new ScaledFloat(0.5f, 0.35f));
		Set(game, "enemyLerpSpeed", 0.2f);
	}

	// The piranhas swim in from the left in the pre-game delay; a looping swim clip on the root reports each loop.
	static void Piranha(MinigameWaterPiranha game)
	{
		// Placing both sprites under Gameplay lets minigameRoot move them together.
		GameObject root = Child(game.transform, "Gameplay");
		TapToEscape(game, root.transform, "Piranhas", -4.5f);
		Set(game, "minigameRoot", root);
		Set(game, "piranhasIntroSpeed", 3f);
		Set(game, "piranhasOutroSpeed", 0.6f);
		// The event sits at 0.5, the clip's own length, so AnimLoopFinished fires at the end of
		// every loop.
		Anim(game.gameObject, "Swim", 0.5f, true).AddEvent("Swim", 0.5f, "AnimLoopFinished");
		MinigameCamera(game.transform, "Camera").tag = "MainCamera";
	}

	static void TimedBar(MinigameTimedInteractBase game, GestureTypes gesture)
	{
		Set(game, "barTime", new ScaledFloat(1f, 0.6f));
		Set(game, "innerBarTime", new ScaledFloat(0.3f, 0.15f));
		Set(game, "numBarCounts", new ScaledFloat(3f, 2f));
		Set(game, "progressBar", Bar(game.transform, "Bar"));
		// The inner bar is a separate Image under the root, not part of the Slider.
		Set(game, "innerBarImage", Scenes.UI(game.transform, "InnerBar", typeof(Image)).GetComponent<Image>());
		Set(game, "interactType", gesture);
	}

	static void Wheel(MinigameWheelOfMisfortune wom)
	{
		Transform t = wom.transform;
		Set(wom, "wheelPivot", Child(t, "Wheel").transform);
		Set(wom, "wheelRotationSpeed", 360f);
		Set(wom, "characterAnim", Anim(Child(t, "Character"), "Idle", 1f, true));
		// Both knives report to KnifeHitBoard when their throw clip ends. Each starts hidden.
		Set(wom, "knifeVictory", Knife(t, "KnifeVictory", wom.KnifeHitBoard));
		Set(wom, "knifeFail", Knife(t, "KnifeFail", wom.KnifeHitBoard));
		Set(wom, "knifeSpawnDelay", 2f);
		Set(wom, "knifeToOutroDelay", 1f);
		// The outro trigger is set every frame, so its event is keyed on the trigger (a state would restart each time).
		GameObject outro = Child(t, "OutroAnim");
		Set(wom, "outroAnim", Anim(outro, "Idle", 1f, true).AddEvent("Outro", 1f, "CustomTrigger", 0));
		// The relay on OutroAnim calls OutroZoomOver when the Outro event fires.
		Relay(outro, wom.OutroZoomOver);
		GameObject post = Scenes.UI(t, "PostGameUI");
		// The post-game UI starts in Off and is kept inactive until needed. Its OK button calls
		// ButtonOkayPressed.
		Set(wom, "postGameUI", Anim(post, "Off", 0.3f).AddState("On", 0.3f));
		Set(wom, "speechText", Scenes.Label(post.transform, "Txt_Speech", ""));
		Scenes.Button(post.transform, "Btn_OK", "OK", wom.ButtonOkayPressed);
		post.SetActive(false);
		Scenes.Button(t, "Btn_Spin", "Spin", wom.OnSpin);
		Set(wom, "failText", "No prize this time!");

		// PrizeDataDict is a non-public nested type, so it is found and built by reflection. The
		// cast to object[] relies on array covariance, which needs PrizeDataDict to be a reference
		// type.
		Type prizeType = typeof(MinigameWheelOfMisfortune).GetNestedType("PrizeDataDict", BindingFlags.NonPublic);
		var prizes = (object[])Array.CreateInstance(prizeType, 4);
		string[] texts = { "An extra life!", "A token!", "A free spin!", "A new character!" };
		for (int i = 0; i < prizes.Length; i++)
		{
			// Prize i gets enum value i + 1, a quarter turn per slot and the text at the same
			// index. For example, i of 2 gives value 3, ZRotation 180 and "A free spin!".
			prizes[i] = Activator.CreateInstance(prizeType, true);
			Set(prizes[i], "Prize", (MinigameWheelOfMisfortune.WOMPrizes)(i + 1));
			Set(prizes[i], "ZRotation", i * 90f);
			Set(prizes[i], "VictoryText", texts[i]);
		}
		Set(wom, "prizeData", prizes);

		// Makes one intro label per language, indexed by that language's value. Each label holds
		// the same text.
		var intros = new LanguageToObjectWrapper[(int)LocManager.Languages.Count];
		for (int i = 0; i < intros.Length; i++)
		{
			var language = (LocManager.Languages)i;
			intros[i] = new LanguageToObjectWrapper { Language = language, Screens = Scenes.Label(t, "IntroText_" + language, "Spin the wheel!").gameObject };
		}
		Set(wom, "LanguageIntroText", intros);
	}

	// A knife whose throw clip hits the board half a second after it shows.
	static GameObject Knife(Transform parent, string name, UnityAction onHit)
	{
		GameObject knife = Child(parent, name);
		Anim(knife, "Throw", 0.5f).AddEvent("Throw", 0.5f, "CustomTrigger", 0);
		Relay(knife, onHit);
		knife.SetActive(false);
		return knife;
	}

	// A gameplay Animator whose outro triggers end the outro through its relay.
	internal static Animator OutroAnimator(GameObject go, string success, string fail)
	{
		// Both outcome triggers end the outro at 1.5 seconds through the AnimEventRelay added on
		// the next line.
		Animator anim = Anim(go, "Idle", 1f, true).AddEvent(success, 1.5f, "OnOutroFinished").AddEvent(fail, 1.5f, "OnOutroFinished");
		go.AddComponent<AnimEventRelay>();
		return anim;
	}

	// A hidden labelled object whose clip sends the relay event when it ends.
	internal static GameObject Relayed(Transform parent, string name, string text, float length, string relayEvent)
	{
		GameObject go = Scenes.Label(parent, name, text).gameObject;
		// The event is placed at the clip's own length, so it fires as the clip ends: a 1.5-second
		// outro reports at 1.5.
		Anim(go, "Play", length).AddEvent("Play", length, relayEvent);
		go.AddComponent<AnimEventRelay>();
		// Starts inactive, so its clip and relay event only run once the object is shown.
		go.SetActive(false);
		return go;
	}

	internal static Animator Anim(GameObject go, string state, float length, bool loop = false)
	{
		// The added state is also the default, so the object starts in it. It does not loop unless
		// asked to.
		return go.AddComponent<Animator>().AddState(state, length, loop).DefaultState(state);
	}

	internal static Slider Bar(Transform parent, string name) => Scenes.UI(parent, name, typeof(Slider)).GetComponent<Slider>();

	// The inspector's job: a serialized field, private or inherited, set by name.
	internal static void Set(object target, string field, object value) => GameScenes.SetField(target, field, value);
}
