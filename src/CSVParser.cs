/*
 * Turns CSV text, from a string or a Resources text asset, into rows passed one at a time to an
 * OnParseRow callback, and can fold those rows into a key-to-value dictionary; the Resources
 * methods only load the asset, and ParseKeyValues wraps Parse with a callback of its own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



public static class CSVParser
{
	public static bool ParseFromResources(string path, CSVParser.OnParseRow onParseRow)
	{
		TextAsset textAsset = Resources.Load<TextAsset>(path);
		if (textAsset == null)
		{
			Debug.LogError(string.Format("Failed to find csv file from Resources at '{0}'", path));
			return false;
		}
		return CSVParser.Parse(textAsset.text, onParseRow);
	}

	public static bool Parse(string csvString, CSVParser.OnParseRow onParseRow)
	{
		string[] lines = csvString.Split(new char[] { '\n' });
		if (lines.Length == 0)
		{
			return false;
		}
		CSVParser.CSVFile file = new CSVParser.CSVFile()
		{
			rawString = csvString,
			lines = lines
		};
		// Starting at 1 skips the header line; a row's index is i - 1, so the first data row is 0,
		// and comment rows still use up an index.
		for (int i = 1; i < lines.Length; i++)
		{
			string line = lines[i].TrimEnd(new char[] { '\r' });
			// A literal backslash followed by n becomes a line break, so the text greet,Hi\nthere
			// gives the cell Hi, newline, there; every comma splits a cell.
			line = line.Replace("\\n", "\n");
			string[] cells = line.Split(new char[] { ',' });
			if (cells.Length != 0)
			{
				// Rows whose first cell starts with '#' are skipped; an empty line, such as one
				// after a trailing newline, still reaches the callback with id "".
				if (cells[0].Length <= 0 || cells[0][0] != '#')
				{
					CSVParser.CSVRow row = new CSVParser.CSVRow()
					{
						data = cells,
						index = i - 1
					};
					onParseRow(file, row);
				}
			}
		}
		return true;
	}

	public static Dictionary<string, string> ParseKeyValuesFromResources(string path, CSVParser.OnParseRow onParseRow = null)
	{
		TextAsset textAsset = Resources.Load<TextAsset>(path);
		if (textAsset == null)
		{
			Debug.LogError(string.Format("Failed to find csv file from Resources at '{0}'", path));
			return new Dictionary<string, string>();
		}
		return CSVParser.ParseKeyValues(textAsset.text, onParseRow);
	}

	public static Dictionary<string, string> ParseKeyValues(string csvString, CSVParser.OnParseRow onParseRow = null)
	{
		Dictionary<string, string> keyValues = new Dictionary<string, string>();
		CSVParser.Parse(csvString, (CSVParser.CSVFile file, CSVParser.CSVRow row) => {
			if (onParseRow != null)
			{
				onParseRow(file, row);
			}
			// The first value for an id is kept and repeats are only logged, though the caller's
			// callback already ran for them; cells past the second are ignored.
			if (keyValues.ContainsKey(row.id))
			{
				Debug.LogError(string.Format("duplicate id '{0}' in csv", row.id));
			}
			else if (row.data.Length != 1)
			{
				keyValues.Add(row.id, row.data[1]);
			}
			else
			{
				Debug.LogError(string.Format("csv id '{0}' is missing a value", row.id));
			}
		});
		return keyValues;
	}

	public struct CSVRow
	{
		public string[] data;

		public int index;

		public string id
		{
			get
			{
				return this.data[0];
			}
		}
	}

	public struct CSVFile
	{
		public string rawString;

		public string[] lines;
	}

	public delegate void OnParseRow(CSVParser.CSVFile file, CSVParser.CSVRow row);
}
