using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the game through the host as a player does: start with options, type commands, read what it prints.
public class Play : IDisposable
{
	readonly string dataPath;
	readonly bool keepData;
	readonly StringWriter output = new StringWriter();

	// With a data folder given, the saves are kept when the play ends (for a restart).
	public Play(string dataPath = null)
	{
		keepData = dataPath != null;
		this.dataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	}

	public void Start(HostOptions options = null)
	{
		options = options ?? new HostOptions();
		options.dataPath = dataPath;
		ForgetTournamentClient();
		GameHost.Start(options);
		StandIn.LogWritten += (type, text) => output.WriteLine(text);
	}

	// The events client's statics start as in a new process (the tests start the game many times in one).
	static void ForgetTournamentClient()
	{
		const BindingFlags any = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
		ValreVoManager.startState = ValreVoManager.StartStates.RegOrAuth;
		foreach (var (field, value) in new (string, object)[] { ("currentMatch", new ValreVoManager.MatchInfo(null, null)), ("currentSessionId", null),
			("highestScore", 0), ("activeWebRequests", 0), ("awardedPrizeClaimTimes", new Dictionary<string, float>()) })
			typeof(ValreVoManager).GetField(field, any).SetValue(null, value);
		typeof(ValreVoManager).GetProperty("lastTournamentEntered", any).SetValue(null, null);
	}

	public string Type(string command)
	{
		var reply = new StringWriter();
		GameHost.Execute(command, reply);
		return reply.ToString();
	}

	public string Log => string.Join("\n", StandIn.Log);

	// A new play, started with the options and walked to the map.
	public static Play OnMap(HostOptions options = null, string dataPath = null)
	{
		var play = new Play(dataPath);
		play.Start(options);
		play.ToMap();
		return play;
	}

	// From the title to the map: Play, the one-time update popup closed, the train's first move (to Extreme) made.
	public void ToMap()
	{
		foreach (string command in new[] { "wait 2", "click Btn_Play", "wait 3", "click Btn_Confirm", "wait 3" })
			Type(command);
	}

	// Runs frames, step seconds at a time, until done (at most seconds).
	public void Until(Func<bool> done, float seconds = 60f, float step = 0.25f)
	{
		for (float t = 0f; !done(); t += step)
		{
			Assert.True(t < seconds, "timed out in " + GameHost.State());
			Type("wait " + step.ToString(CultureInfo.InvariantCulture));
		}
	}

	// Runs frames until what the command prints holds `what`; returns that.
	public string WaitFor(string command, string what, float seconds = 60f)
	{
		string text = Type(command);
		for (float t = 0; t < seconds && !text.Contains(what); t += 0.5f)
			text = Type("wait 0.5") + Type(command);
		Assert.Contains(what, text);
		return text;
	}

	// The screen point ("x y") where the camera (the main one unless given) shows a world point, moved by dx, dy pixels.
	public static string At(Vector3 world, Camera camera = null, float dx = 0f, float dy = 0f)
	{
		Vector3 s = (camera ?? Camera.main).WorldToScreenPoint(world);
		return (s.x + dx).ToString("0", CultureInfo.InvariantCulture) + " " + (s.y + dy).ToString("0", CultureInfo.InvariantCulture);
	}

	// A press at one screen point, moved to another, released.
	public void Drag(string from, string to)
	{
		Type("press " + from);
		Type("move " + to);
		Type("release");
	}

	public void Dispose()
	{
		StandIn.Reset();
		if (!keepData && Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
	}
}
