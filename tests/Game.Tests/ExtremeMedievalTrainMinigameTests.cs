/*
 * Plays single minigames in debug rounds and checks one winning and one losing way of playing
 * each. The inputs are simulated tilt, drag, tap and press commands, aimed at the world positions
 * of objects found by name. Begin waits until the minigame is in play. Outcome then steps time in
 * 0.05 s slices, calling an optional per-step move, until the minigame leaves InPlay, and
 * cross-checks the result against the score shown on the interstitial. Turn and TapTrainTargets
 * turn scene geometry into pointer commands. The last tests check single behaviours of helper
 * components.
 */
using System;
using System.Globalization;
using System.Linq;
using BELMEZA.Minigame;
using UnityEngine;
using Xunit;

// The Extreme, Medieval, Train-safety and wheel minigames, each played alone (the debug round) to a win and to a loss through the host's commands, looking
// at the screen as a player does; then the rules the helper classes keep.
public class ExtremeMedievalTrainMinigameTests
{
	/// <summary>
	/// Both are properties, so each use reads the manager's current minigame at that moment.
	/// </summary>
	static MinigameManager Manager => MinigameManager.Instance;
	static MiniGame Game => Manager.currentMinigame;

	static Play Begin(string id)
	{
		var play = new Play();
		play.Start(new HostOptions { debugGame = id });
		// Polls every 0.05 s until the manager reports InPlay, so the test's first input lands
		// during play.
		play.Until(() => Manager.State == MinigameStates.InPlay, step: 0.05f);
		return play;
	}

	// Plays on (each: the player's move every 0.05 s) until the game ends, its outro shows what is named, and its score
	// shows on the interstitial (0 on a loss); returns whether it was won.
	static bool Outcome(Play play, Action each = null, string shows = null)
	{
		play.Until(() =>
		{
			// The state is checked before the move, so no move is made once the game has ended.
			if (Manager.State != MinigameStates.InPlay) return true;
			each?.Invoke();
			return false;
		}, step: 0.05f);
		bool won = Manager.WasLastGameWon;
		if (shows != null) play.Until(() => play.Type("screen").Contains(shows), step: 0.05f);
		play.Until(() => play.Type("screen").Contains("Txt_LevelScore"), step: 0.05f);
		int score = GameStateManager.Instance.Score; // each play is one game, from 0
		// The shown score must equal the manager's score, and only a win may score above 0. A win
		// scoring 100 passes, a loss scoring 0 passes, and a loss with any positive score fails.
		Assert.Contains("Txt_LevelScore: \"" + score + "\"", play.Type("screen"));
		Assert.Equal(won, score > 0);
		return won;
	}

	/// <summary>
	/// Searches every child, inactive ones included, and takes the first with exactly that name.
	/// First throws if nothing matches.
	/// </summary>
	static T Find<T>(string name) where T : Component =>
		Game.GetComponentsInChildren<Transform>(true).First(t => t.name == name).GetComponent<T>();

	// Drags round the wheel at radius r, 30 degrees a frame; turns > 0 is counter-clockwise.
	static void Turn(Play play, Transform wheel, float turns, float r)
	{
		// Presses at angle 0 on the circle, then moves 30 degrees a step, twelve steps per turn,
		// rounded up. For turns 1.2 that is ceil(14.4) = 15 moves, or 450 degrees. A negative
		// turns walks the angles the other way.
		Vector3 c = wheel.position;
		play.Type("press " + Play.At(c + Vector3.right * r));
		for (int i = 1; i <= Mathf.CeilToInt(Mathf.Abs(turns) * 12f); i++)
		{
			float a = Mathf.Sign(turns) * i * 30f * Mathf.Deg2Rad;
			play.Type("move " + Play.At(c + new Vector3(Mathf.Cos(a), Mathf.Sin(a)) * r));
		}
		play.Type("release");
	}

	// The Train games' targets, seen through the game's own camera: limbs shown, beans a step or more forward.
	static void TapTrainTargets(Play play)
	{
		// Positions are turned into screen points through the minigame's own camera, because the
		// Train tests move the main camera away.
		Camera camera = Game.GetComponentInChildren<Camera>();
		foreach (Transform t in Game.GetComponentsInChildren<Transform>())
			if (t.name.StartsWith("Limb_") || t.GetComponent<StayingBehindBean>() && t.localPosition.y < 1.5f)
				play.Type("tap " + Play.At(t.position, camera));
	}

	/// <summary>
	/// Clamps both axes to [-1, 1] and formats them with the invariant culture, so the decimal
	/// point is a dot on any locale. Tilt(2, -0.25) gives "tilt 1 -0.25".
	/// </summary>
	static string Tilt(float x, float y) =>
		"tilt " + Mathf.Clamp(x, -1f, 1f).ToString(CultureInfo.InvariantCulture) + " " + Mathf.Clamp(y, -1f, 1f).ToString(CultureInfo.InvariantCulture);

	[Fact]
	public void Parachute_TiltingToTheBagWins_NoTiltLoses()
	{
		using (Play play = Begin("Extreme/Extreme_Parachute"))
		{
			Transform player = Find<Transform>("Player"), bag = Find<Transform>("Bag");
			Vector3 last = player.position;
			Assert.True(Outcome(play, () =>
			{
				// A damped steer: tilt toward the bag at 0.4 per unit of distance, minus 0.25 of
				// the velocity measured over the last 0.05 s step. The player therefore slows as
				// it nears the bag instead of overshooting it.
				Vector3 velocity = (player.position - last) / 0.05f, aim = (bag.position - player.position) * 0.4f - velocity * 0.25f;
				last = player.position;
				play.Type(Tilt(aim.x, aim.y));
			}));
		}
		using (Play play = Begin("Extreme/Extreme_Parachute"))
			Assert.False(Outcome(play));
	}

	[Fact]
	public void Walking_TiltingAgainstTheSlideWins_NoTiltFallsOff()
	{
		using (Play play = Begin("Extreme/Extreme_Walking"))
		{
			Transform walker = Find<Transform>("Walker");
			// Tilts against the walker's sideways offset, twice as hard. An offset of x = 0.3
			// gives a tilt of -0.6, and any offset of 0.5 or more hits the clamp.
			Assert.True(Outcome(play, () => play.Type(Tilt(-2f * walker.localPosition.x, 0f))));
		}
		using (Play play = Begin("Extreme/Extreme_Walking"))
			Assert.False(Outcome(play, null, "Outro_Fall"));
	}

	[Fact]
	public void BlackSmithery_HoldingStillWins_WobblingLoses()
	{
		using (Play play = Begin("Medieval/Medieval_BlackSmithery"))
			Assert.True(Outcome(play));
		using (Play play = Begin("Medieval/Medieval_BlackSmithery"))
		{
			// Half a forward tilt is held for the whole minigame.
			play.Type("tilt 0 0.5");
			Assert.False(Outcome(play));
		}
	}

	[Fact]
	public void Potion_StirringCounterClockwiseWins_ClockwiseLoses()
	{
		using (Play play = Begin("Medieval/Medieval_Potion"))
		{
			Turn(play, Find<Transform>("Cauldron"), 4f, 1.5f);
			Assert.True(Outcome(play));
		}
		using (Play play = Begin("Medieval/Medieval_Potion"))
		{
			Turn(play, Find<Transform>("Cauldron"), -4f, 1.5f);
			Assert.False(Outcome(play));
		}
	}

	[Fact]
	public void Hammer_SpinningCounterClockwiseWins_ClockwiseLosesWithTheDefeatShown()
	{
		using (Play play = Begin("Track/Track_Hammer"))
		{
			Turn(play, Find<Transform>("Hammer"), 4f, 1.5f);
			Assert.True(Outcome(play));
		}
		using (Play play = Begin("Track/Track_Hammer"))
		{
			Turn(play, Find<Transform>("Hammer"), -4f, 1.5f);
			Assert.False(Outcome(play, null, "Outro_Fail"));
		}
	}

	[Fact]
	public void Rack_TurningEveryWheelEitherWayWins_OneWheelLeftLoses()
	{
		// Alternate wheels turn in opposite directions, 1.2 turns each at radius 0.6, to show that
		// direction does not matter. The losing run turns only the first three.
		string[] wheels = { "Wheel_Arm_L", "Wheel_Arm_R", "Wheel_Leg_L", "Wheel_Leg_R" };
		using (Play play = Begin("Medieval/Medieval_Rack"))
		{
			for (int i = 0; i < wheels.Length; i++)
				Turn(play, Find<Transform>(wheels[i]), i % 2 == 0 ? 1.2f : -1.2f, 0.6f);
			Assert.True(Outcome(play));
		}
		using (Play play = Begin("Medieval/Medieval_Rack"))
		{
			for (int i = 0; i < 3; i++)
				Turn(play, Find<Transform>(wheels[i]), 1.2f, 0.6f);
			Assert.False(Outcome(play));
		}
	}

	[Fact]
	public void GoTRack_TappingEveryTieThreeTimesWins_TwoTiesLoses()
	{
		using (Play play = Begin("Medieval/Medieval_GoTRack"))
		{
			// i % 3 clicks ties 0, 1 and 2 in turn, three times each. The losing run's i % 2
			// clicks only ties 0 and 1, three times each.
			for (int i = 0; i < 9; i++)
				play.Type("click Btn_Tie" + i % 3);
			Assert.True(Outcome(play));
		}
		using (Play play = Begin("Medieval/Medieval_GoTRack"))
		{
			for (int i = 0; i < 6; i++)
				play.Type("click Btn_Tie" + i % 2);
			Assert.False(Outcome(play));
		}
	}

	[Fact]
	public void TrainForcing_TouchingEachLimbAfterTheDoorsCloseWins_NoTouchLoses()
	{
		using (Play play = Begin("Train/Train_Forcing"))
		{
			// No limb is on screen when play starts.
			Assert.DoesNotContain("Limb_", play.Type("screen"));
			Camera.main.transform.position = new Vector3(0f, 50f, -10f); // as on the map, the main camera looks elsewhere
			Assert.True(Outcome(play, () => TapTrainTargets(play)));
		}
		using (Play play = Begin("Train/Train_Forcing"))
			Assert.False(Outcome(play));
	}

	[Fact]
	public void StayingBehind_TappingBeansBackWins_ABeanReachingTheEdgeLoses()
	{
		using (Play play = Begin("Train/Train_StayingBehind"))
		{
			Camera.main.transform.position = new Vector3(0f, 50f, -10f);
			Assert.True(Outcome(play, () => TapTrainTargets(play)));
		}
		using (Play play = Begin("Train/Train_StayingBehind"))
			Assert.False(Outcome(play, null, "<Dead>"));
	}

	[Fact]
	public void InsectoidMash_PullingEveryBugOffWins_TappingThemLoses()
	{
		using (Play play = Begin("Space/Space_InsectoidMash"))
		{
			// Four bugs are each dragged 1.5 right and 0.5 up from where they sit. The losing run
			// only taps them, and that pops none.
			Assert.Equal(4, Game.GetComponentsInChildren<InsectoidMashBug>().Length);
			foreach (InsectoidMashBug bug in Game.GetComponentsInChildren<InsectoidMashBug>())
			{
				play.Drag(Play.At(bug.transform.position), Play.At(bug.transform.position + new Vector3(1.5f, 0.5f)));
			}
			Assert.True(Outcome(play));
		}
		using (Play play = Begin("Space/Space_InsectoidMash"))
		{
			foreach (InsectoidMashBug bug in Game.GetComponentsInChildren<InsectoidMashBug>())
				play.Type("tap " + Play.At(bug.transform.position));
			Assert.DoesNotContain(Game.GetComponentsInChildren<InsectoidMashBug>(), b => b.Popped);
			Assert.False(Outcome(play));
		}
	}

	[Fact]
	public void StayingBehindBean_StepsForwardAfterItsIdle_APressSendsItBackAStep()
	{
		using (Play play = Begin("Train/Train_StayingBehind"))
		{
			StayingBehindBean[] beans = Game.GetComponentsInChildren<StayingBehindBean>();
			// Waits for a bean to step forward to local y 1 or below and taps it. After 0.45 s it
			// must be back at y 2, to two decimals.
			play.Until(() => beans.Any(b => b.transform.localPosition.y <= 1f), step: 0.05f);
			StayingBehindBean bean = beans.First(b => b.transform.localPosition.y <= 1f);
			play.Type("tap " + Play.At(bean.transform.position));
			play.Type("wait 0.45");
			Assert.Equal(2f, bean.transform.localPosition.y, 2);
		}
	}

	[Fact]
	public void ParachuteObstacle_KnocksThePlayerAwayFromTheBag()
	{
		using (Play play = Begin("Extreme/Extreme_Parachute"))
		{
			Transform player = Find<Transform>("Player"), bag = Find<Transform>("Bag");
			// Places the player half a unit right of the left bird. After 0.1 s it must have moved
			// more than 0.2 along the direction from the bag to the player.
			player.position = Find<Transform>("Bird_Left").position + new Vector3(0.5f, 0f);
			Vector3 before = player.position, away = (player.position - bag.position).normalized;
			play.Type("wait 0.1");
			Assert.True(Vector3.Dot(player.position - before, away) > 0.2f);
		}
	}
}
