using System.Collections.Generic;

// Base of the definition registries: reads comma-separated tables from Resources with CSVParser (first line a header,
// '#' rows are comments; rows with an empty first cell, such as a trailing blank line, are skipped).
public class BaseDefs
{
	public string name { get; private set; }

	protected void Init(string name)
	{
		this.name = name;
	}

	protected void Parse(string path, CSVParser.OnParseRow onParseRow)
	{
		CSVParser.ParseFromResources(path, delegate(CSVParser.CSVFile file, CSVParser.CSVRow row) {
			if (row.id.Trim().Length > 0)
				onParseRow(file, row);
		});
	}

	protected Dictionary<string, string> ParseKeyValues(string path)
	{
		return CSVParser.ParseKeyValuesFromResources(path);
	}
}
