// Stand-in for NGUI: Localization (CSV table, the resource Localization until one is loaded, language selection, Get) and UILocalize.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	static string[] mLanguages;
	static readonly Dictionary<string, string[]> mDictionary = new Dictionary<string, string[]>();
	static string mLanguage;
	static int mLanguageIndex;

	// The selected language; before a table names one it is the requested name, else the first column.
	public static string language
	{
		get
		{
			if (string.IsNullOrEmpty(mLanguage) && mLanguages != null && mLanguages.Length > 0) return mLanguages[0];
			return mLanguage;
		}
		set
		{
			mLanguage = value;
			SelectLanguage();
			UILocalize.LocalizeAll();
		}
	}

	// NGUI's replacements are added by Localization.Set, which nothing in this build calls, so there are none to clear.
	public static void ClearReplacements()
	{
	}

	// First row `KEY,<language>...`; later rows `key,<text per language>`. merge keeps the loaded table
	// and lays the new rows over it (new language columns are added).
	public static bool LoadCSV(byte[] bytes, bool merge = false)
	{
		if (bytes == null) return false;
		List<List<string>> rows = ReadCSV(bytes);
		if (rows.Count == 0 || rows[0].Count < 2) return false;

		List<string> header = rows[0];
		int[] column = new int[header.Count - 1];
		if (!merge || mLanguages == null)
		{
			mDictionary.Clear();
			mLanguages = header.GetRange(1, header.Count - 1).ToArray();
			for (int i = 0; i < column.Length; i++) column[i] = i;
		}
		else
		{
			List<string> langs = new List<string>(mLanguages);
			for (int i = 0; i < column.Length; i++)
			{
				int idx = langs.IndexOf(header[i + 1]);
				if (idx < 0) { langs.Add(header[i + 1]); idx = langs.Count - 1; }
				column[i] = idx;
			}
			mLanguages = langs.ToArray();
		}

		for (int r = 1; r < rows.Count; r++)
		{
			List<string> row = rows[r];
			string key = row[0];
			if (string.IsNullOrEmpty(key)) continue;
			string[] vals;
			if (!merge || !mDictionary.TryGetValue(key, out vals)) vals = new string[mLanguages.Length];
			else if (vals.Length < mLanguages.Length) Array.Resize(ref vals, mLanguages.Length);
			for (int c = 1; c < row.Count && c <= column.Length; c++) vals[column[c - 1]] = row[c];
			mDictionary[key] = vals;
		}
		SelectLanguage();
		UILocalize.LocalizeAll();
		return true;
	}

	// The text of key in the selected language (the first column when that cell is empty); the key itself when missing.
	// As NGUI, with no table loaded yet it first loads the resource Localization.
	public static string Get(string key)
	{
		if (string.IsNullOrEmpty(key)) return null;
		if (mLanguages == null)
		{
			TextAsset asset = Resources.Load<TextAsset>("Localization");
			if (asset != null) LoadCSV(Encoding.UTF8.GetBytes(asset.text));
		}
		string[] vals;
		if (mLanguages == null || !mDictionary.TryGetValue(key, out vals)) return key;
		string s = mLanguageIndex < vals.Length ? vals[mLanguageIndex] : null;
		if (string.IsNullOrEmpty(s)) s = vals[0];
		return s ?? key;
	}

	static void SelectLanguage()
	{
		mLanguageIndex = 0;
		if (mLanguages == null || string.IsNullOrEmpty(mLanguage)) return;
		int idx = Array.IndexOf(mLanguages, mLanguage);
		if (idx >= 0) mLanguageIndex = idx;
		else Debug.LogWarning("Language not found: " + mLanguage);
	}

	// CSV as NGUI's ByteReader reads it: quoted fields may hold commas, "" and line breaks; `\n` in a
	// field stands for a line break; blank lines are skipped.
	static List<List<string>> ReadCSV(byte[] bytes)
	{
		string text = Encoding.UTF8.GetString(bytes);
		if (text.Length > 0 && text[0] == '\uFEFF') text = text.Substring(1);
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i <= text.Length; i++)
		{
			char c = i < text.Length ? text[i] : '\n';
			if (quoted && i < text.Length)
			{
				if (c != '"') { if (c != '\r') field.Append(c); }
				else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
				else quoted = false;
			}
			else if (c == '"') quoted = true;
			else if (c == ',' || c == '\n')
			{
				row.Add(field.ToString().Replace("\\n", "\n"));
				field.Clear();
				if (c == '\n')
				{
					if (row.Count > 1 || row[0].Length > 0) rows.Add(row);
					row = new List<string>();
				}
			}
			else if (c != '\r') field.Append(c);
		}
		return rows;
	}
}

public class UILocalize : MonoBehaviour
{
	public string key;

	static readonly List<UILocalize> mLive = new List<UILocalize>();
	bool mStarted;

	void OnEnable()
	{
		if (!mLive.Contains(this)) mLive.Add(this);
		if (mStarted) OnLocalize();
	}

	void Start()
	{
		mStarted = true;
		OnLocalize();
	}

	void OnDisable() { mLive.Remove(this); }

	void OnDestroy() { mLive.Remove(this); }

	// Sets the label (or sprite) on this object to the text of key; an empty key takes the label's text as key.
	void OnLocalize()
	{
		UIWidget w = GetComponent<UIWidget>();
		UILabel lbl = w as UILabel;
		if (string.IsNullOrEmpty(key) && lbl != null) key = lbl.text;
		if (string.IsNullOrEmpty(key)) return;
		string val = Localization.Get(key);
		if (lbl != null) lbl.text = val;
		else if (w is UISprite) ((UISprite)w).spriteName = val;
	}

	// What NGUI's UIRoot.Broadcast("OnLocalize") reaches: every enabled UILocalize.
	internal static void LocalizeAll()
	{
		foreach (UILocalize loc in mLive.ToArray())
			if (loc) loc.OnLocalize();
	}
}
