/*
 * Keeps one JSON save record (cloud accounts, character and theme counts, a legacy-sync flag) in a
 * Google Play Games snapshot. Init subscribes static handlers to GPGManager events. A successful
 * sign-in calls LoadSavedGames when nothing is loaded yet. The load handler decodes the snapshot
 * and replaces m_currentSave if the snapshot is newer than the last one applied; it then notifies
 * OnCloudAccountsLoaded and runs the legacy inventory sync. Most writes are deferred: callers mark
 * data dirty with SetNewDataToSave and SaveIfNeccessary flushes it, while SetCloudAccounts saves
 * at once. Save and load both use UTF-16 text, so the two encodings must stay matched.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PlayFab.Json;
using Prime31;
using UnityEngine;

public class GoogleSaveManager : MonoBehaviour
{
	/// <summary>
	/// Snapshot name. Save, LoadSavedGames and the load check each repeat the same literal, so all
	/// of them must change together.
	/// </summary>
	private const string GPGS_SNAPSHOT_NAME = "SlingKongCharacters";

	private const string ONE = "1";

	[NonSerialized]
	private static GoogleSaveManager.GoogleSaveDataJSON m_currentSave = null;

	/// <summary>
	/// Starts as an empty delegate so the load handler can invoke it when nothing has subscribed.
	/// </summary>
	public static Action<CloudAccountRecords> OnCloudAccountsLoaded = delegate(CloudAccountRecords a)
	{
	};

	public const string JSON_KEY_CHARACTERS = "characters";

	public const string JSON_KEY_THEMES = "themes";

	public static bool m_debugLogs = true;

	/// <summary>
	/// lastModifiedTimestamp of the last applied snapshot. A snapshot is applied only when its
	/// timestamp is strictly greater, so starting from 0 any positive timestamp is accepted the
	/// first time.
	/// </summary>
	private static double m_saveTimeStamp = 0.0;

	private static GoogleSaveManager m_instance = null;

	/// <summary>
	/// Dirty flag set by SetNewDataToSave and cleared only when Save actually requests a write.
	/// </summary>
	private static bool m_newDataToSave = false;

	/// <summary>
	/// Handlers are cached in these fields so each subscription reuses one delegate instance per
	/// event.
	/// </summary>
	private static Action<string> actionAuthSuccess;

	private static Action<GPGSnapshot> actionGameSaveSuccess;

	private static Action<string> actionGameSaveFail;

	private static Action actionSaveSnapshotSuccessEvent;

	private static Action<string> actionSaveSnapshotFailedEvent;

	public static GoogleSaveManager.GoogleSaveDataJSON CurrentSave
	{
		get
		{
			return GoogleSaveManager.m_currentSave;
		}
	}

	public static void Init()
	{
		GoogleSaveManager.SetUpCallbacks();
	}

	private static void SetUpCallbacks()
	{
		if (GoogleSaveManager.actionAuthSuccess == null)
		{
			GoogleSaveManager.actionAuthSuccess = new Action<string>(GoogleSaveManager.OnAuthSuccess);
		}
		GPGManager.authenticationSucceededEvent += GoogleSaveManager.actionAuthSuccess;
		if (GoogleSaveManager.actionGameSaveSuccess == null)
		{
			GoogleSaveManager.actionGameSaveSuccess = new Action<GPGSnapshot>(GoogleSaveManager.OnGameSaveLoadSuccess);
		}
		GPGManager.loadSnapshotSucceededEvent += GoogleSaveManager.actionGameSaveSuccess;
		if (GoogleSaveManager.actionGameSaveFail == null)
		{
			GoogleSaveManager.actionGameSaveFail = new Action<string>(GoogleSaveManager.OnGameSaveLoadFail);
		}
		GPGManager.loadSnapshotFailedEvent += GoogleSaveManager.actionGameSaveFail;
		if (GoogleSaveManager.actionSaveSnapshotSuccessEvent == null)
		{
			GoogleSaveManager.actionSaveSnapshotSuccessEvent = new Action(GoogleSaveManager.GPGManager_saveSnapshotSucceededEvent);
		}
		GPGManager.saveSnapshotSucceededEvent += GoogleSaveManager.actionSaveSnapshotSuccessEvent;
		if (GoogleSaveManager.actionSaveSnapshotFailedEvent == null)
		{
			GoogleSaveManager.actionSaveSnapshotFailedEvent = new Action<string>(GoogleSaveManager.GPGManager_saveSnapshotFailedEvent);
		}
		GPGManager.saveSnapshotFailedEvent += GoogleSaveManager.actionSaveSnapshotFailedEvent;
	}

	private static void GPGManager_saveSnapshotFailedEvent(string result)
	{
		if (GoogleSaveManager.m_debugLogs)
		{
			Debug.Log("GoogleSave: Failed Save" + result);
		}
	}

	private static void GPGManager_saveSnapshotSucceededEvent()
	{
		if (GoogleSaveManager.m_debugLogs)
		{
			Debug.Log("GoogleSave: Saved ok ");
		}
	}

	/// <summary>
	/// Returns false without writing when not signed in, which leaves m_newDataToSave set so a
	/// later SaveIfNeccessary tries again. True only means the write was requested; its outcome
	/// arrives through the snapshot save events, which only log.
	/// </summary>
	private static bool Save()
	{
		if (PlayGameServices.isSignedIn())
		{
			byte[] bytes = Encoding.Unicode.GetBytes(JsonWrapper.SerializeObject(GoogleSaveManager.m_currentSave));
			PlayGameServices.saveSnapshot("SlingKongCharacters", true, bytes, string.Empty, GPGSnapshotConflictPolicy.LAST_KNOWN_GOOD, 0L, -1L);
			GoogleSaveManager.m_newDataToSave = false;
			return true;
		}
		return false;
	}

	private static void OnAuthSuccess(string result)
	{
		if (GoogleSaveManager.m_debugLogs)
		{
			Debug.Log("GoogleSave: Connected " + result);
		}
		// Only a sign-in with no save loaded starts a load; later sign-ins keep the in-memory
		// record.
		if (GoogleSaveManager.m_currentSave == null)
		{
			GoogleSaveManager.LoadSavedGames();
		}
	}

	private void OnDestroy()
	{
	}

	public static void LoadSavedGames()
	{
		PlayGameServices.loadSnapshot("SlingKongCharacters");
		if (GoogleSaveManager.m_debugLogs)
		{
			Debug.Log("Loading saved game.. ");
		}
	}

	private static void OnGameSaveLoadSuccess(GPGSnapshot snapshot)
	{
		// Example: with m_saveTimeStamp at 100, a snapshot stamped 90 or 100 is ignored and one
		// stamped 120 is applied.
		if (snapshot.snapshotData.NotNull() && snapshot.metadata.NotNull() && snapshot.metadata.name == "SlingKongCharacters" && snapshot.metadata.lastModifiedTimestamp > GoogleSaveManager.m_saveTimeStamp)
		{
			// Decoded as UTF-16 to match Encoding.Unicode in Save.
			string @string = Encoding.Unicode.GetString(snapshot.snapshotData);
			if (@string.NotNull<string>())
			{
				GoogleSaveManager.GoogleSaveDataJSON googleSaveDataJSON = null;
				// Malformed JSON throws here; the empty catch leaves the value null, so the
				// snapshot is skipped.
				try
				{
					googleSaveDataJSON = JsonWrapper.DeserializeObject<GoogleSaveManager.GoogleSaveDataJSON>(@string);
				}
				catch
				{
				}
				if (googleSaveDataJSON.NotNull())
				{
					GoogleSaveManager.m_saveTimeStamp = snapshot.metadata.lastModifiedTimestamp;
					GoogleSaveManager.m_currentSave = googleSaveDataJSON;
					GoogleSaveManager.OnCloudAccountsLoaded(GoogleSaveManager.m_currentSave.accounts);
					// If the inventory reports a legacy sync, the flag is recorded and the record
					// is marked dirty so the SaveIfNeccessary call below uploads it.
					if (Game.Inventory.LegacyCloudSyncGoogle(GoogleSaveManager.m_currentSave))
					{
						GoogleSaveManager.m_currentSave.doneLegacySync = true;
						GoogleSaveManager.SetNewDataToSave();
					}
					Game.Instance.SaveData(true);
				}
			}
		}
		// Runs whether or not the snapshot was applied, so changes marked dirty before the load
		// finished are flushed here.
		GoogleSaveManager.SaveIfNeccessary();
	}

	private static void OnGameSaveLoadFail(string result)
	{
		if (GoogleSaveManager.m_debugLogs)
		{
			Debug.Log("GoogleSave: OnGameSaveLoadFail " + result);
		}
	}

	internal static void DebugForceSave()
	{
		GoogleSaveManager.Save();
	}

	public static void SetNewDataToSave()
	{
		GoogleSaveManager.m_newDataToSave = true;
	}

	public static void SaveIfNeccessary()
	{
		if (GoogleSaveManager.m_newDataToSave)
		{
			GoogleSaveManager.Save();
		}
	}

	internal bool HasCurrentSave()
	{
		return GoogleSaveManager.m_currentSave.NotNull();
	}

	internal static void SetCloudAccounts(CloudAccountRecords m_cloudAccountRecords)
	{
		// Ignored until a snapshot has been loaded. OnUploaded runs only when Save requested the
		// write, that is, when the player is signed in.
		if (GoogleSaveManager.m_currentSave.NotNull())
		{
			GoogleSaveManager.m_currentSave.accounts = m_cloudAccountRecords;
			if (GoogleSaveManager.Save())
			{
				m_cloudAccountRecords.OnUploaded();
			}
		}
	}

	/// <summary>
	/// Record written to the snapshot by Save and read back by OnGameSaveLoadSuccess through
	/// JsonWrapper.
	/// </summary>
	[Serializable]
	public class GoogleSaveDataJSON
	{
		public CloudAccountRecords accounts;

		public Dictionary<string, int> characters;

		public Dictionary<string, int> themes;

		public bool doneLegacySync;
	}
}
