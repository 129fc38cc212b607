using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using BELMEZA.Minigame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The Track, Water and Winter minigames, Falling Stars and Yeti Waxing, each played alone in the debug round
// (a win, then a loss) through the host's commands, reading the screen as a player would.
public class TrackWaterWinterMinigameTests
{
	static MiniGame Current => MinigameManager.Instance.currentMinigame;

	// Runs frames until a minigame other than `after` is in play.
	static MiniGame InPlay(Play play, MiniGame after = null)
	{
		play.Until(() => Current && Current != after && Current.state == MinigameStates.InPlay, 40f, 0.05f);
		return Current;
	}

	static bool Playing(MiniGame game) => game && game.state == MinigameStates.InPlay;

	static Transform Find(MiniGame game, string path) => game.transform.Find(path);

	// Plays the minigame to a win, then (the debug round plays it again) to a loss: the win's score reaches the
	// interstitial and the round's score; the loss adds nothing and takes a life.
	static void WinThenLose(string id, Action<Play, MiniGame> win, Action<Play, MiniGame> lose = null)
	{
		using (var play = new Play())
		{
			play.Start(new HostOptions { debugGame = id });
			MiniGame game = InPlay(play);
			win(play, game);
			play.WaitFor("state", "state: Interstitial", 20f);
			int score = GameStateManager.Instance.Score;
			Assert.True(score > 0, id + " was not won");
			Assert.Contains("Minigame:" + id + ":Won " + score, play.Log);
			Assert.Contains("Txt_LevelScore: \"" + score, play.Type("screen"));
			game = InPlay(play, game);
			lose?.Invoke(play, game);
			play.Until(() => play.Log.Contains(id + ":Lost"), 40f, 0.1f);
			Assert.Contains("Minigame:" + id + ":Lost", play.Log);
			Assert.Equal(score, GameStateManager.Instance.Score);
			Assert.Equal(2, GameStateManager.Instance.Lives);
		}
	}

	static void Tilt(Play play, float x) => play.Type(string.Format(CultureInfo.InvariantCulture, "tilt {0} 0 -1", x));

	// The side the object leans to a moment after play starts.
	static float Lean(Play play, Transform leaning)
	{
		play.Type("wait 0.2");
		return Mathf.Sign(leaning.rotation.DeltaZRotation(Quaternion.identity));
	}

	// Tilts against the lean long enough to stop it (the tilt adds up each frame), then levels.
	static void StopTheLean(Play play, Transform leaning)
	{
		Tilt(play, 0.3f * Lean(play, leaning));
		play.Type("wait 1");
		Tilt(play, 0f);
	}

	// The ` @X Y` points `screen` shows for the objects of that name.
	static Vector2[] Points(string screen, string name) =>
		Regex.Matches(screen, @"^ *(\S+)[^@\n]*@(\d+) (\d+)$", RegexOptions.Multiline).Where(m => m.Groups[1].Value == name)
			.Select(m => new Vector2(float.Parse(m.Groups[2].Value), float.Parse(m.Groups[3].Value))).ToArray();

	// Taps whenever `screen` shows the hazard coming near (up to 2.5 right of the middle: the jump clip keeps the rider
	// airborne over it); returns how many came into view after it showed waiting out of it, as `waiting`.
	static int JumpEach(Play play, MiniGame game, string waiting)
	{
		int came = 0;
		bool away = false;
		while (Playing(game))
		{
			string screen = play.Type("screen");
			Vector2[] p = Points(screen, waiting.Split(' ')[0]);
			if (screen.Contains(" " + waiting + "\n"))
				away = true;
			else if (p.Length > 0 && away)
			{
				came++;
				away = false;
			}
			play.Type(p.Length > 0 && p[0].x > 540f && p[0].x < 1020f ? "tap " + p[0].x + " " + p[0].y : "wait 0.05");
		}
		return came;
	}

	[Fact]
	public void TrackDynamite() => WinThenLose("Track/Track_Dynamite", (play, g) =>
		play.Drag(Play.At(Find(g, "PlayerArm").position), Play.At(Find(g, "OtherArm").position)));

	// Each Vault in turn is won by a swipe up while the bar is in the middle.
	[Fact]
	public void TrackVault()
	{
		using (var play = new Play())
		{
			play.Start(new HostOptions { debugGame = "Track/Track_Vault" });
			MiniGame game = null;
			for (int won = 1; won <= 2; won++)
			{
				game = InPlay(play, game);
				Slider bar = Find(game, "Bar").GetComponent<Slider>();
				while (Playing(game) && Mathf.Abs(bar.value - 0.5f) > 0.05f)
					play.Type("wait 0.01");
				play.Type("swipe up");
				Assert.Equal(won, play.Log.Split("Track/Track_Vault:Won").Length - 1);
			}
		}
	}

	[Fact]
	public void TrackJerk() => WinThenLose("Track/Track_Jerk", (play, g) => StopTheLean(play, Find(g, "Gameplay/Body")));

	[Fact]
	public void FallingStars() => WinThenLose("Outdoors/Outdoors_FallingStars", (play, g) => StopTheLean(play, Find(g, "Tree")));

	[Fact]
	public void WaterRodeo() => WinThenLose("Water/Water_Rodeo", (play, g) =>
	{
		Tilt(play, 0.375f * Lean(play, Find(g, "Rider")));
		while (Playing(g))
			play.Type("wait 0.1");
		Tilt(play, 0f);
	});

	// The finger keeps the diver on the far side from the next mine (or the one passing it) that `screen` shows.
	[Fact]
	public void WaterMagnet() => WinThenLose("Water/Water_Magnet", (play, g) =>
	{
		play.Type("press 540 300");
		while (Playing(g))
		{
			string screen = play.Type("screen");
			float diver = Points(screen, "Diver").Single().y;
			Vector2[] next = Points(screen, "Mine(Clone)").Where(m => m.y > diver - 192f).OrderBy(m => m.y).Take(1).ToArray();
			if (next.Length > 0)
				play.Type(next[0].x < 540f ? "move 900 300" : "move 180 300");
			play.Type("wait 0.1");
		}
		play.Type("release");
	}, (play, g) => play.Type("press " + Points(play.Type("screen"), "Mine(Clone)")[0].x + " 300"));

	[Fact]
	public void WaterSaving() => WinThenLose("Water/Water_Saving", (play, g) =>
	{
		while (Playing(g))
		{
			foreach (Transform swimmer in g.transform.Cast<Transform>().Where(t => t.name.StartsWith("Swimmer") && Mathf.Abs(t.position.x) > 0.5f))
				play.Drag(Play.At(swimmer.position), Play.At(new Vector3(0f, swimmer.position.y)));
			play.Type("wait 0.2");
		}
	});

	[Fact]
	public void WaterShark() => WinThenLose("Water/Water_Shark", (play, g) => Assert.True(JumpEach(play, g, "Shark <Swim>") > 1));

	[Fact]
	public void WinterSkating() => WinThenLose("Winter/Winter_Skating", (play, g) => Assert.True(JumpEach(play, g, "Crack <Idle>") > 1));

	[Fact]
	public void WinterAvalanche() => WinThenLose("Winter/Winter_Avalanche", (play, g) =>
	{
		foreach (Animator shutter in g.GetComponentsInChildren<Animator>().Where(a => a.CurrentStateName == "Open"))
			play.Type("tap " + Play.At(shutter.transform.position));
	});

	[Fact]
	public void WinterCurling() => WinThenLose("Winter/Winter_Curling", (play, g) =>
	{
		play.Type("press 540 500");
		for (int i = 0; i < 3; i++)
		{
			play.Type("move 540 1400");
			play.Type("move 540 500");
		}
		play.Type("release");
	});

	// Where the device does not report its screen density, a press alone does not win Curling: the bar fills as the
	// player sweeps; and a tap that slips a few pixels is no swipe for Vault.
	[Fact]
	public void WhereTheScreenDensityIsUnknownCurlingIsWonBySweepingAndASlippedTapIsNoSwipe()
	{
		Screen.dpi = 0f;
		try
		{
			using (var play = new Play())
			{
				play.Start(new HostOptions { debugGame = "Winter/Winter_Curling" });
				MiniGame game = InPlay(play);
				Slider bar = Find(game, "SweepBar").GetComponent<Slider>();
				play.Type("press 540 500");
				play.Type("wait 0.2");
				Assert.True(Playing(game) && bar.value > 0f && bar.value < 1f, "swept " + bar.value);
				for (int i = 0; i < 3; i++)
				{
					play.Type("move 540 1400");
					play.Type("move 540 500");
				}
				play.Type("release");
				Assert.Contains("Minigame:Winter/Winter_Curling:Won", play.Log);
			}
			using (var play = new Play())
			{
				play.Start(new HostOptions { debugGame = "Track/Track_Vault" });
				MiniGame game = InPlay(play);
				Slider bar = Find(game, "Bar").GetComponent<Slider>();
				while (Playing(game) && Mathf.Abs(bar.value - 0.5f) > 0.05f)
					play.Type("wait 0.01");
				play.Type("press 540 960");
				play.Type("move 540 964");
				play.Type("release");
				Assert.DoesNotContain("Track/Track_Vault:Won", play.Log);
			}
		}
		finally
		{
			Screen.dpi = 320f;
		}
	}

	[Fact]
	public void WinterPenguin() => WinThenLose("Winter/Winter_Penguin", (play, g) =>
	{
		for (int i = 0; i < 15; i++)
			play.Type("tap");
	});

	// Each tree in turn, until it has passed: the skier waits on the side it does not reach (the view keeps him
	// within 0.81 of the middle; a tree fills one of the 0.5-wide columns from -2.5).
	[Fact]
	public void WinterSlalem() => WinThenLose("Winter/Winter_Slalem", (play, g) =>
	{
		Transform skier = Find(g, "Skier");
		while (Playing(g))
		{
			Transform next = Find(g, "Obstacles").Cast<Transform>().Where(t => t.position.y < skier.position.y + 0.5f).OrderByDescending(t => t.position.y).FirstOrDefault();
			bool leftBlocked = next != null && Mathf.Approximately(next.position.x, -1f);
			Tilt(play, leftBlocked ? 0.5f : -0.5f);
			play.Type("wait 0.05");
		}
		Tilt(play, 0f);
	});

	[Fact]
	public void YetiWaxing() => WinThenLose("Winter/Winter_YetiWaxing", (play, g) =>
	{
		foreach (YetiWaxStrip strip in g.GetComponentsInChildren<YetiWaxStrip>())
			play.Drag(Play.At(strip.transform.position), Play.At(strip.transform.position + Vector3.up * 2f));
	});

	// A short pull lets the strip stick back; a long one rips it off.
	[Fact]
	public void AWaxStripSticksBackUnlessPulledFarEnough()
	{
		using (var play = new Play())
		{
			play.Start(new HostOptions { debugGame = "Winter/Winter_YetiWaxing" });
			YetiWaxStrip strip = InPlay(play).GetComponentsInChildren<YetiWaxStrip>().First();
			Vector3 home = strip.transform.position;
			play.Drag(Play.At(home), Play.At(home + Vector3.up));
			Assert.Equal(home, strip.transform.position);
			Assert.False(strip.IsComplete());
			play.Drag(Play.At(home), Play.At(home + Vector3.left * 1.6f));
			Assert.True(strip.IsComplete());
			Assert.False(strip.gameObject.activeSelf);
		}
	}

	// A swimmer dragged out past a flag is in trouble at once, and its own defeat outro shows.
	[Fact]
	public void ASwimmerDraggedPastAFlagFailsWithItsOutro()
	{
		using (var play = new Play())
		{
			play.Start(new HostOptions { debugGame = "Water/Water_Saving" });
			MiniGame game = InPlay(play);
			Transform shark = Find(game, "Swimmer_2");
			float y = shark.position.y;
			play.Drag(Play.At(shark.position), Play.At(new Vector3(2f, y)));
			Assert.Equal(y, shark.position.y);
			for (int i = 0; i < 60 && !play.Type("screen").Contains("Outro_Shark"); i++)
				play.Type("wait 0.1");
			Assert.Contains("Outro_Shark: \"Shark!\"", play.Type("screen"));
		}
	}

	// The diver follows the finger's x, kept within the lanes.
	[Fact]
	public void TheDiverStaysWithinTheLanes()
	{
		using (var play = new Play())
		{
			play.Start(new HostOptions { debugGame = "Water/Water_Magnet" });
			MiniGame game = InPlay(play);
			play.Type("press 10 300");
			Assert.Equal(-2f, Find(game, "Diver").position.x);
		}
	}
}
