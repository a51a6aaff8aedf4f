using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Loads a CSV file into one dictionary per data row, keyed by the header row's column names.
/// </summary>
public class CSVReader : MonoBehaviour {
	public static string SPLIT_RE = ",";
	public static string LINE_SPLIT_RE = "\\r\\n|\\n\\r|\\n|\\r";
	public static char[] TRIM_CHARS = new char[] {
		'"'
	};

	public static List<Dictionary<string, object>> Read(string file) {
		// A missing file gives null; a file with only a header gives an empty list.
		if (!System.IO.File.Exists(file)) {
			return null;
		}
		byte[] bytes = System.IO.File.ReadAllBytes(file);
		string @string = System.Text.Encoding.UTF8.GetString(bytes);
		List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
		string[] array = Regex.Split(@string, CSVReader.LINE_SPLIT_RE);
		if (array.Length <= 1) {
			return list;
		}
		// Splits on every comma, so quoted fields containing commas are cut apart; quotes are only
		// stripped from field ends.
		string[] array2 = Regex.Split(array[0], CSVReader.SPLIT_RE);
		for (int i = 1; i < array.Length; i++) {
			string[] array3 = Regex.Split(array[i], CSVReader.SPLIT_RE);
			// Rows whose first field is empty, including blank lines, are skipped.
			if (array3.Length != 0 && !(array3[0] == string.Empty)) {
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				// Extra fields beyond the header are dropped; short rows leave later keys absent.
				for (int j = 0; j < array2.Length && j < array3.Length; j++) {
					string text = array3[j];
					text = text.TrimStart(CSVReader.TRIM_CHARS).TrimEnd(CSVReader.TRIM_CHARS).Replace("\\n", "\n");
					object obj = text;
					int num;
					// Values become int when possible, else float, else stay string; a literal
					// backslash-n becomes a newline.
					if (int.TryParse(text, out num)) {
						obj = num;
					} else {
						float num2;
						if (float.TryParse(text, out num2)) {
							obj = num2;
						}
					}
					dictionary[array2[j]] = obj;
				}
				list.Add(dictionary);
			}
		}
		return list;
	}
}
