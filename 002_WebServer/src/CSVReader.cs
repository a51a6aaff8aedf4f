/*
 * Loads a UTF-8 CSV file into one dictionary per data row, keyed by the names in the first line.
 * Returns null when the file is missing, and an empty list when there is only a header.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class CSVReader : MonoBehaviour {
	public static string SPLIT_RE = ",";
	/// <summary>
	/// Matches CRLF, LFCR, LF or CR, so mixed line endings all split into rows.
	/// </summary>
	public static string LINE_SPLIT_RE = "\\r\\n|\\n\\r|\\n|\\r";
	public static char[] TRIM_CHARS = new char[] {
		'"'
	};

	public static List<Dictionary<string, object>> Read(string file) {
		if (!System.IO.File.Exists(file)) {
			return null;
		}
		byte[] bytes = System.IO.File.ReadAllBytes(file);
		string content = System.Text.Encoding.UTF8.GetString(bytes);
		List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
		string[] lines = Regex.Split(content, CSVReader.LINE_SPLIT_RE);
		if (lines.Length <= 1) {
			return list;
		}
		string[] header = Regex.Split(lines[0], CSVReader.SPLIT_RE);
		for (int i = 1; i < lines.Length; i++) {
			string[] values = Regex.Split(lines[i], CSVReader.SPLIT_RE);
			// Rows with an empty first cell are skipped, including the blank line left by a
			// trailing newline.
			if (values.Length != 0 && !(values[0] == string.Empty)) {
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				// Extra cells beyond the header are dropped, and short rows produce fewer keys. If
				// a header name repeats, the later column overwrites the earlier one.
				for (int j = 0; j < header.Length && j < values.Length; j++) {
					string value = values[j];
					// Strips surrounding quotes and turns a literal backslash-n into a real
					// newline.
					value = value.TrimStart(CSVReader.TRIM_CHARS).TrimEnd(CSVReader.TRIM_CHARS).Replace("\\n", "\n");
					object parsed = value;
					int intValue;
					// Each value tries int first, then float, and otherwise stays a string. So "3"
					// becomes an int and "3.5" becomes a float.
					if (int.TryParse(value, out intValue)) {
						parsed = intValue;
					} else {
						float floatValue;
						if (float.TryParse(value, out floatValue)) {
							parsed = floatValue;
						}
					}
					dictionary[header[j]] = parsed;
				}
				list.Add(dictionary);
			}
		}
		return list;
	}
}
