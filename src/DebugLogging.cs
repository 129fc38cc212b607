/*
 * Routes messages by a chosen mode: None drops them, Console sends them to Unity's Debug log, and
 * OnScreen passes them to DebugConsole's static methods, with the prefix prepended first when one
 * was given.
 */
using UnityEngine;

public class DebugLogging
{
	public enum DebugTypes
	{
		None,
		Console, // Output messages to the standard Console
		OnScreen // Output messages on screen using the Debug Console on the scene
	}

	private DebugTypes debugType;

	private string prefix;

	public DebugLogging(DebugTypes _debugType, string _prefix = null)
	{
		this.debugType = _debugType;
		this.prefix = _prefix;

		// A nonempty prefix gets a trailing space, e.g. "[Net]" becomes "[Net] "; an empty prefix
		// is left as is.
		if (!string.IsNullOrEmpty(prefix) && !prefix.EndsWith(" "))
			prefix += " ";
	}

	public void Log(string _message)
	{
		Write(_message, DebugConsole.Log, Debug.Log);
	}

	public void LogWarning(string _message)
	{
		Write(_message, DebugConsole.LogWarning, Debug.LogWarning);
	}

	/// <summary>
	/// Both destinations come in as delegates so Log and LogWarning share one routing path.
	/// </summary>
	private void Write(string _message, System.Action<string> onScreen, System.Action<object> console)
	{
		if (debugType == DebugTypes.None)
			return;

		if(prefix != null)
			_message = prefix + _message;

		if (debugType == DebugTypes.OnScreen)
			onScreen(_message);
		else if (debugType == DebugTypes.Console)
			console(_message);
	}

	public void LogError(string _message)
	{
		if (debugType == DebugTypes.None)
			return;	

		if(prefix != null)
			_message = prefix + _message;

		switch (debugType)
		{
			case DebugTypes.OnScreen:
				DebugConsole.LogError(_message);
				break;

			case DebugTypes.Console:
				Debug.LogError(_message);
				break;
		}
	}
}
