// Stand-in for the PlayFab title's server side (not a PlayFab SDK class): the accounts, their data and the title
// data, kept in memory for the run. The host and tests put data here; PlayFabClientAPI answers from it.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using PlayFab.ClientModels;

namespace PlayFab
{
	public static class PlayFabServer
	{
		public class Account
		{
			public string PlayFabId;
			public string CustomId;
			public string FacebookId;
			public string FacebookName;
			public DateTime? LastLogin;
			public Dictionary<string, string> UserData = new Dictionary<string, string>();
			public List<ItemInstance> Inventory = new List<ItemInstance>();
			public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
			public Dictionary<string, int> Statistics = new Dictionary<string, int>();
			/// PlayFab ids of this player's friends.
			public List<string> Friends = new List<string>();
		}

		/// What the "FetchTitleData" cloud script answers (keys as the game reads them: "news", "gameParams", ...).
		public static Dictionary<string, object> TitleData = new Dictionary<string, object>();

		/// The title's statistic settings: true for a statistic whose lowest value is the best ("PostScore" keeps the
		/// lowest of those, the highest of the others). The host sets it; it outlives Reset, like the title itself.
		public static Predicate<string> LowestIsBest;

		internal static List<Account> s_accounts = new List<Account>();
		internal static Account s_session;

		/// The account logged in now, or null.
		public static Account Current
		{
			get { return s_session; }
		}

		public static Account GetAccount(string playFabId)
		{
			return FindAccount(a => a.PlayFabId == playFabId);
		}

		public static Account FindAccount(Predicate<Account> match)
		{
			return s_accounts.Find(match);
		}

		/// A new account whose id is made from the given key (the same key gives the same id).
		public static Account CreateAccount(string key)
		{
			byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(key));
			Account account = new Account { PlayFabId = Convert.ToHexString(hash, 0, 8) };
			s_accounts.Add(account);
			return account;
		}

		/// Forgets every account, the session and the title data.
		public static void Reset()
		{
			s_accounts.Clear();
			s_session = null;
			TitleData.Clear();
		}
	}
}
