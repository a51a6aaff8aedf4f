// Stand-in for the game's web/asset server (a plain stand-in, not a rebuilt game server).
// Start and stop from a test in this process, or from Program.Main.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using WebServer;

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

		// In maintenance the web port stays closed while the files, matching and battle are served.
		public static void Start(string dataFolder, int httpPort = 18080, int filePort = 18081, int matchPort = 18100, int battlePort = 18101, bool maintenance = false)
		{
			Stop();
			if (!Directory.Exists(dataFolder))
				throw new DirectoryNotFoundException(dataFolder);
			DataFolder = Path.GetFullPath(dataFolder);
			State = new WebState(new Tables(DataFolder));
			m_Http = new HttpStandIn(DataFolder, maintenance ? 0 : httpPort, filePort, State);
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

		// What whoever runs the servers gives them: each `--notice TEXT` a notice in the next free slot,
		// shown from now for a day, every minute; each `--mail GOODSTYPE,GOODS,COUNT` a mail item that
		// every account finds at its next sign-in, for 7 days.
		public static void Operators(string[] args)
		{
			DateTime now = Now();
			int slot = 0;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--notice")
					State.Notices[slot++] = new stNoticeMessage { Message = args[i + 1], StartTime = now, EndTime = now.AddDays(1), Delay = 60 };
				else if (args[i] == "--mail")
				{
					int[] mail = Array.ConvertAll(args[i + 1].Split(','), int.Parse);
					State.Mail.Add(new CMailItem { idx = State.Mail.Count + 1, goodstype = mail[0], goods = mail[1], goodscount = mail[2], message = "1000", ItemexpireTime = now.AddDays(7) });
				}
			}
		}

		// The server's clock: Korean time without a zone, the clock the client compares with.
		internal static DateTime Now()
		{
			return DateTime.SpecifyKind(DateTime.UtcNow.AddHours(9), DateTimeKind.Unspecified);
		}
	}
}
