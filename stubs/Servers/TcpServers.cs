// Stand-in for the game's matching/battle server (a plain stand-in, not a rebuilt game server):
// starts and stops the two TCP servers together, the matching server handing its started rooms to
// the battle server. StandInServers calls these; a test may call them, or build the two servers
// itself (new BattleServer(data), new MatchServer(data, battle), Start(port) / Stop()).
namespace Servers
{
	public static class TcpServers
	{
		public static BattleServer Battle { get; private set; }
		public static MatchServer Match { get; private set; }

		public static void Start(string dataFolder, int matchPort = 18100, int battlePort = 18101)
		{
			Stop();
			Battle = new BattleServer(dataFolder);
			Battle.Start(battlePort);
			Match = new MatchServer(dataFolder, Battle);
			Match.Start(matchPort);
		}

		public static void Stop()
		{
			if (Match != null)
				Match.Stop();
			if (Battle != null)
				Battle.Stop();
			Match = null;
			Battle = null;
		}
	}
}
