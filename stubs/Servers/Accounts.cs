// Stand-in for the game's web/asset server (a plain stand-in, not a rebuilt game server).
// Accounts live in memory only (lost on restart), keyed by AccountUID, found by device id
// (AccountMID) or by a linked Google / Facebook id.
using System;
using System.Collections.Generic;
using WebServer;

namespace Servers
{
	public sealed class Account
	{
		public long AccountUID;
		public string AccountMID;
		public string GoogleId;
		public string FacebookId;
		public string NickName;
		public int AccountLogin;
		public int AccountState;
		public CAccountData Data;
		public CAchievement Achievement;
		public List<CMailItem> Mail = new List<CMailItem>();
		public int MailFound;	// how many of the mail for every account it has found
	}

	public sealed class AccountStore
	{
		readonly Dictionary<long, Account> m_Accounts = new Dictionary<long, Account>();
		readonly Random m_Random = new Random();
		long m_LastUID;

		public IReadOnlyDictionary<long, Account> All
		{
			get { return m_Accounts; }
		}

		public Account ByDevice(string mid)
		{
			return Find(a => a.AccountMID == mid);
		}

		public Account ByGoogle(string id)
		{
			return Find(a => a.GoogleId == id);
		}

		public Account ByFacebook(string id)
		{
			return Find(a => a.FacebookId == id);
		}

		Account Find(Predicate<Account> match)
		{
			foreach (Account a in m_Accounts.Values)
			{
				if (match(a))
					return a;
			}
			return null;
		}

		public bool NameTaken(string name)
		{
			return Find(a => string.Equals(a.NickName, name, StringComparison.OrdinalIgnoreCase)) != null;
		}

		public Account Create(string mid, string name, Tables tables)
		{
			Account a = new Account();
			a.AccountUID = ++m_LastUID;
			a.AccountMID = mid;
			a.NickName = string.IsNullOrEmpty(name) ? "Guest" + a.AccountUID : name;
			a.Data = NewAccountData.Build(tables);
			a.Achievement = NewAccountData.BuildAchievement(tables);
			m_Accounts[a.AccountUID] = a;
			return a;
		}

		// A new session value on every login; later requests carry it as AccountLogin.
		public void NewSession(Account a)
		{
			int login;
			do
				login = m_Random.Next(1, int.MaxValue);
			while (login == a.AccountLogin);
			a.AccountLogin = login;
		}
	}
}
