using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BELMEZA.Minigame;
using UnityEngine;
using Xunit;

// The Outdoors, Rio and Space minigames, each played alone (the debug round) to a win and to a loss through the MinigameManager, as a
// player types it; then the rules of their helper classes.
public class OutdoorsRioSpaceMinigameTests
{
	static MiniGame Game => MinigameManager.Instance.currentMinigame;

	static Play Start(string id)
	{
		var play = new Play();
		play.Start(new HostOptions { debugGame = id });
		play.Until(() => Playing, step: 1f / 60f);
		return play;
	}

	static bool Playing => Game != null && Game.state == MinigameStates.InPlay;

	static T[] Active<T>() where T : Component => Game.GetComponentsInChildren<T>();

	// Where the game's camera shows an object.
	static string Seen(Component c, float dx = 0f, float dy = 0f) =>
		Play.At(c.transform.position, Game.GetComponentInChildren<TouchCamera>().GetComponent<Camera>(), dx, dy);

	// The game ends with that result, its score reaches the interstitial, and the round goes on to the next minigame.
	static void Ends(Play play, bool won)
	{
		string id = Game.def.id;
		play.Until(() => play.Type("state").Contains("state: Interstitial"), step: 1f / 60f);
		play.Type("wait 0.1");
		Assert.Contains("Minigame:" + id + (won ? ":Won " : ":Lost 0"), play.Log);
		Assert.Equal(won ? 3 : 2, GameStateManager.Instance.Lives);
		int score = int.Parse(Regex.Match(play.Type("screen"), "Txt_LevelScore: \"(\\d+)\"").Groups[1].Value);
		Assert.True(won ? score > 0 : score == 0);
		play.Until(() => Playing && Game.def.id == id, step: 1f / 60f);
	}

	static void Check(string id, bool won, Action<Play> player)
	{
		using (Play play = Start(id))
		{
			play.Until(() => { if (Playing && player != null) player(play); return !Playing; }, step: 1f / 60f);
			Ends(play, won);
		}
	}

	// Taps every indicator once it can be tapped (early: as soon as it shows).
	static void TapIndicators(Play play, bool early = false)
	{
		foreach (KumbayaIndicator k in Active<KumbayaIndicator>())
			if (early || k.IsClickable)
				play.Type("tap " + Seen(k));
	}

	// The ` @X Y` points `screen` shows for the objects of those names.
	static Vector2[] Points(string screen, params string[] names) =>
		Regex.Matches(screen, @"^ *(\S+)[^@\n]*@(\d+) (\d+)$", RegexOptions.Multiline).Where(m => names.Contains(m.Groups[1].Value))
			.Select(m => new Vector2(float.Parse(m.Groups[2].Value), float.Parse(m.Groups[3].Value))).ToArray();

	static void TapAll<T>(Play play) where T : Component
	{
		foreach (T t in Active<T>())
			play.Type("tap " + Seen(t));
	}

	// What wins each game, as the player reads the screen.
	static readonly Dictionary<string, Action<Play>> Winners = new Dictionary<string, Action<Play>>
	{
		["Outdoors/Outdoors_Kumbaya"] = p => TapIndicators(p),
		["Outdoors/Outdoors_CarolConfusion"] = p => TapIndicators(p),
		["Rio/Rio_Capoeria"] = p => TapIndicators(p),
		["Outdoors/Outdoors_Climbing"] = TapAll<ClimbingIndicator>,
		["Outdoors/Outdoors_Salmon"] = TapAll<Salmon>,
		["Outdoors/Outdoors_Fire"] = p => p.Type("twist 360"),
		// The bar's '=' are the safe zone: tilt to put the pointer at its centre.
		["Outdoors/Outdoors_Marshmallow"] = p =>
		{
			string bar = Regex.Match(p.Type("screen"), "Bar: \"([-=|]+)\"").Groups[1].Value;
			p.Type("tilt " + (Enumerable.Range(0, bar.Length).Where(i => bar[i] != '-').Average() / 20.0 - 0.5) + " 0 -1");
		},
		// Hop when `screen` shows the next row's obstacle (a row is 250 up) under the crosser (its middle: away from a
		// crocodile's head); from the top row (1382 up), onto the far bank.
		["Outdoors/Outdoors_River"] = p =>
		{
			string screen = p.Type("screen");
			Vector2 me = Points(screen, "Crosser").Single();
			if (me.y > 1300f || Points(screen, "Croc(Clone)", "LongLog(Clone)", "MediumLog(Clone)", "ShortLog(Clone)")
				.Any(o => Mathf.Abs(o.y - me.y - 250f) < 10f && Mathf.Abs(o.x - me.x) < 40f))
				p.Type("tap 540 1500");
		},
		["Rio/Rio_Samba"] = p => Array.ForEach(Active<SambaFeather>(), f => p.Drag(Seen(f), Seen(f, 250f))),
		["Space/Space_CowAbduction"] = p => Array.ForEach(Active<SpaceAbductionCow>(), cow =>
		{
			if (cow.State == SpaceAbductionCow.Status.Abducted)
				p.Drag(Seen(cow), "540 500");
		}),
		["Space/Space_Extraction"] = p => Array.ForEach(Active<PluckableObject>(), polyp =>
		{
			if (!polyp.IsComplete())
				p.Drag(Seen(polyp), Seen(polyp, 0f, 250f));
		}),
		// Each dish (the first is hidden at the lowest difficulty) dragged to point at the next receiver.
		["Space/Space_Satellite"] = p =>
		{
			SatelliteReciever[] chain = Active<SatelliteReciever>();
			for (int i = 0; i + 1 < chain.Length; i++)
				if (chain[i].OwningSatellite.gameObject.activeInHierarchy)
					p.Drag(Seen(chain[i].OwningSatellite), Seen(chain[i + 1]));
		},
		["Space/Space_Tea"] = p => p.Type("press " + Seen(Active<SpaceTeaCharacter>()[0])),
	};

	// Kumbaya can't be lost: early taps only sound wrong. Carol is lost by them, the river by hopping into the water at
	// once; the others by doing nothing.
	[Theory]
	[InlineData("Outdoors/Outdoors_Kumbaya")]
	[InlineData("Outdoors/Outdoors_CarolConfusion")]
	[InlineData("Rio/Rio_Capoeria")]
	[InlineData("Outdoors/Outdoors_Climbing")]
	[InlineData("Outdoors/Outdoors_Fire")]
	[InlineData("Outdoors/Outdoors_Marshmallow")]
	[InlineData("Outdoors/Outdoors_River")]
	[InlineData("Outdoors/Outdoors_Salmon")]
	[InlineData("Rio/Rio_Samba")]
	[InlineData("Space/Space_CowAbduction")]
	[InlineData("Space/Space_Extraction")]
	[InlineData("Space/Space_Satellite")]
	[InlineData("Space/Space_Tea")]
	public void WonByItsInputAndLostWithout(string id)
	{
		Check(id, true, Winners[id]);
		Action<Play> wrong = null;
		if (id.EndsWith("Kumbaya") || id.EndsWith("CarolConfusion"))
			wrong = p => TapIndicators(p, true);
		if (id.EndsWith("River"))
			wrong = p => p.Type("tap 540 1500");
		Check(id, id.EndsWith("Kumbaya"), wrong);
	}

	// Rubbing after a wait shows on the fire's bar at once: the wait does not leave a deficit to make up first.
	[Fact]
	public void TheFireBarRisesWithTheFirstRubAfterAWait()
	{
		using (Play play = Start("Outdoors/Outdoors_Fire"))
		{
			play.Type("wait 3");
			play.Type("twist 90");
			float bar = Game.GetComponentInChildren<UnityEngine.UI.Slider>().value;
			Assert.True(bar > 0.2f, "bar at " + bar);
		}
	}

	// However long the game has run before, the first salmon leaps only after the initial delay (2.5 s at the start).
	[Fact]
	public void TheFirstSalmonLeapsAfterTheInitialDelay()
	{
		using (Play play = Start("Outdoors/Outdoors_Salmon"))
		{
			play.Type("wait 2.3");
			Assert.Empty(Active<Salmon>());
			play.Type("wait 0.3");
			Assert.Single(Active<Salmon>());
		}
	}

	// Shaken, the maracas are won; once the round goes faster (after the third), the time to shake them is shorter
	// (5.5 s, not the first difficulty's 7 s).
	[Fact]
	public void TheMaracasTimeShortensOnceTheRoundGoesFaster()
	{
		using (Play play = Start("Rio/Rio_Maracas"))
		{
			for (int won = 1; won <= 3; won++)
			{
				play.Until(() => Playing, step: 1f / 60f);
				for (int i = 0; Playing; i++)
					play.Type(i % 2 == 0 ? "tilt 1 0 -1" : "tilt -1 0 -1");
				Assert.Equal(won, play.Log.Split("Rio/Rio_Maracas:Won").Length - 1);
			}
			play.WaitFor("state", "state: Faster", 10f);
			play.Until(() => Playing, step: 1f / 60f);
			float played = 0f;
			for (; Playing; played += 0.1f)
				play.Type("wait 0.1");
			Assert.InRange(played, 5f, 6f);
		}
	}

	// A round from the Outdoors station on the map: its minigames follow one another (the station is reached through a
	// junction, where the safety game plays first).
	[Fact]
	public void AStationsRoundPlaysItsWorldsMinigames()
	{
		const string world = "Outdoors";
		using (Play play = Play.OnMap())
		{
			play.Type("tap 207 1209");
			play.Until(() => play.Type("click Btn_SafetyOK") != "" && play.Type("screen").Contains("Title_" + world + ": "), 40f, 1f / 60f);
			play.Type("click Btn_Play");
			play.Type("wait 3");
			play.Type("click Btn_Pledge");
			for (int i = 0; i < 2; i++)
			{
				play.Until(() => Playing, step: 1f / 60f);
				string id = Game.def.id;
				Assert.StartsWith(world + "/", id);
				Winners.TryGetValue(id, out Action<Play> player);
				play.Until(() => { if (Playing && player != null) player(play); return play.Type("state").Contains("state: Interstitial"); }, step: 1f / 60f);
				Assert.Contains("Minigame:" + id + (player != null ? ":Won" : ":"), play.Log);
			}
		}
	}

	// An empty scene with the minigames' camera.
	static TouchCamera Stage()
	{
		StandIn.RegisterScene("Stage", () => { });
		StandIn.LoadNow("Stage");
		var cam = new GameObject("Camera", typeof(Camera));
		cam.GetComponent<Camera>().orthographic = true;
		cam.transform.position = new Vector3(0f, 0f, -10f);
		return cam.AddComponent<TouchCamera>();
	}

	[Fact]
	public void AnIndicatorIsTappedOnlyInTheWindowAfterItsRingCloses()
	{
		using (var play = new Play())
		{
			var k = new GameObject("Ring", typeof(CircleCollider2D)).AddComponent<KumbayaIndicator>();
			k.touchCamera = Stage();
			string result = null;
			k.OnSuccessDelegate += _ => result = "success";
			k.OnFailDelegate += _ => result = "fail";
			k.OnTimedOutDelegate += _ => result = "timed out";
			foreach (var (tapAt, expected) in new[] { (0.5f, "fail"), (1.2f, "success"), (2f, "timed out") })
			{
				k.Show(1f, 0.3f, 0.1f);
				play.Type("wait " + tapAt);
				play.Type("tap 540 960");
				Assert.Equal(expected, result);
				Assert.False(k.gameObject.activeSelf);
			}
		}
	}

	// A drag on a dish reaches its receiver through the dish's DragEventListener and turns the dish to the finger;
	// power passes on only along a dish aimed at the next receiver.
	[Fact]
	public void ADraggedDishPowersTheNextReceiverOnceAimedAtIt()
	{
		using (var play = new Play())
		{
			Stage();
			var b = new GameObject("B", typeof(SatelliteReciever)).GetComponent<SatelliteReciever>();
			var a = new GameObject("A");
			a.SetActive(false);
			var dish = new GameObject("Dish", typeof(CircleCollider2D), typeof(DragEventListener));
			dish.transform.SetParent(a.transform);
			dish.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
			a.transform.position = new Vector3(-1f, 0f, 0f);
			b.transform.position = new Vector3(1f, 0f, 0f);
			b.Set("poweredLight", new GameObject("LightB"));
			var receiver = a.AddComponent<SatelliteReciever>().Set("owningSatellite", dish.transform).Set("next", b).Set("poweredLight", new GameObject("LightA"));
			a.SetActive(true);
			receiver.Powered = true;
			play.Type("wait 0.1");
			Assert.False(b.Powered);
			play.Type("press 540 1500");
			play.Type("move 900 960");
			play.Type("release");
			Assert.False(b.Powered);
			play.Type("press 348 960");
			play.Type("move 732 960");
			play.Type("release");
			Assert.True(b.Powered && receiver.IsComplete() && b.IsComplete());
		}
	}

	// The crocodile faces the way it swims: its body carries, its head bites.
	[Fact]
	public void TheCrocodileCarriesOnItsBodyAndBitesWithItsHead()
	{
		using (new Play())
		{
			Stage();
			var croc = new GameObject("Croc", typeof(BoxCollider2D));
			croc.GetComponent<BoxCollider2D>().size = new Vector2(2.4f, 0.8f);
			var head = new GameObject("Head", typeof(BoxCollider2D));
			head.transform.SetParent(croc.transform);
			head.transform.localPosition = new Vector3(0.9f, 0f, 0f);
			head.GetComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.8f);
			var obstacle = croc.AddComponent<RiverObstacle>().Set("head", head.GetComponent<Collider2D>());
			obstacle.SetTargetAtTime(new GameObject("River").AddComponent<MinigameOutdoorsRiver>(), 0, 0f, 0f, -1f);
			Vector3 back = new Vector3(0.9f, 0f, 0f), front = new Vector3(-0.9f, 0f, 0f);
			Assert.True(obstacle.Carries(back) && !obstacle.Bites(back));
			Assert.True(obstacle.Bites(front));
			Assert.False(obstacle.Carries(new Vector3(1.5f, 0f, 0f)));
		}
	}
}
