// The prefabs of the Outdoors, Rio and Space minigames (the tap-indicator games among them), built as Minigames.cs builds
// the others. Each game's camera (its TouchCamera: orthographic, size 5, at the root's origin; Climbing's starts 3.5
// up and climbs) maps world (x, y) to screen (540 + 192 x, 960 + 192 y); `screen` shows a tappable object's point after '@'
// (GameHost.TapPoint, through that camera).
// Fixed spots: Kumbaya/Carol indicators at 180 720, 540 720, 900 720; the Capoeira ring at 540 720; the satellite
// receivers at 194 288, 886 672, 194 1056, 886 1440 (each dish on its receiver); the river's near bank at 540 134.
using System;
using System.Collections;
using System.Collections.Generic;
using BELMEZA.Minigame;
using BELMEZA.Utility;
using SVGImporter;
using UnityEngine;
using static Minigames;
using static Scenes;

public static class OutdoorsRioSpaceMinigames
{
	public static void Register()
	{
		// Kumbaya and Carol share the band layout. Carol also adds a camera shake to the
		// TouchCamera that Band returns.
		Add<MinigameOutdoorsKumbaya>("Outdoors/Outdoors_Kumbaya", "Tap in time!", g => Band(g));
		Add<MinigameCarolConfusion>("Outdoors/Outdoors_CarolConfusion", "Tap in time!", g =>
			Set(g, "cameraShake", Band(g).gameObject.AddComponent<DirectionalCameraShake>()));
		Add<MinigameRioCapoeria>("Rio/Rio_Capoeria", "Tap the ring!", Capoeria);
		Add<MinigameOutdoorsClimbing>("Outdoors/Outdoors_Climbing", "Tap to climb!", Climbing);
		Add<MinigameOutdoorsFire>("Outdoors/Outdoors_Fire", "Twist to light the fire!", Fire);
		Add<MinigameOutdoorsMarshmallow>("Outdoors/Outdoors_Marshmallow", "Tilt to keep it toasting!", g =>
		{
			Set(g, "marshmallow", Child(g.transform, "Marshmallow").AddComponent<Marshmallow>());
			// The heat bar's indicator gets a label named Bar under itself and is then bound to
			// the game.
			var bar = Child(g.transform, "HeatBar").AddComponent<MarshmallowIndicator>();
			Set(bar, "bar", Scenes.Label(bar.transform, "Bar", ""));
			Set(g, "indicator", bar);
			Set(g, "barMoveSpeed", new ScaledFloat(0.15f, 0.3f));
			Set(g, "TotalGameTime", new ScaledFloat(6f, 5f));
		});
		Add<MinigameOutdoorsRiver>("Outdoors/Outdoors_River", "Tap to hop across!", River);
		Add<MinigameOutdoorsSalmon>("Outdoors/Outdoors_Salmon", "Tap the salmon!", Salmon);
		Add<MinigameRioSamba>("Rio/Rio_Samba", "Pluck the feathers!", Samba);
		Add<MinigameSpaceCowAbduction>("Space/Space_CowAbduction", "Drag the cows out of the beams!", Cows);
		Add<MinigameSpaceExtraction>("Space/Space_Extraction", "Pluck the polyps!", Extraction);
		Add<MinigameSpaceSatellite>("Space/Space_Satellite", "Point the dishes!", Satellite);
		Add<MinigameSpaceTea>("Space/Space_Tea", "Steer the tea to the bean!", Tea);
	}

	// An object at (x, y) with a round collider (a prefab of its own when parent is null).
	static GameObject Spot(Transform parent, string name, float x, float y, float radius)
	{
		// Child places the object at (x, y). With a null parent it is a root object of its own, as
		// Climbing's Node and the Salmon are.
		GameObject go = Child(parent, name, x, y);
		go.AddComponent<CircleCollider2D>().radius = radius;
		return go;
	}

	// Kumbaya and Carol: three bunyips, each with its indicator below it.
	static TouchCamera Band(MiniGame g)
	{
		var anims = new Animator[3];
		var indicators = new KumbayaIndicator[3];
		for (int i = 0; i < 3; i++)
		{
			// (i - 1) * 1.875 gives x values of -1.875, 0 and 1.875. At 192 pixels per unit these
			// are 180, 540 and 900 on screen, and y -1.25 gives 960 - 240 = 720.
			anims[i] = Anim(Child(g.transform, "Bunyip_" + i, (i - 1) * 1.875f), "Idle", 1f, true);
			indicators[i] = Spot(g.transform, "Indicator_" + i, (i - 1) * 1.875f, -1.25f, 0.6f).AddComponent<KumbayaIndicator>();
		}
		Set(g, "bunyipAnimators", anims);
		Set(g, "indicators", indicators);
		Set(g, "totalIndicatorTime", new ScaledFloat(1.5f, 1f));
		Set(g, "clickableTime", new ScaledFloat(0.5f, 0.3f));
		Set(g, "TotalGameTime", new ScaledFloat(11f, 11f));
		TouchCamera cam = MinigameCamera(g.transform, "TouchCamera").AddComponent<TouchCamera>();
		Set(g, "touchCamera", cam);
		return cam;
	}

	static void Capoeria(MinigameRioCapoeria g)
	{
		Set(g, "gameAnim", Anim(Child(g.transform, "Capoeirista"), "Idle", 1f, true));
		// The ring sits at (0, -1.25), screen position 540 720, and starts hidden.
		GameObject ring = Spot(g.transform, "Ring", 0f, -1.25f, 0.6f);
		ring.SetActive(false);
		Set(g, "indicator", ring.AddComponent<KumbayaIndicator>());
		Set(g, "ringDelay", new ScaledFloat(1f, 0.6f));
		Set(g, "ringTime", new ScaledFloat(1f, 0.6f));
		// Capoeira binds four music clip names.
		Set(g, "musicArray", new[] { "Capoeira_Music_1", "Capoeira_Music_2", "Capoeira_Music_3", "Capoeira_Music_4" });
		Set(g, "touchCamera", MinigameCamera(g.transform, "TouchCamera").AddComponent<TouchCamera>());
	}

	// A branch prefab whose landing spot is reach units from the trunk.
	static ClimbingBranch Branch(string name, float reach)
	{
		var branch = new GameObject(name).AddComponent<ClimbingBranch>();
		// The landing sits reach units along x from the branch's origin.
		Set(branch, "landing", Child(branch.transform, "Landing", reach).transform);
		return branch;
	}

	// The tree grows up from the camera's bottom third; the camera climbs when the next node is above its centre.
	static void Climbing(MinigameOutdoorsClimbing g)
	{
		Set(g, "spawnRoot", Child(g.transform, "Trees").transform);
		Set(g, "character", Child(g.transform, "Climber").AddComponent<ClimbingCharacter>());
		Set(g, "monkeyCharacter", Child(g.transform, "Monkey").AddComponent<ClimbingCharacter>());
		// Two branch prefabs have landings at 1.1 and 1.3; the monkey's branch has its landing at
		// 0.5.
		Set(g, "branchPrefabs", new[] { Branch("Branch", 1.1f), Branch("BranchLong", 1.3f) });
		Set(g, "monkeyBranchPrefabs", new[] { Branch("MonkeyBranch", 0.5f) });
		// The Node indicator is a root object of its own, with a null parent, rather than part of
		// the game's hierarchy.
		Set(g, "climbingIndicatorPrefab", Spot(null, "Node", 0f, 0f, 0.5f).AddComponent<ClimbingIndicator>());
		Set(g, "spawnX", -1f);
		Set(g, "monkeySpawnX", 2f);
		Set(g, "heightBetweenBranches", 2.5f);
		Set(g, "monkeyHeightBetweenBranches", 2.5f);
		Set(g, "cameraMoveSpeed", 10f);
		Set(g, "cameraHeightIncrement", 2.5f);
		Set(g, "monkeyWarmup", 1f);
		Set(g, "monkeyDelay", 1f);
		Set(g, "warmupTime", new ScaledFloat(1f, 0.5f));
		Set(g, "timeBufferPerBranch", new ScaledFloat(1f, 0.7f));
		// The camera starts 3.5 units up. cameraHeightIncrement matches heightBetweenBranches at
		// 2.5, so each camera climb covers one branch spacing.
		Set(g, "touchCamera", MinigameCamera(g.transform, "TouchCamera", 3.5f).AddComponent<TouchCamera>());
	}

	static void Fire(MinigameOutdoorsFire g)
	{
		// The Sticks Idle state is made without looping, unlike the other games' idle states.
		Set(g, "characterAnim", Anim(Child(g.transform, "Sticks"), "Idle", 1f));
		Set(g, "maxRotation", 45f);
		Set(g, "progressGoal", new ScaledFloat(500f, 800f));
		Set(g, "friction", new ScaledFloat(40f, 80f));
		var smoke = new GameObject[3];
		for (int i = 0; i < smoke.Length; i++)
			(smoke[i] = Child(g.transform, "Smoke_" + i)).SetActive(false);
		Set(g, "smoke", smoke);
		Set(g, "progressSlider", Bar(g.transform, "ProgressBar"));
		Set(g, "TotalGameTime", new ScaledFloat(6f, 5f));
	}

	// Rows from y -3 up to the far bank at 3.5; the crosser waits on the near bank at (0, -4.3). The rows' speeds are
	// startSpeed times 1, 1.5, 2.25, 3.375 and 5.06: the fastest moves under 2 in a hop interval at every difficulty, so
	// every crossing point stays within x ±2, on screen.
	static void River(MinigameOutdoorsRiver g)
	{
		Transform river = Child(g.transform, "River").transform;
		Set(g, "spawnedObjectRoot", river);
		// The croc and the long log share a length of 2.4; the medium and short logs are 1.6 and
		// 1.
		Set(g, "crocPrefab", Obstacle("Croc", 2.4f, true));
		Set(g, "longLogPrefab", Obstacle("LongLog", 2.4f, false));
		Set(g, "medLogPrefab", Obstacle("MediumLog", 1.6f, false));
		Set(g, "shortLogPrefab", Obstacle("ShortLog", 1f, false));
		Set(g, "minSpawnY", -3f);
		Set(g, "maxSpawnY", 3.5f);
		Set(g, "minCrossX", -2f);
		Set(g, "maxCrossX", 2f);
		Set(g, "startSpeed", new ScaledFloat(0.25f, 0.375f));
		Set(g, "jumpIntervalBase", new ScaledFloat(1.5f, 1f));
		Set(g, "jumpIntervalRange", 2);
		// The crosser at (0, -4.3) appears on screen at 540, 960 - 825.6 = 134.4. It holds a back
		// reference to the game.
		var player = Spot(river, "Crosser", 0f, -4.3f, 0.3f).AddComponent<RiverPlayer>();
		Set(player, "game", g);
		Set(g, "character", player);
	}

	static RiverObstacle Obstacle(string name, float length, bool croc)
	{
		// Each obstacle is a parentless root object with a 0.8-high box of the given length.
		var obstacle = Box(Child(null, name), length, 0.8f, false).gameObject.AddComponent<RiverObstacle>();
		if (croc)
			Set(obstacle, "head", Box(Child(obstacle.transform, "Head", length / 2f - 0.3f), 0.6f, 0.8f, false));
		return obstacle;
	}

	static void Salmon(MinigameOutdoorsSalmon g)
	{
		Set(g, "gameplayParent", Child(g.transform, "Water").transform);
		// The salmon prefab is a parentless Spot with its art on a child SVGRenderer.
		GameObject fish = Spot(null, "Salmon", 0f, 0f, 0.6f);
		fish.AddComponent<Salmon>();
		Child(fish.transform, "Art").AddComponent<SVGRenderer>();
		Set(g, "salmonPrefab", fish);
		// There are two spawn rows: y -4 on sorting layer 1 and y -3.5 on sorting layer 2.
		Set(g, "salmonSpawnHeights", new[] { new MinigameOutdoorsSalmon.SpawnHeight { yPos = -4f, sortingLayer = 1 },
			new MinigameOutdoorsSalmon.SpawnHeight { yPos = -3.5f, sortingLayer = 2 } });
		Set(g, "touchCamera", MinigameCamera(g.transform, "TouchCamera").AddComponent<TouchCamera>());
	}

	// Six feathers in an arc over the dancer.
	static void Samba(MinigameRioSamba g)
	{
		Child(g.transform, "Dancer");
		var feathers = new List<SambaFeather>();
		for (int i = 0; i < 6; i++)
			feathers.Add(Spot(g.transform, "Feather_" + i, -2f + 0.8f * i, 1.5f + 0.5f * Mathf.Min(i, 5 - i), 0.35f).AddComponent<SambaFeather>());
		// sambaFeathers is bound as a List rather than an array.
		Set(g, "sambaFeathers", feathers);
		Set(g, "numFeathers", new ScaledFloat(3f, 5f));
		Set(g, "randOffsetX", 0.3f);
		Set(g, "randOffsetY", 0.3f);
		Set(g, "randRotation", 30f);
		Set(g, "TotalGameTime", new ScaledFloat(6f, 5f));
		// This camera is not bound to any field here; Satellite's camera is handled the same way.
		MinigameCamera(g.transform, "TouchCamera").AddComponent<TouchCamera>();
	}

	// Two saucers at (±1.4, 3.5), three cows waiting on the ground (y -3.5) under each.
	static void Cows(MinigameSpaceCowAbduction g)
	{
		// BeamCowQueue is non-public, so a List of it is made through MakeGenericType and filled
		// through the non-generic IList.
		Type queueType = typeof(MinigameSpaceCowAbduction).GetNestedType("BeamCowQueue", System.Reflection.BindingFlags.NonPublic);
		var queues = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(queueType));
		for (int b = 0; b < 2; b++)
		{
			float x = b == 0 ? -1.4f : 1.4f;
			GameObject saucer = Child(g.transform, "Saucer_" + b, x, 3.5f);
			var beam = saucer.AddComponent<SpaceAbductionBeam>();
			GameObject light = Child(saucer.transform, "Beam");
			light.SetActive(false);
			Set(beam, "beamLight", light);
			var cows = new List<SpaceAbductionCow>();
			for (int c = 0; c < 3; c++)
				cows.Add(Box(Child(g.transform, "Cow_" + b + "_" + c, x + (c - 1) * 0.5f, -3.5f), 0.45f, 0.4f, false).gameObject.AddComponent<SpaceAbductionCow>());
			// Each queue pairs one beam with its three cows.
			object queue = Activator.CreateInstance(queueType, true);
			Set(queue, "beam", beam);
			Set(queue, "cows", cows);
			queues.Add(queue);
		}
		Set(g, "beamQueue", queues);
		Set(g, "beamTime", new ScaledFloat(3f, 2f));
		Set(g, "cowInterval", new ScaledFloat(1.5f, 1f));
		Set(g, "introTime", new ScaledFloat(1f, 0.5f));
		Set(g, "touchCamera", MinigameCamera(g.transform, "TouchCamera").AddComponent<TouchCamera>());
	}

	// Five polyps along y -2.
	static void Extraction(MinigameSpaceExtraction g)
	{
		// The alien prefab is a bare parentless object; spawnTrans is bound to the Aliens child.
		Set(g, "alienPrefab", new GameObject("Alien").AddComponent<ExtractionAlien>());
		var polyps = new List<PluckableObject>();
		for (int i = 0; i < 5; i++)
			polyps.Add(Spot(g.transform, "Polyp_" + i, i - 2f, -2f, 0.4f).AddComponent<PluckableObject>());
		Set(g, "polyps", polyps);
		Set(g, "spawnTrans", Child(g.transform, "Aliens").transform);
		Set(g, "numSpawns", new ScaledFloat(3f, 5f));
		Set(g, "TotalGameTime", new ScaledFloat(6f, 5f));
		Set(g, "touchCamera", MinigameCamera(g.transform, "TouchCamera").AddComponent<TouchCamera>());
	}

	// Four receivers zigzagging up the screen; each but the last owns a dish first built pointing at the next.
	static void Satellite(MinigameSpaceSatellite g)
	{
		var receivers = new List<SatelliteReciever>();
		for (int i = 0; i < 4; i++)
		{
			// Receiver i sits at x -1.8 for even i and 1.8 for odd i, at y = 2i - 3.5. That gives
			// y values of -3.5, -1.5, 0.5 and 2.5, from screen position 194 288 up to 886 1440.
			GameObject r = Child(g.transform, "Receiver_" + i, i % 2 == 0 ? -1.8f : 1.8f, 2f * i - 3.5f);
			var receiver = r.AddComponent<SatelliteReciever>();
			GameObject light = Child(r.transform, "Powered");
			light.SetActive(false);
			Set(receiver, "poweredLight", light);
			// Only the first three receivers get a dish, since the last one has no next receiver
			// to point at.
			if (i < 3)
			{
				GameObject dish = Spot(r.transform, "Dish", 0f, 0f, 0.5f);
				dish.AddComponent<DragEventListener>();
				// The dish angle is the direction of the step to the next receiver, (±3.6, 2).
				// From the left, Atan2(2, 3.6) is about 29 degrees; from the right, Atan2(2, -3.6)
				// is about 151.
				dish.transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(2f, i % 2 == 0 ? 3.6f : -3.6f) * Mathf.Rad2Deg);
				Set(receiver, "owningSatellite", dish.transform);
			}
			// Each receiver links to the one before it as that one's next, so the chain runs from
			// 0 to 3.
			if (i > 0)
				Set(receivers[i - 1], "next", receiver);
			receivers.Add(receiver);
		}
		Set(g, "satellites", receivers);
		Set(g, "minAngle", new ScaledFloat(30f, 45f));
		Set(g, "maxAngle", new ScaledFloat(90f, 150f));
		Set(g, "TotalGameTime", new ScaledFloat(8f, 6f));
		MinigameCamera(g.transform, "TouchCamera").AddComponent<TouchCamera>();
	}

	static void Tea(MinigameSpaceTea g)
	{
		// The tea and the bean are both built at the origin; their spawn positions come from
		// spawnLocs.
		Set(g, "spaceTea", Spot(g.transform, "Tea", 0f, 0f, 0.3f).AddComponent<SpaceTea>());
		Set(g, "spaceTeaCharacter", Spot(g.transform, "Bean", 0f, 0f, 0.4f).AddComponent<SpaceTeaCharacter>());
		Set(g, "beanAcceleration", 1f);
		// The bean's acceleration and top speed are plain floats, while the tea's are ScaledFloat
		// pairs.
		Set(g, "beanMaxVelocity", 0.6f);
		Set(g, "teaAcceleration", new ScaledFloat(6f, 8f));
		Set(g, "teaMaxVelocity", new ScaledFloat(3f, 4f));
		Set(g, "captureDist", 0.6f);
		// SpawnLocation is non-public, so it is built by reflection and stored with
		// Array.SetValue, which works whether the type is a class or a struct.
		Type locType = typeof(MinigameSpaceTea).GetNestedType("SpawnLocation", System.Reflection.BindingFlags.NonPublic);
		Array locs = Array.CreateInstance(locType, 2);
		for (int i = 0; i < 2; i++)
		{
			object loc = Activator.CreateInstance(locType, true);
			// The two spawns mirror each other: the bean at (-1.5, -3) with the tea at (1.5, 3),
			// then the bean at (1.5, -3) with the tea at (-1.5, 3). In both, the tea starts on the
			// opposite side and at the opposite end.
			Set(loc, "beanPos", new Vector3(i == 0 ? -1.5f : 1.5f, -3f, 0f));
			Set(loc, "teaPos", new Vector3(i == 0 ? 1.5f : -1.5f, 3f, 0f));
			locs.SetValue(loc, i);
		}
		Set(g, "spawnLocs", locs);
		Set(g, "TotalGameTime", new ScaledFloat(6f, 5f));
		Set(g, "touchCamera", MinigameCamera(g.transform, "TouchCamera").AddComponent<TouchCamera>());
	}
}
