// Stand-in for the game's web/asset server (a plain stand-in, not a rebuilt game server).
// Start and stop from a test in this process, or from Program.Main.
using System;
using System.IO;
using System.Runtime.CompilerServices;

// The tests check the server's state (accounts, events) after a job.
[assembly: InternalsVisibleTo("Tests")]

namespace Servers
{
	public static class StandInServers
	{
		static HttpStandIn m_Http;

		// The country the nation check (146) answers; "kr" makes the client show the terms popup.
		public static string Nation = "us";

		public static string DataFolder { get; private set; }

		internal static WebState State { get; private set; }

		public static void Start(string dataFolder, int httpPort = 18080, int matchPort = 18100, int battlePort = 18101)
		{
			Stop();
			if (!Directory.Exists(dataFolder))
				throw new DirectoryNotFoundException(dataFolder);
			DataFolder = Path.GetFullPath(dataFolder);
			State = new WebState(new Tables(DataFolder));
			m_Http = new HttpStandIn(DataFolder, httpPort, State);
			m_Http.Start();
			TcpServers.Start(DataFolder, matchPort, battlePort);
		}

		public static void Stop()
		{
			TcpServers.Stop();
			if (m_Http != null)
			{
				m_Http.Stop();
				m_Http = null;
			}
			State = null;
		}

		// The server's clock: Korean time without a zone, the clock the client compares with.
		internal static DateTime Now()
		{
			return DateTime.SpecifyKind(DateTime.UtcNow.AddHours(9), DateTimeKind.Unspecified);
		}
	}
}
