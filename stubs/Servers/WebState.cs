// Stand-in for the game's web/asset server (a plain stand-in, not a rebuilt game server).
// What the web server keeps while it runs: accounts, the 10 notice and 10 event slots, the mail for
// every account, the credited purchases, and the handlers of each endpoint.
using System.Collections.Generic;
using WebServer;

namespace Servers
{
	public sealed class WebState
	{
		public readonly Tables Tables;
		public readonly AccountStore Accounts = new AccountStore();
		public readonly stNoticeMessage[] Notices = new stNoticeMessage[10];
		public readonly stEvent[] Events = new stEvent[10];
		public readonly List<CMailItem> Mail = new List<CMailItem>();
		public readonly WebDispatcher Dispatcher = new WebDispatcher();
		public readonly PurchaseLog Purchases = new PurchaseLog();

		public WebState(Tables tables)
		{
			Tables = tables;
			for (int i = 0; i < Notices.Length; i++)
				Notices[i] = new stNoticeMessage();
			for (int i = 0; i < Events.Length; i++)
				Events[i] = new stEvent();
			new LoginHandlers(this).Register(Dispatcher);
			new LobbyHandlers(this).Register(Dispatcher);
			new ShopHandlers(this).Register(Dispatcher);
			new AdminHandlers(this).Register(Dispatcher);
			new LobbyItemHandlers(this).Register(Dispatcher);
			new BattleCombatHandlers(this).Register(Dispatcher);
			new BattleWebHandlers(this).Register(Dispatcher);
		}
	}
}
