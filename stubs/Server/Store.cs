// Stands in for the game server's store data: the content charts (content/Dev/charts, found above
// the program) that the prices and recycle values are read from, as the client reads them.
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The content charts, each a tab-separated table with a header row: rows by DefID, as column name
/// to cell. Read once each, on first use.
/// </summary>
public static class Charts
{
	private static readonly Dictionary<string, Dictionary<string, Dictionary<string, string>>> _charts = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();

	private static string Folder
	{
		get
		{
			DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
			while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "content")))
			{
				dir = dir.Parent;
			}
			return Path.Combine(dir.FullName, "content", "Dev", "charts");
		}
	}

	public static Dictionary<string, Dictionary<string, string>> Rows(string inChart)
	{
		Dictionary<string, Dictionary<string, string>> rows;
		if (!_charts.TryGetValue(inChart, out rows))
		{
			rows = new Dictionary<string, Dictionary<string, string>>();
			string[] lines = File.ReadAllLines(Path.Combine(Folder, inChart + ".txt"));
			string[] columns = lines[0].Split('\t');
			for (int i = 1; i < lines.Length; i++)
			{
				string[] cells = lines[i].Split('\t');
				Dictionary<string, string> row = new Dictionary<string, string>();
				for (int c = 0; c < columns.Length && c < cells.Length; c++)
				{
					row[columns[c]] = cells[c];
				}
				if (cells[0].Length > 0)
				{
					rows[cells[0]] = row;
				}
			}
			_charts[inChart] = rows;
		}
		return rows;
	}

	/// <summary>
	/// The row with inDefID; null when the chart has none.
	/// </summary>
	public static Dictionary<string, string> Row(string inChart, string inDefID)
	{
		Dictionary<string, string> row;
		return Rows(inChart).TryGetValue(inDefID, out row) ? row : null;
	}

	/// <summary>
	/// A number cell; 0 when empty or missing, 1 for "true".
	/// </summary>
	public static int Int(Dictionary<string, string> inRow, string inColumn)
	{
		string cell;
		int value;
		if (!inRow.TryGetValue(inColumn, out cell))
		{
			return 0;
		}
		return int.TryParse(cell, out value) ? value : (cell.Equals("true", StringComparison.OrdinalIgnoreCase) ? 1 : 0);
	}
}
