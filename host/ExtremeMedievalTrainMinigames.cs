// The prefabs of the Extreme, Medieval, Train-safety and wheel minigames (Resources "Minigames/<id>"), built with the helpers of host/Minigames.cs and host/Scenes.cs as the first twelve:
// the root holds the minigame, a hidden title ends the intro through its relay, outro objects end the outro through
// theirs. Wheels, limbs, beans and bugs are 2D colliders the pointer picks (world units: the screen is 10 high).
// The Train games carry a camera of their own, since on the map they are played under the map's camera.
using System;
using System.Linq;
using BELMEZA.Minigame;
using BELMEZA.Utility;
using UnityEngine;
using UnityEngine.UI;
using static Minigames;
using static Scenes;

public static class ExtremeMedievalTrainMinigames
{
	public static void Register()
	{
		Add<MiniGameExtremeParachute>("Extreme/Extreme_Parachute", "Tilt to catch the bag!", Parachute);
		Add<MiniGameExtremeWalking>("Extreme/Extreme_Walking", "Tilt to keep your balance!", Walking, false);
		Add<MiniGameMedievalBlackSmithery>("Medieval/Medieval_BlackSmithery", "Hold still!", g =>
		{
			Set(g, "characterAnim", Anim(Child(g.transform, "Blacksmith"), "Hammering", 1f, true));
			Set(g, "maxWobble", new ScaledFloat(0.3f, 0.2f, 0.15f));
		});
		Add<MinigameMedievalPotion>("Medieval/Medieval_Potion", "Stir the potion!", g => Potion(g, "Cauldron"));
		Add<MinigameTrackHammer>("Track/Track_Hammer", "Spin to throw the hammer!", Hammer);
		Add<MinigameMedievalRack>("Medieval/Medieval_Rack", "Turn the wheels!", Rack);
		Add<MinigameGoTRack>("Medieval/Medieval_GoTRack", "Tap the ties!", GoTRack);
		Add<MiniGameTrainForcing>("Train/Train_Forcing", "Pull your limbs in!", Forcing);
		Add<MinigameTrainSafetyStayingBehind>("Train/Train_StayingBehind", "Stay behind the line!", StayingBehind);
		Add<MinigameInsectoidMash>("Space/Space_InsectoidMash", "Pull the bugs off!", InsectoidMash);
	}

	static void Parachute(MiniGameExtremeParachute game)
	{
		Transform t = game.transform;
		Set(game, "playerBody", Child(t, "Player", 0f, -3f).transform);
		Set(game, "bagBody", Child(t, "Bag", 0f, 3f).transform);
		Set(game, "obstacles", new[] { Child(t, "Bird_Left", -2f, 0.5f).AddComponent<ParachuteObstacle>(), Child(t, "Bird_Right", 2f, -0.5f).AddComponent<ParachuteObstacle>() });
		Set(game, "playerMoveForce", new ScaledFloat(1f, 1.2f));
		Set(game, "playerMaxVelocity", new ScaledFloat(5f, 6f));
		Set(game, "acceleration", new ScaledFloat(10f, 12f));
		Set(game, "bagMoveVelocity", new ScaledFloat(1f, 1.5f));
		Set(game, "bagAvoidPlayerRatio", 0.5f);
		Set(game, "bagTargetingRadius", 2f);
		Set(game, "TotalGameTime", new ScaledFloat(6f, 4f, 3f));
	}

	// The plane tilts one way then the other every few seconds; left alone, the walker slides off in the first tilt.
	static void Walking(MiniGameExtremeWalking game)
	{
		Transform t = game.transform;
		Set(game, "planeObject", Child(t, "Plane", 0f, -1f));
		Set(game, "characterAnim", Anim(Child(t, "Walker"), "Walk", 1f, true));
		Set(game, "characterLerpSpeed", 0.1f);
		Set(game, "playerMoveSpeed", new ScaledFloat(4f, 5f));
		Set(game, "planeForce", new ScaledFloat(3f, 4f));
		Set(game, "timeBetweenTilts", new ScaledFloat(2.5f, 2f));
		Set(game, "minTiltAmount", new ScaledFloat(8f, 10f));
		Set(game, "maxTiltAmount", new ScaledFloat(15f, 20f));
		GameObject win = Relayed(t, "Outro_Success", "Nailed it!", 1.5f, "OnOutroFinished");
		Set(game, "successAnims", new[] { win });
		Set(game, "outroVictoryCharacter", Child(win.transform, "Walker"));
		var fails = new GameObject[2];
		foreach (string side in new[] { "Left", "Right" })
		{
			GameObject fail = fails[side == "Left" ? 0 : 1] = Relayed(t, "Outro_Fall" + side, "Ouch!", 1.2f, "OnOutroFinished");
			Set(game, "outroFailCharacter" + side, Child(fail.transform, "Walker"));
			Set(game, "outroParachuter" + side, Child(fail.transform, "Parachute"));
		}
		Set(game, "failAnims", fails);
	}

	static void Potion(MinigameMedievalPotion game, string wheel)
	{
		Set(game, "rotator", Wheel(game.transform, wheel, 0f, -1f, 2f));
		Set(game, "progressReqirement", new ScaledFloat(2f, 3f, 4f));
		Set(game, "friction", new ScaledFloat(0.3f, 0.5f));
		Set(game, "progressSlider", Bar(game.transform, "ProgressBar"));
	}

	// The intro clip frees the hammer; the thrower's looping clip asks, each loop, whether to show the defeat.
	static void Hammer(MinigameTrackHammer game)
	{
		Potion(game, "Hammer");
		Anim(game.gameObject, "Intro", 1.5f).AddEvent("Intro", 1.5f, "IntroAnimOver");
		GameObject thrower = Child(game.transform, "Thrower");
		Set(game, "character", Anim(thrower, "Spin", 1f, true).AddEvent("Spin", 1f, "CustomTrigger", 0));
		Relay(thrower, game.TransitionToFail);
	}

	static void Rack(MinigameMedievalRack game)
	{
		Transform t = game.transform;
		Animator victim = Anim(Child(t, "Victim"), "Stretch", 1f);
		Set(game, "characterAnim", victim);
		Set(game, "requiredTurns", new ScaledFloat(1f, 1.5f, 2f));
		Set(game, "TotalGameTime", new ScaledFloat(8f, 6f, 4f));
		string[] limbs = { "Arm_L", "Arm_R", "Leg_L", "Leg_R" };
		var data = new LimbAndRotatorData[limbs.Length];
		for (int i = 0; i < limbs.Length; i++)
		{
			victim.AddLayer(limbs[i]);
			GameObject fill = Scenes.UI(t, "Fill_" + limbs[i]);
			data[i] = new LimbAndRotatorData
			{
				AnimLayerName = limbs[i],
				Rotator = Wheel(t, "Wheel_" + limbs[i], i % 2 == 0 ? -1.6f : 1.6f, i < 2 ? 2.5f : -2.5f, 0.9f),
				FillVisual = fill.AddComponent<RackFillVisual>(),
			};
			Set(data[i].FillVisual, "fill", Bar(fill.transform, "Bar"));
		}
		Set(game, "bodyData", data);
	}

	// Three ties, each shown in three states; its button taps it.
	static void GoTRack(MinigameGoTRack game)
	{
		var ties = new LimbTieData[3];
		for (int i = 0; i < ties.Length; i++)
		{
			int index = i;
			ties[i] = new LimbTieData();
			for (int state = 1; state <= 3; state++)
				Set(ties[i], "tie" + state, Child(game.transform, "Tie" + i + "_" + state, 0f, 0f, state == 1));
			Scenes.Button(game.transform, "Btn_Tie" + i, "Tie " + i, () => game.Tap(index));
		}
		Set(game, "tieData", ties);
	}

	// The doors' clip closes them 2.5 s after the game shows (a second into play); then half the limbs show.
	static void Forcing(MiniGameTrainForcing game)
	{
		Transform t = game.transform;
		MinigameCamera(t, "Camera");
		Anim(game.gameObject, "DoorsClosing", 2.5f).AddEvent("DoorsClosing", 2.5f, "DoorsClosed");
		Set(game, "characterAnim", Anim(Child(t, "Passenger"), "Idle", 1f, true).AddState("Safe", 1f).AddState("Squashed", 1f)
			.AddTransition("Success", "Safe").AddTransition("Fail", "Squashed"));
		float[,] at = { { -2f, 1f }, { 2f, 1f }, { -2f, -2f }, { 2f, -2f } };
		var limbs = new GameObject[at.GetLength(0)];
		for (int i = 0; i < limbs.Length; i++)
		{
			GameObject limb = limbs[i] = Child(t, "Limb_" + i, at[i, 0], at[i, 1]);
			limb.AddComponent<BoxCollider2D>().size = new Vector2(1.2f, 1.2f);
			limb.AddComponent<TouchableEvent>().onInteract.AddListener(() => { game.LimbTouched(); limb.SetActive(false); });
		}
		Set(game, "limbs", limbs);
		Set(game, "TotalGameTime", new ScaledFloat(5f, 3f, 2f));
	}

	// Three beans idle on the platform, 3 steps from the edge. The train's clip, once triggered, reaches the beans.
	static void StayingBehind(MinigameTrainSafetyStayingBehind game)
	{
		Transform t = game.transform;
		MinigameCamera(t, "Camera");
		Child(t, "Line", 0f, -1f);
		var beans = new StayingBehindBean[3];
		Animator train = Anim(game.gameObject, "Waiting", 1f, true).AddState("TrainPassing", 2f).AddTransition("Train", "TrainPassing")
			.AddEvent("Train", 1.5f, "ShowDeathIdleAnims");
		for (int i = 0; i < beans.Length; i++)
		{
			GameObject go = Child(t, "Bean_" + i, -2f + 2f * i, 2f);
			StayingBehindBean bean = beans[i] = go.AddComponent<StayingBehindBean>();
			bean.beanName = go.name;
			bean.animator = Anim(go, "Idle", 1f, true).AddState("Dead", 1f).AddState("DeadIdle", 1f, true)
				.AddTransition("Death", "Dead").AddTransition("DeathIdle", "DeadIdle");
			bean.bloodPool = Child(go.transform, "BloodPool", 0f, 0f, false);
			var body = go.AddComponent<BoxCollider2D>();
			body.size = new Vector2(1.2f, 1.5f);
			bean.touchableObject = body;
			train.AddEvent("Train", 0.5f, "ShowDeathAnim", go.name);
		}
		Set(game, "beans", beans);
		Set(game, "trainAnimator", train);
		Set(game, "bloodSplat", Child(t, "BloodSplat"));
		Set(game, "initialIdleDelayMin", new ScaledFloat(1.8f, 1.6f));
		Set(game, "initialIdleDelayMax", new ScaledFloat(2.8f, 2.2f));
		Set(game, "idleDelayMin", new ScaledFloat(0.6f, 0.4f));
		Set(game, "idleDelayMax", new ScaledFloat(1.2f, 0.8f));
		Set(game, "animSpeed", new ScaledFloat(1f, 1.5f));
		Set(game, "TotalGameTime", new ScaledFloat(6f, 5f, 4f));
	}

	// Bugs spawn on a grid over the victim's head and body; the bug prefabs are built beside the minigame's.
	static void InsectoidMash(MinigameInsectoidMash game)
	{
		Set(game, "spawnParent", Child(game.transform, "Victim").transform);
		Set(game, "bugPrefabs", new[] { Bug("Beetle"), Bug("Mantis") });
		Set(game, "bugRegions", new[]
		{
			new BugRegionInfo { xPositions = new[] { -1f, 0f, 1f }, yPositions = new[] { 2.5f, 3.5f } },
			new BugRegionInfo { xPositions = new[] { -1.5f, 0f, 1.5f }, yPositions = new[] { -2f, -0.5f, 1f } },
		});
		Set(game, "TotalGameTime", new ScaledFloat(6f, 5f, 4f));
	}

	static GameObject Bug(string name)
	{
		var bug = new GameObject(name, typeof(InsectoidMashBug));
		bug.AddComponent<CircleCollider2D>().radius = 0.45f;
		return bug;
	}

	static RotatableCircle Wheel(Transform parent, string name, float x, float y, float radius)
	{
		GameObject wheel = Child(parent, name, x, y);
		wheel.AddComponent<CircleCollider2D>().radius = radius;
		return wheel.AddComponent<RotatableCircle>();
	}

}
