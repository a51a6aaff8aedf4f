// Stand-in for the game's web/asset server (a plain stand-in, not a rebuilt game server).
// Reads the data tables the client downloads (data/tables/<name>.csv), so answers use the same
// levels, items and rewards as the client: header row, comma-separated values, one row a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Servers
{
	public sealed class Tables
	{
		readonly string m_Folder;

		public Tables(string dataFolder)
		{
			m_Folder = Path.Combine(dataFolder, "tables");
		}

		public List<Dictionary<string, string>> Read(string name)
		{
			List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
			string[] lines = File.ReadAllText(Path.Combine(m_Folder, name + ".csv")).TrimStart('\uFEFF').Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
			if (lines.Length == 0)
				return rows;
			string[] header = lines[0].Split(',');
			for (int i = 1; i < lines.Length; i++)
			{
				string[] values = lines[i].Split(',');
				if (values[0].Length == 0)
					continue;
				Dictionary<string, string> row = new Dictionary<string, string>();
				for (int j = 0; j < header.Length && j < values.Length; j++)
					row[header[j]] = values[j].Trim('"');
				rows.Add(row);
			}
			return rows;
		}

		public static int Int(Dictionary<string, string> row, string column)
		{
			return int.Parse(row[column], CultureInfo.InvariantCulture);
		}
	}
}
