// Stand-in for the game's web/asset server (a plain stand-in, not a rebuilt game server).
// The purchases the server has credited (the purchase request, 133, records them), kept in memory
// for the admin billing log (221).
using System;
using System.Collections.Generic;

namespace Servers
{
	public sealed class Purchase
	{
		public long Idx;
		public long AccountUID;
		public string SKU;
		public string OrderId;
		public DateTime Time;	// the server's clock when credited
	}

	public sealed class PurchaseLog
	{
		readonly List<Purchase> m_List = new List<Purchase>();

		// Records one credited purchase; false (nothing recorded) for an order id already recorded, so
		// that one payment is credited once.
		public bool Record(long accountUID, string sku, string orderId)
		{
			lock (m_List)
			{
				if (string.IsNullOrEmpty(orderId) || m_List.Exists(p => p.OrderId == orderId))
					return false;
				Purchase purchase = new Purchase();
				purchase.Idx = m_List.Count + 1;
				purchase.AccountUID = accountUID;
				purchase.SKU = sku;
				purchase.OrderId = orderId;
				purchase.Time = StandInServers.Now();
				m_List.Add(purchase);
				return true;
			}
		}

		public List<Purchase> FindAll(Predicate<Purchase> match)
		{
			lock (m_List)
				return m_List.FindAll(match);
		}
	}
}
