// The start: plays the Unity engine's part for the game's scripts. It builds the start scene, runs
// frames at about 30 a second in real time, and reads the player's typed commands between frames.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;

public static class Program
{
	const double FrameTime = 1.0 / 30.0;

	public static int Main(string[] args)
	{
		string data = "rundata";
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data" && i + 1 < args.Length)
				data = args[++i];
			else
			{
				Console.Error.WriteLine("usage: Host [--data DIR]");
				return 2;
			}
		}
		data = Path.GetFullPath(data);
		Directory.CreateDirectory(data);

		Engine.RegisterLayers(Scenes.Layers);
		Engine.Init(data, ResourcesFolder());
		Scenes.Register();
		Engine.LoadScene("UpdateScene");

		// Standard input is read on its own thread so that frames keep running while nothing is typed.
		BlockingCollection<string> lines = new BlockingCollection<string>();
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.In.ReadLine()) != null)
				lines.Add(line);
			lines.CompleteAdding();
		});
		reader.IsBackground = true;
		reader.Start();

		bool echo = Console.IsInputRedirected;
		Stopwatch clock = Stopwatch.StartNew();
		double last = 0.0, waitUntil = 0.0;
		while (!Engine.quitRequested)
		{
			double now = clock.Elapsed.TotalSeconds;
			string command;
			while (now >= waitUntil && !Engine.quitRequested && lines.TryTake(out command))
			{
				if (echo)
					Console.WriteLine("> " + command);
				waitUntil = now + Commands.Run(command, Console.Out);
			}
			if (Engine.quitRequested)
				break;
			if (now >= waitUntil && lines.IsCompleted)
			{
				Engine.Quit();
				break;
			}
			Engine.Frame((float)(now - last));
			last = now;
			double sleep = last + FrameTime - clock.Elapsed.TotalSeconds;
			if (sleep > 0.0)
				Thread.Sleep(TimeSpan.FromSeconds(sleep));
		}
		// Application.Quit only asks for the end; the app then quits as the engine does (OnApplicationQuit,
		// PlayerPrefs saved), which the quit command and the end of input have done already.
		if (Engine.RootObjects().Any())
			Engine.Quit();
		Console.Out.Flush();
		return 0;
	}

	// 002_WebServer/Resources of the checkout the host is run in or built from (also when its
	// output goes outside the checkout, as with BUILD_DIR).
	public static string ResourcesFolder()
	{
		foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory, SourceFolder() })
		{
			for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				if (File.Exists(Path.Combine(dir.FullName, "Game.sln")))
					return Path.Combine(dir.FullName, "002_WebServer", "Resources");
		}
		return Path.GetFullPath(Path.Combine("002_WebServer", "Resources"));
	}

	static string SourceFolder([CallerFilePath] string file = "")
	{
		return Path.GetDirectoryName(file) ?? ".";
	}
}
