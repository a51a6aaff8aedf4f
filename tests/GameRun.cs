using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Threading;
using Servers;
using UnityEngine;
using Xunit;

// The game's scripts, the engine stand-in and the servers share static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The program as a user starts it (host/: scene descriptions, frames, typed commands), with the
// stand-in servers started in this process on free ports of this machine and the game's settings
// pointed at them.
public sealed class GameRun : IDisposable
{
	public const float FrameTime = 1f / 30f;

	public readonly string Data = Path.Combine(Path.GetTempPath(), "gamerun-" + Guid.NewGuid().ToString("N"));
	public readonly int HttpPort, FilePort, MatchPort, BattlePort;

	public GameRun()
	{
		int[] ports = FreePorts(4);
		HttpPort = ports[0];
		MatchPort = ports[1];
		BattlePort = ports[2];
		FilePort = ports[3];
		Directory.CreateDirectory(Data);
		StandInServers.Start(DataFolder, HttpPort, FilePort, MatchPort, BattlePort);
		Engine.RegisterLayers(Scenes.Layers);
		Start();
	}

	public static string DataFolder
	{
		get { return Path.Combine(Path.GetDirectoryName(Program.ResourcesFolder()), "data"); }
	}

	// The program starts (again, after quitting) on the same data folder: fresh statics, UpdateScene.
	public void Start()
	{
		if (Engine.RootObjects().Any())
			Engine.Quit();
		// As a new process: every static of the game's scripts, of NGUI (the loaded texts) and of the
		// plug-ins (sign-in sessions, notifications) back to its default, then its initialiser. A type
		// initialiser that has run once runs again only when called as code, not by reflection.
		foreach (Type t in typeof(GD).Assembly.GetTypes().Concat(typeof(Localization).Assembly.GetTypes()).Concat(typeof(SPFacebook).Assembly.GetTypes()).Where(t => !t.ContainsGenericParameters))
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral && !f.IsInitOnly)
					f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			if (t.TypeInitializer == null)
				continue;
			DynamicMethod rerun = new DynamicMethod("cctor", null, Type.EmptyTypes, t.Module, true);
			ILGenerator il = rerun.GetILGenerator();
			il.Emit(OpCodes.Call, t.TypeInitializer);
			il.Emit(OpCodes.Ret);
			((Action)rerun.CreateDelegate(typeof(Action)))();
		}
		string host = "http://127.0.0.1:" + HttpPort;
		GD.WEB_SERVER_LOGIN = host + "/login";
		GD.WEB_SERVER_GAME = host + "/game";
		GD.WEB_SERVER_PORT = HttpPort.ToString();
		string files = "http://127.0.0.1:" + FilePort + "/asset/";
		GD.UPDATE_WEB = files;
		GD.WEB_SERVERSTATE_URL = files + "clientdata.csv";
		GD.WEB_NOTICE_URL = files + "notice.csv";
		GD.GS_SERVER_PORT = MatchPort;
		GD.BS_SERVER_PORT = BattlePort;
		Engine.Init(Data, Program.ResourcesFolder());
		Scenes.Register();
		Engine.LoadScene("UpdateScene");
	}

	// Frames of game time, about six times faster than real time: the network answers in real time
	// and the game counts its time-outs in frames.
	public void Run(float seconds)
	{
		for (float t = 0f; t < seconds && !Engine.quitRequested; t += FrameTime)
		{
			Engine.Frame(FrameTime);
			Thread.Sleep(5);
		}
	}

	// Runs frames until the condition holds; fails after the given game time.
	public void Until(Func<bool> condition, float seconds = 30f)
	{
		for (float t = 0f; !condition(); t += FrameTime)
		{
			Assert.True(t < seconds, "not reached in " + seconds + " s of game time:\n" + Show());
			Engine.Frame(FrameTime);
			Thread.Sleep(5);
		}
	}

	// A typed command, as the host reads it; answers what it printed.
	public string Do(string line)
	{
		StringWriter output = new StringWriter();
		Run(Commands.Run(line, output));
		return output.ToString();
	}

	public string Show()
	{
		StringWriter output = new StringWriter();
		Commands.Run("show", output);
		return output.ToString();
	}

	public static T Find<T>() where T : UnityEngine.Object
	{
		return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
	}

	public bool SceneIs(string name)
	{
		return Application.loadedLevelName == name;
	}

	public void Dispose()
	{
		if (!Engine.quitRequested)
			Engine.Quit();
		StandInServers.Stop();
		try { Directory.Delete(Data, true); } catch (IOException) { }
	}

	// Free ports of this machine, all different: each stays taken until the last is found.
	static int[] FreePorts(int count)
	{
		TcpListener[] listeners = new TcpListener[count];
		for (int i = 0; i < count; i++)
		{
			listeners[i] = new TcpListener(IPAddress.Loopback, 0);
			listeners[i].Start();
		}
		int[] ports = listeners.Select(l => ((IPEndPoint)l.LocalEndpoint).Port).ToArray();
		foreach (TcpListener l in listeners)
			l.Stop();
		return ports;
	}
}
