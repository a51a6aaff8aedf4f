// Stand-in for the game's web/asset server (a plain stand-in, not a rebuilt game server).
// dotnet run --project stubs/Servers [-- [--data DIR] [--nation kr] [--maintenance] [--notice TEXT]... [--mail GOODSTYPE,GOODS,COUNT]...]
// Answers the web requests on http://127.0.0.1:18080 (closed with --maintenance), serves 002_WebServer/data on
// http://127.0.0.1:18081/asset/, matching on 18100 and battle on 18101, until Ctrl+C.
using System;
using System.IO;
using System.Threading;

namespace Servers
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string data = null;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--data")
					data = args[i + 1];
				else if (args[i] == "--nation")
					StandInServers.Nation = args[i + 1];
			}
			data = data ?? FindDataFolder(Directory.GetCurrentDirectory()) ?? FindDataFolder(AppContext.BaseDirectory);
			if (data == null)
			{
				Console.Error.WriteLine("002_WebServer/data not found; pass --data DIR");
				return 1;
			}

			bool maintenance = Array.IndexOf(args, "--maintenance") >= 0;
			StandInServers.Start(data, maintenance: maintenance);
			StandInServers.Operators(args);
			Console.WriteLine("[Servers] http://127.0.0.1:18080" + (maintenance ? " closed (maintenance)" : "") + ", files on http://127.0.0.1:18081/asset/, TCP 18100 (matching) and 18101 (battle), serving " + StandInServers.DataFolder + ", nation " + StandInServers.Nation + ". Ctrl+C stops.");

			ManualResetEventSlim stop = new ManualResetEventSlim();
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
			stop.Wait();
			StandInServers.Stop();
			return 0;
		}

		// The nearest 002_WebServer/data at or above the given folder.
		static string FindDataFolder(string folder)
		{
			for (DirectoryInfo dir = new DirectoryInfo(folder); dir != null; dir = dir.Parent)
			{
				string data = Path.Combine(dir.FullName, "002_WebServer", "data");
				if (Directory.Exists(data))
					return data;
			}
			return null;
		}
	}
}
