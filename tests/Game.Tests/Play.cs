using System;
using System.IO;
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
		TournamentTests.ForgetClient();
		GameHost.Start(options);
		StandIn.LogWritten += (type, text) => output.WriteLine(text);
	}

	public string Type(string command)
	{
		var reply = new StringWriter();
		GameHost.Execute(command, reply);
		return reply.ToString();
	}

	public string Log => string.Join("\n", StandIn.Log);

	public void Dispose()
	{
		StandIn.Reset();
		if (!keepData && Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
	}
}
