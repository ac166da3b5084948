using UnityEngine;

/// <summary>
/// A virtual currency balance kept on this device and in step with the server's.
/// Changes made here wait as unsynced until a sync sends them (OnBalanceSyncRequest); the server's answer
/// gives the new server balance (OnBalanceSyncResponse), a failed sync hands the sent amount back to unsynced.
/// The balance shown is the server's plus everything not yet confirmed. Saved in PlayerPrefs under the code.
/// </summary>
public class ServerCurrency
{
	/// <summary>True while a sync of the currencies is on its way to the server (set by BackendManager).</summary>
	public static bool IsSyncing = false;

	private const string KEY_PREFIX = "currency_";
	private const string KEY_UNSYNCED = "_unsynced";

	private string m_code;
	private int m_serverBalance;
	private int m_unsynced;
	private int m_syncing;
	private int m_syncThreshold = 1;

	public string Code { get { return m_code; } }

	public int Balance { get { return m_serverBalance + m_syncing + m_unsynced; } }

	private ServerCurrency(string code)
	{
		m_code = code;
	}

	/// <summary>Loads the currency saved under the code, or one holding the starting balance.</summary>
	public static ServerCurrency Load(string code, int startingBalance)
	{
		ServerCurrency currency = new ServerCurrency(code);
		string key = KEY_PREFIX + code;
		currency.m_serverBalance = PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) : startingBalance;
		currency.m_unsynced = PlayerPrefs.GetInt(key + KEY_UNSYNCED);
		return currency;
	}

	/// <summary>Saves the balance; an amount still on its way to the server is saved as unsynced.</summary>
	public void Save()
	{
		string key = KEY_PREFIX + m_code;
		PlayerPrefs.SetInt(key, m_serverBalance);
		PlayerPrefs.SetInt(key + KEY_UNSYNCED, m_unsynced + m_syncing);
	}

	/// <summary>How far the unsynced amount may grow before a sync is needed.</summary>
	public void SetSyncThreshold(int threshold)
	{
		m_syncThreshold = threshold;
	}

	public void ModifyBalance(int amount, string source)
	{
		m_unsynced += amount;
	}

	public bool HasUnsynced()
	{
		return m_unsynced != 0;
	}

	public bool NeedsToSync()
	{
		return System.Math.Abs(m_unsynced) >= m_syncThreshold;
	}

	/// <summary>Takes the unsynced amount to send to the server.</summary>
	public int OnBalanceSyncRequest()
	{
		m_syncing += m_unsynced;
		m_unsynced = 0;
		return m_syncing;
	}

	/// <summary>The server's answer to a sync: its balance afterwards, or null when the sync failed.</summary>
	public void OnBalanceSyncResponse(BackendManager.TransactionResult result)
	{
		if (result != null)
		{
			m_serverBalance = result.Balance;
		}
		else
		{
			m_unsynced += m_syncing;
		}
		m_syncing = 0;
		Save();
	}

	/// <summary>The balance the server holds at login; clearUnsynced drops the changes not yet sent.</summary>
	public void OnInitialSync(int serverBalance, bool clearUnsynced)
	{
		m_serverBalance = serverBalance;
		if (clearUnsynced)
		{
			m_unsynced = 0;
		}
		Save();
	}
}
