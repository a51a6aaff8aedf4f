// Stand-in for the Unity engine (UnityEngine, UnityEngine.Advertisements): Application (scenes, data
// folder, quit), Time, Debug, Input (the host's keys), SystemInfo, attributes and small enums; the ads service.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;

namespace UnityEngine
{
	public class Application
	{
		internal static string s_LoadedLevelName = "";

		internal static void Reset()
		{
			s_LoadedLevelName = "";
			runInBackground = false;
			targetFrameRate = -1;
		}

		// The scene is replaced at the end of the current frame (or at the start of the next one).
		public static void LoadLevel(string name) { Engine.RequestLoad(name, null); }

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			var op = new AsyncOperation(false);
			return Engine.RequestLoad(levelName, op) ? op : null;
		}

		public static string loadedLevelName { get { return s_LoadedLevelName; } }

		public static string persistentDataPath { get { return Engine.s_DataFolder; } }

		public static bool runInBackground { get; set; }

		public static int targetFrameRate { get; set; }

		/// <summary>
		/// Only writes the address to the console; unlike Unity, it opens no browser or other app.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("Application.OpenURL: " + url); }

		public static void Quit()
		{
			Console.WriteLine("Application.Quit");
			Engine.RequestQuit();
		}

		public static NetworkReachability internetReachability
		{
			get
			{
				try
				{
					// Any interface that is up, or any loopback interface, counts as a
					// local-network connection, so this stub never reports a carrier data network
					// as Unity can; a failed interface query gives NotReachable.
					foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
						if (ni.OperationalStatus == OperationalStatus.Up || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
							return NetworkReachability.ReachableViaLocalAreaNetwork;
				}
				catch (NetworkInformationException) { }
				return NetworkReachability.NotReachable;
			}
		}

		public static SystemLanguage systemLanguage
		{
			get
			{
				// Only Korean, Chinese, Japanese and English are told apart here; every other UI
				// culture reads as English, where Unity names many more languages and has an
				// Unknown value.
				switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
				{
					case "ko": return SystemLanguage.Korean;
					case "zh": return SystemLanguage.Chinese;
					case "ja": return SystemLanguage.Japanese;
					default: return SystemLanguage.English;
				}
			}
		}
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaLocalAreaNetwork = 2,
	}

	public enum SystemLanguage
	{
		Chinese = 6,
		English = 10,
		Japanese = 22,
		Korean = 23,
	}

	public sealed class Time
	{
		internal static double s_Time, s_FixedTime;
		internal static float s_DeltaTime, s_TimeScale = 1f, s_FixedDeltaTime = 0.02f;
		internal static bool s_InFixed;   // inside FixedUpdate, time and deltaTime are the fixed ones

		internal static void Reset()
		{
			s_Time = s_FixedTime = 0.0;
			s_DeltaTime = 0f;
			s_TimeScale = 1f;
			s_FixedDeltaTime = 0.02f;
			s_InFixed = false;
		}

		internal static void Advance(float realDelta)
		{
			s_DeltaTime = Math.Max(0f, realDelta) * s_TimeScale;
			s_Time += s_DeltaTime;
		}

		public static float time { get { return s_InFixed ? (float)s_FixedTime : (float)s_Time; } }
		public static float deltaTime { get { return s_InFixed ? s_FixedDeltaTime : s_DeltaTime; } }
		public static float fixedTime { get { return (float)s_FixedTime; } }

		public static float fixedDeltaTime
		{
			get { return s_FixedDeltaTime; }
			set { s_FixedDeltaTime = Math.Max(0.0001f, value); }
		}

		public static float timeScale
		{
			get { return s_TimeScale; }
			set
			{
				if (value < 0f || value > 100f)
					Debug.LogErrorInternal("Time.timeScale is out of range. Needs to be between 0 and 100.");
				else
					s_TimeScale = value;
			}
		}
	}

	public interface ILogger
	{
		bool logEnabled { get; set; }
	}

	public class Debug
	{
		sealed class Logger : ILogger
		{
			public bool logEnabled { get; set; }
		}

		static readonly Logger s_Logger = new Logger { logEnabled = true };

		internal static void Reset() { s_Logger.logEnabled = true; }

		public static ILogger logger { get { return s_Logger; } }

		public static void Log(object message)
		{
			if (s_Logger.logEnabled)
				Console.WriteLine(message != null ? message.ToString() : "Null");
		}

		public static void LogWarning(object message)
		{
			if (s_Logger.logEnabled)
				Console.WriteLine("Warning: " + (message != null ? message.ToString() : "Null"));
		}

		internal static void LogErrorInternal(string message)
		{
			if (s_Logger.logEnabled)
				Console.WriteLine("Error: " + message);
		}
	}

	// No device: no touches, and a key is down for the frame the host holds it (Engine.HoldKey). The
	// host's commands are the player's input.
	public sealed class Input
	{
		internal static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();

		public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }

		public static int touchCount { get { return 0; } }
	}

	public enum KeyCode
	{
		Escape = 27,
	}

	public enum SendMessageOptions
	{
		DontRequireReceiver = 1,
	}

	public sealed class SystemInfo
	{
		static string s_Id;

		internal static void Reset() { s_Id = null; }

		// Made once on this machine and kept in the data folder.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_Id != null)
					return s_Id;
				string path = Path.Combine(Engine.s_DataFolder, "deviceid.txt");
				string id = File.Exists(path) ? File.ReadAllText(path).Trim() : "";
				if (id.Length == 0 || id.Any(c => !Uri.IsHexDigit(c)))
				{
					id = Guid.NewGuid().ToString("N");
					Directory.CreateDirectory(Engine.s_DataFolder);
					File.WriteAllText(path, id);
				}
				return s_Id = id;
			}
		}
	}

	public abstract class PropertyAttribute : Attribute
	{
		protected PropertyAttribute() { }
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public class HeaderAttribute : PropertyAttribute
	{
		internal readonly string header;

		public HeaderAttribute(string header) { this.header = header; }
	}
}

namespace UnityEngine.Advertisements
{
	// Unity Ads as the project's services enable it: initialised from the start, an ad always ready,
	// and each ad shown is reported at once as watched to its end.
	public static class Advertisement
	{
		public static bool isInitialized { get { return true; } }

		public static bool IsReady() { return true; }

		public static void Show(ShowOptions options)
		{
			Console.WriteLine("[Advertisement] an ad is shown and watched to its end");
			options.resultCallback(ShowResult.Finished);
		}
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}
}
