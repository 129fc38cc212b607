// The prefabs of the Track, Water and Winter minigames, Falling Stars and Yeti Waxing, built as Minigames builds its
// own: the game's serialized values, child objects with their colliders, UnityEvent wiring and clip events.
using System;
using System.Collections.Generic;
using System.Reflection;
using BELMEZA.Minigame;
using BELMEZA.Utility;
using UnityEngine;
using static Minigames;
using static Scenes;

/// <summary>
/// Builds each minigame prefab from code. Set writes the game's serialized values by field name.
/// The Animators are chained from Anim, where AddTransition takes a trigger and then the state it
/// leads to. For example, the shutters call SetTrigger("Close") to reach "Closed".
/// </summary>
public static class TrackWaterWinterMinigames
{
	public static void Register()
	{
		// The player's arm starts at (-1, -2) and the other arm at (1, 2), about 4.5 units apart.
		// The game is handed a pass distance of 0.5.
		Add<MinigameTrackDynamite>("Track/Track_Dynamite", "Drag the baton to your teammate!", g =>
		{
			GameObject arm = Child(g.transform, "PlayerArm", -1f, -2f);
			Box(arm, 0.8f, 0.8f);
			// DraggableObject's default axes are all ones, so the arm follows the pointer freely.
			// Its OnMouseDown and OnMouseDrag need the box collider added just above.
			arm.AddComponent<DraggableObject>();
			Set(g, "playerArm", arm.transform);
			Set(g, "otherArm", Child(g.transform, "OtherArm", 1f, 2f).transform);
			Set(g, "batonPassDist", 0.5f);
		});
		Add<MinigameTrackJerk>("Track/Track_Jerk", "Tilt to keep him level!", g =>
		{
			GameObject play = Child(g.transform, "Gameplay");
			Set(g, "gameplayContainer", play);
			// The legs loop Idle and also carry Struggle_Right and Struggle_Left for the game to
			// switch between.
			Set(g, "characterLegs", Anim(Child(play.transform, "Legs"), "Idle", 1f, true).AddState("Struggle_Right", 1f).AddState("Struggle_Left", 1f));
			Set(g, "characterBody", Anim(Child(play.transform, "Body"), "Lift", 1f, true));
			Balance(g);
		});
		Add<MinigameFallingStars>("Outdoors/Outdoors_FallingStars", "Tilt to keep the tree up!", g =>
		{
			GameObject tree = Child(g.transform, "Tree");
			// Fail and Win are each reached by a trigger of the same name, on top of the looping
			// Idle.
			Set(g, "animator", Anim(tree, "Idle", 1f, true).AddState("Fail", 1f).AddTransition("Fail", "Fail").AddState("Win", 1f).AddTransition("Win", "Win"));
			Set(g, "rotationTarget", tree.transform);
			Set(g, "treeToTurnOff", Child(tree.transform, "TreeMesh"));
			GameObject fire = Child(g.transform, "Fire");
			// The fire starts inactive and is handed to the game as fireToTurnOn, beside the tree
			// mesh it passes as treeToTurnOff.
			fire.SetActive(false);
			Set(g, "fireToTurnOn", fire);
			Balance(g);
		});
		Add<MinigameWaterMagnet>("Water/Water_Magnet", "Steer clear of the mines!", Magnet, false);
		Add<MinigameWaterRodeo>("Water/Water_Rodeo", "Tilt to stay on!", g =>
		{
			// The rider's fail angle is 45 degrees. Its fail time and tilt sensitivity are
			// ScaledFloat pairs, like MiniGame's TotalGameTime.
			Set(g, "failRotation", 45f);
			Set(g, "playerRoot", Child(g.transform, "Rider").transform);
			Set(g, "failTime", new ScaledFloat(3f, 2f));
			Set(g, "rotationSensitivity", new ScaledFloat(40f, 50f));
		});
		Add<MinigameWaterSaving>("Water/Water_Saving", "Keep the swimmers between the flags!", Saving, false);
		Add<MinigameWaterShark>("Water/Water_Shark", "Tap to jump the sharks!", g =>
		{
			Set(g, "charAnim", Jumper(g, "Ride"));
			// The shark's leap clip ends back in its swim, through its relay.
			GameObject shark = Child(g.transform, "Shark", 0f, -1f);
			Box(shark, 1.2f, 0.6f);
			Animator swim = Anim(shark, "Swim", 1f, true).AddState("Jump", 0.6f).AddTransition("Jump", "Jump").AddEvent("Jump", 0.6f, "CustomTrigger", 0);
			Relay(shark, () => swim.Play("Swim"));
			Set(g, "sharkAnim", swim);
			Set(g, "sharkPivot", shark.transform);
		});
		Add<MinigameWinterSkating>("Winter/Winter_Skating", "Tap to jump the cracks!", g =>
		{
			// The same jump Animator as the shark ride gains a Fail state, reached by the Fail
			// trigger.
			Set(g, "charAnim", Jumper(g, "Skate").AddState("Fail", 1f).AddTransition("Fail", "Fail"));
			GameObject crack = Child(g.transform, "Crack", 0f, -1f);
			Box(crack, 1f, 0.4f);
			Set(g, "crackAnim", Anim(crack, "Idle", 1f, true).AddState("Fail", 1f).AddTransition("Fail", "Fail"));
			Set(g, "crackPivot", crack.transform);
			Set(g, "snowAnim", Anim(Child(g.transform, "Snow"), "Fall", 1f, true));
		});
		Add<MinigameWinterAvalanche>("Winter/Winter_Avalanche", "Tap the shutters shut!", g =>
		{
			var shutters = new List<TouchableObject>();
			for (int i = 0; i < 4; i++)
			{
				// The shutters form a two-by-two grid. Even i goes left (-1.2) and odd i right
				// (1.2); i 0 and 1 sit up (1.5), i 2 and 3 down (-1.5).
				GameObject go = Child(g.transform, "Shutter_" + i, i % 2 == 0 ? -1.2f : 1.2f, i < 2 ? 1.5f : -1.5f);
				Box(go, 1.6f, 1.6f);
				// Each shutter starts Closed with 0.3 s clips. "Open" opens it and "Close" returns
				// it to Closed.
				Animator anim = Anim(go, "Closed", 0.3f).AddState("Open", 0.3f).AddTransition("Open", "Open").AddTransition("Close", "Closed");
				var shutter = go.AddComponent<TouchableEvent>();
				// The game hears the tap first. The second listener then marks this shutter not
				// interactable and plays Close. Shutter and anim are declared inside the loop, so
				// each lambda holds its own pair.
				shutter.onInteract.AddListener(g.ShuttableClosed);
				shutter.onInteract.AddListener(() => { shutter.Interactable = false; anim.SetTrigger("Close"); });
				shutters.Add(shutter);
			}
			Set(g, "shuttables", shutters);
		});
		Add<MinigameWinterCurling>("Winter/Winter_Curling", "Hold and sweep!", g =>
		{
			Set(g, "characterAnim", Anim(Child(g.transform, "Sweeper"), "Idle", 1f, true));
			Set(g, "requiredSweep", new ScaledFloat(6f, 9f));
			Set(g, "slider", Bar(g.transform, "SweepBar"));
			Set(g, "sliderOutSpeed", 4f);
			Set(g, "background", Anim(Child(g.transform, "Ice"), "Slide", 1f, true));
		});
		// No title card: the penguin's own intro clip ends the intro.
		Add<MinigameWinterPenguin>("Winter/Winter_Penguin", "Tap fast!", g =>
		{
			Set(g, "slider", Bar(g.transform, "PowerBar"));
			// Tap friction is a ScaledFloat pair, 50 and 80, handed to the game beside the power
			// bar.
			Set(g, "tapFriction", new ScaledFloat(50f, 80f));
			GameObject penguin = Child(g.transform, "Penguin");
			// The event sits at the end of the one-second Intro clip. Animation events call
			// methods by name on the animated object, here the relay added next.
			Anim(penguin, "Intro", 1f).AddEvent("Intro", 1f, "OnIntroFinished");
			// This relay makes MiniGame's HasRelay true. ShowIntro then waits for the relay rather
			// than ending the intro at once. Init's BindUpNotifies hooks the game to it.
			penguin.AddComponent<AnimEventRelay>();
		});
		Add<MinigameWinterSlalem>("Winter/Winter_Slalem", "Tilt to dodge the trees!", Slalem);
		Add<MinigameYetiWaxing>("Winter/Winter_YetiWaxing", "Rip off the wax!", g =>
		{
			GameObject yeti = Child(g.transform, "Yeti");
			var strips = new List<YetiWaxStrip>();
			for (int i = 0; i < 5; i++)
			{
				// Five strips sit at x = -1.6, -0.8, 0, 0.8, 1.6. Their 0.6-wide boxes leave 0.2
				// gaps.
				GameObject strip = Child(yeti.transform, "Strip_" + i, -1.6f + 0.8f * i, 0f);
				Box(strip, 0.6f, 1.5f);
				strips.Add(strip.AddComponent<YetiWaxStrip>());
			}
			Set(g, "waxStrips", strips);
		});
	}

	// The tipping games: the fail angle, the tilt's pull and the warm-up.
	static void Balance(MiniGame game)
	{
		// Sets the angle the tilt games treat as maxRotation, 30. The sensitivity and warm-up are
		// given as ScaledFloat pairs.
		Set(game, "maxRotation", 30f);
		Set(game, "sensitivity", new ScaledFloat(1f, 1.5f));
		Set(game, "warmupTime", new ScaledFloat(1f, 0.5f));
	}

	// The mines are a prefab of their own; the diver's triggers end its outro; the game's camera rises with the diver.
	static void Magnet(MinigameWaterMagnet game)
	{
		Transform t = game.transform;
		Set(game, "speed", new ScaledFloat(3f, 4.5f));
		Set(game, "mineDelayFromBottom", 1f);
		Set(game, "firstMineDelay", new ScaledFloat(1f, 0.5f));
		// Mines spawn across x from -2 to 2.
		Set(game, "minX", -2f);
		Set(game, "maxX", 2f);
		// The mine template is a new object at the scene root, not under the game. It is handed to
		// the game only as minePrefab.
		var mine = new GameObject("Mine");
		Box(mine, 0.8f, 0.8f);
		Set(game, "minePrefab", mine);
		Set(game, "spawnTrans", Child(t, "Mines").transform);
		GameObject diver = Child(t, "Diver");
		Box(diver, 0.8f, 0.8f);
		OutroAnimator(diver, "Success", "Failed");
		Set(game, "character", diver.AddComponent<WaterMagnetCharacter>());
		// The camera follows the diver only on y, since X and Z are excluded.
		var follow = MinigameCamera(t, "Camera").AddComponent<FollowTransform>();
		follow.target = diver.transform;
		follow.includeX = follow.includeZ = false;
		// The chest opens on the Success trigger.
		Set(game, "chestAnim", Anim(Child(t, "Chest"), "Closed", 1f).AddState("Open", 1f).AddTransition("Success", "Open"));
		Set(game, "backGround", Child(t, "Background").transform);
	}

	// Three swimmers, dragged sideways only; each in trouble has its own defeat outro.
	static void Saving(MinigameWaterSaving game)
	{
		Transform t = game.transform;
		var swimmers = new WaterSavingCharacter[3];
		for (int i = 0; i < swimmers.Length; i++)
		{
			// The swimmers sit at y = 2, 0 and -2.
			GameObject go = Child(t, "Swimmer_" + i, 0f, 2f - 2f * i);
			Box(go, 0.8f, 0.8f);
			swimmers[i] = go.AddComponent<WaterSavingCharacter>();
			// Axes of (1, 0, 0) keep each drag on x alone.
			Set(swimmers[i], "axes", Vector3.right);
		}
		Set(game, "characters", swimmers);
		// The flags at x = ±1.25 mark a 2.5-wide safe band.
		Set(game, "leftFlagPosX", -1.25f);
		Set(game, "rightFlagPosX", 1.25f);
		Set(game, "swimSpeed", new ScaledFloat(0.45f, 0.7f, 0.7f));
		// MiniGame's default SelectVictoryAnim returns 0, which picks this lone success outro. The
		// index of the fail outro comes from SelectDefeatAnim.
		Set(game, "successAnims", new[] { Relayed(t, "Outro_Success", "All safe!", 1.5f, "OnOutroFinished") });
		Set(game, "failAnims", new[]
		{
			Relayed(t, "Outro_Bird", "Snatched by a bird!", 1.2f, "OnOutroFinished"),
			Relayed(t, "Outro_Drown", "Glug glug!", 1.2f, "OnOutroFinished"),
			Relayed(t, "Outro_Shark", "Shark!", 1.2f, "OnOutroFinished"),
		});
	}

	// A column-wide tree prefab that scrolls up, and a skier whose trigger relay reports to the game.
	static void Slalem(MinigameWinterSlalem game)
	{
		Transform t = game.transform;
		Set(game, "minSpawnX", -2.5f);
		Set(game, "maxSpawnX", 2.5f);
		var tree = new GameObject("Tree");
		// ConstantMove defaults to moving up, at MoveSpeed units a second.
		tree.AddComponent<ConstantMove>();
		// The 0.4-by-0.5 box is shifted 0.25 to the right of the tree's pivot.
		Box(tree, 0.4f, 0.5f).offset = new Vector2(0.25f, 0f);
		// ObstacleData is a non-public nested type. Its array is made with Array.CreateInstance,
		// and its instance with Activator, which allows a non-public constructor.
		Type dataType = typeof(MinigameWinterSlalem).GetNestedType("ObstacleData", BindingFlags.NonPublic);
		Array obstacles = Array.CreateInstance(dataType, 1);
		object data = Activator.CreateInstance(dataType, true);
		// The one entry takes one column and spawns the tree template.
		Set(data, "NumOccupiedColumns", 1);
		Set(data, "Prefab", tree);
		obstacles.SetValue(data, 0);
		Set(game, "skiObstacles", obstacles);
		GameObject skier = Child(t, "Skier");
		Box(skier, 0.4f, 0.4f);
		Set(game, "characterAnim", OutroAnimator(skier, "Success", "Fail"));
		// The skier's trigger contacts reach the game's PlayerTriggerEvent through this relay
		// event.
		var hit = new CollisionEventRelay.TriggerEvent2D();
		hit.AddListener(game.PlayerTriggerEvent);
		Set(skier.AddComponent<CollisionEventRelay>(), "trigger2DEventRelay", hit);
		Set(game, "spawnTrans", Child(t, "Obstacles").transform);
	}

	// The rider's Animator on the game's own object, whose jump clip marks the airborne part and the landing.
	static Animator Jumper(MiniGame game, string state)
	{
		// The Animator sits on the game's own object, so these Jump-clip events, named by method,
		// reach the game's components there. The times are 0.15 for high, 0.65 for low and 0.8 for
		// landed.
		return Anim(game.gameObject, state, 1f, true).AddEvent("Jump", 0.15f, "OnCharacterAltitudeHigh")
			.AddEvent("Jump", 0.65f, "OnCharacterAltitudeLow").AddEvent("Jump", 0.8f, "OnCharacterJumpLanded");
	}
}
