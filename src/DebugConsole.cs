/*
 * Keeps a list of colored log lines and draws them top to bottom with IMGUI, one label per line
 * inside a padded screen rect. Messages are split on newlines when added. Line height and the
 * maximum line count are measured on the first draw that has entries, and the oldest lines are
 * pruned from the front so the rest fit.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugConsole : MonoBehaviour
{
	private const float PaddingX = 10;
	private const float PaddingY = 10;
	private const float SpacingY = 0;

	private int maxCount;
	private float lineHeight;

	public enum LogTypes
	{
		Regular,
		Warning,
		Error
	}

	public class DebugLogEntry
	{
		public string message;
		public LogTypes logType;

		public DebugLogEntry(string _message, LogTypes _logType)
		{
			message = _message;
			logType = _logType;
		}
	}

	private List<DebugLogEntry> entries = new List<DebugLogEntry>();

	/// <summary>
	/// Size is read from Screen once, when the component wakes, and not updated later.
	/// </summary>
	private Rect rect;

	private void Prune()
	{
		// Drops from the front, e.g. 30 entries with maxCount 25 removes indices 0 to 4.
		if (entries.Count > maxCount)
			entries.RemoveRange(0, entries.Count - maxCount);
	}

	private void ClearEntries()
	{
		entries.Clear();
	}

	private void AddEntry(DebugLogEntry entry)
	{
		// A multi-line message becomes one entry per line, each keeping the original log type.
		if (entry.message.Contains("\n"))
		{
			string[] seperatedMessages = entry.message.Split('\n');
			for (int i = 0; i < seperatedMessages.Length; i++)
			{
				DebugLogEntry newEntry = new DebugLogEntry(seperatedMessages[i], entry.logType);
				entries.Add(newEntry);
			}
		}
		else
		{
			entries.Add(entry);
		}
	}

	public static void Log(string message)
	{
	}

	public static void LogWarning(string message)
	{
	}

	public static void LogError(string message)
	{
	}

	public static void Clear()
	{
	}

    private void Awake()
    {
		rect = new Rect(PaddingX, PaddingY, Screen.width - (PaddingX * 2), Screen.height - (PaddingY * 2));
		Destroy(this);
    }

    private void OnGUI()
	{
		if (entries.Count == 0) return;

		// Measured once from the first entry, so every line is assumed to be that tall; maxCount
		// below is derived from it.
		if (lineHeight == 0)
			lineHeight = GUI.skin.label.CalcHeight(new GUIContent(entries[0].message), rect.width);

		if (maxCount == 0)
			maxCount = (int)((Screen.height - (PaddingY * 2)) / lineHeight);
		Prune();

		// rect serves as a moving cursor, so y is reset each frame before stepping down one
		// lineHeight per entry.
		rect.y = PaddingY;
		for (int i = 0; i < entries.Count; i++)
		{
			DebugLogEntry entry = entries[i];
			switch (entry.logType)
			{
				case LogTypes.Regular: GUI.color = Color.white; break;
				case LogTypes.Warning: GUI.color = Color.yellow; break;
				case LogTypes.Error: GUI.color = Color.red; break;
			}
			GUI.Label(rect, entry.message);
			rect.y += lineHeight;
		}
	}
}
