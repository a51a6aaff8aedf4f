// Stand-in for the Unity engine (UnityEngine): Resources (TextAssets from the resources folder, prefabs
// from the registered descriptions, blank placeholders for art), TextAsset, and PlayerPrefs kept in a
// file of the data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		internal static Object Load(string path, Type type)
		{
			if (path == null)
				return null;
			if (type == typeof(Object) || type == typeof(TextAsset))
			{
				TextAsset text = LoadText(path);
				if ((object)text != null || type == typeof(TextAsset))
					return text;
			}
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = Engine.BuildTemplate(path);
				if (typeof(Component).IsAssignableFrom(type))
					return go != null ? go.GetComponent(type) : Engine.BuildBlankTemplate(path, null).AddComponent(type);
				// With no description registered for the path, a blank template stands in, and a
				// component request adds that component to one; Unity's Load returns null for a
				// path with no asset.
				return go ?? Engine.BuildBlankTemplate(path, null);
			}
			if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type))
				return null;
			// Art (sprites, textures, materials, sounds...) is not here: a blank one named after its path.
			var placeholder = (Object)Activator.CreateInstance(type, true);
			placeholder.name = AssetName(path);
			return placeholder;
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			var list = new List<Object>();
			string folder = path.TrimEnd('/');
			string prefix = folder.Length > 0 ? folder + "/" : "";
			if (systemTypeInstance == typeof(GameObject) || systemTypeInstance == typeof(Object))
				foreach (string key in new List<string>(Engine.s_Prefabs.Keys))
					if (key.StartsWith(prefix, StringComparison.Ordinal))
						list.Add(Engine.BuildTemplate(key));
			if (systemTypeInstance == typeof(TextAsset) || systemTypeInstance == typeof(Object))
			{
				string dir = Path.Combine(Engine.s_ResourcesFolder, folder);
				if (Directory.Exists(dir))
					foreach (string file in Directory.GetFiles(dir, "*.txt", SearchOption.AllDirectories))
					{
						string rel = Path.GetRelativePath(Engine.s_ResourcesFolder, file).Replace('\\', '/');
						list.Add(LoadText(rel.Substring(0, rel.Length - 4)));
					}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Returns an already finished operation and unloads nothing.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(true); }

		static TextAsset LoadText(string path)
		{
			string file = Path.Combine(Engine.s_ResourcesFolder, path + ".txt");
			if (!File.Exists(file))
				return null;
			return new TextAsset(File.ReadAllText(file)) { name = AssetName(path) };
		}

		static string AssetName(string path) { return path.Substring(path.LastIndexOf('/') + 1); }
	}

	public class TextAsset : Object
	{
		readonly string m_Text;

		internal TextAsset(string text) { m_Text = text; }

		public string text { get { return m_Text; } }
	}

	public sealed class PlayerPrefs
	{
		static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

		static string FilePath { get { return Path.Combine(Engine.s_DataFolder, "playerprefs.json"); } }

		// Each key is stored as [type, value]: "int", "float" or "string".
		internal static void Load()
		{
			s_Values.Clear();
			if (!File.Exists(FilePath))
				return;
			try
			{
				var stored = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath));
				foreach (var kv in stored)
				{
					if (kv.Value == null || kv.Value.Length != 2)
						continue;
					if (kv.Value[0] == "int")
						s_Values[kv.Key] = int.Parse(kv.Value[1], CultureInfo.InvariantCulture);
					else if (kv.Value[0] == "float")
						s_Values[kv.Key] = float.Parse(kv.Value[1], CultureInfo.InvariantCulture);
					else
						s_Values[kv.Key] = kv.Value[1];
				}
			}
			catch (Exception ex) when (ex is JsonException || ex is FormatException || ex is OverflowException)
			{
				Debug.LogErrorInternal("PlayerPrefs: " + FilePath + " is not readable: " + ex.Message);
			}
		}

		public static void Save()
		{
			var stored = new Dictionary<string, string[]>();
			foreach (var kv in s_Values)
			{
				if (kv.Value is int i)
					stored[kv.Key] = new[] { "int", i.ToString(CultureInfo.InvariantCulture) };
				else if (kv.Value is float f)
					stored[kv.Key] = new[] { "float", f.ToString("R", CultureInfo.InvariantCulture) };
				else
					stored[kv.Key] = new[] { "string", (string)kv.Value };
			}
			Directory.CreateDirectory(Engine.s_DataFolder);
			string tmp = FilePath + ".tmp";
			File.WriteAllText(tmp, JsonSerializer.Serialize(stored, new JsonSerializerOptions { WriteIndented = true }));
			File.Move(tmp, FilePath, true);
		}

		public static void DeleteAll() { s_Values.Clear(); }

		public static int GetInt(string key)
		{
			object v;
			return key != null && s_Values.TryGetValue(key, out v) && v is int i ? i : 0;
		}

		public static float GetFloat(string key)
		{
			object v;
			return key != null && s_Values.TryGetValue(key, out v) && v is float f ? f : 0f;
		}

		public static string GetString(string key)
		{
			object v;
			return key != null && s_Values.TryGetValue(key, out v) && v is string s ? s : "";
		}

		public static void SetInt(string key, int value) { s_Values[key] = value; }
		public static void SetFloat(string key, float value) { s_Values[key] = value; }
		public static void SetString(string key, string value) { s_Values[key] = value ?? ""; }
	}
}
