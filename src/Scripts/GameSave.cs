/*
 * Wraps Unity PlayerPrefs as typed key-value storage, where the key string for each enum member is
 * that member's name, found by casting the enum to int and indexing arrays built once by
 * Enum.GetNames. Overloads taking a raw string key reach entries that fall outside the enums. Init
 * loads the FIRST_TIME_EVENTS string into the FirstTimeEventControl, and SaveFirstTimeEvents hands
 * this instance back to that control for saving. Setters write through PlayerPrefs, and ForceWrite
 * calls PlayerPrefs.Save to flush them.
 */
using UnityEngine;
using System;

/// <summary>
/// This is the class responsible for loading and saving the game's save data.
/// Currently uses PlayerPrefs. 
/// </summary>
public class GameSave
{
	// defined keys
	public enum KeyFloat
	{
		/// <summary>
		/// KeyFloat.COINS and KeyInt.COINS both produce the key string "COINS", so they name the
		/// same PlayerPrefs entry.
		/// </summary>
		COINS
        , AD_INTERVAL
        , AD_INTERVAL_STATIC
    }
    /// <summary>
    /// The stored key is the member name, so renaming a member points it at a different PlayerPrefs
    /// entry. Giving members explicit non-sequential values would break the name lookup by
    /// (int)key.
    /// </summary>
    public enum KeyInt
    {
        COINS
        , HAS_FREE_PACHINKO
        , BEST_SCORE
        , LEVEL_PROGRESS
        , NOTIFICATION_STATE
        , OPTION_ENABLED_MUSIC
        , OPTION_ENABLED_SFX
        , RATE_US_STATUS
        , NEXT_RATE_US_PROMPT
        , NEWS_SEQ
        , OPTION_ENABLED_GAME_SERVICES
        , OPTION_ENABLED_HEAD_START
        , SESSION_COINS
        , OPTION_ENABLED_REPLAYS
        , NETWORK_TIME_OFFSET
        , SEASONAL_COLLECTIBLE
        , REFRESHES_NEXT_SPECIAL_PACHINKO
        , DAILY_BEST_SCORE
        , DAILY_NUM_LIVES
        , DAILY_TOTAL_STARS
        , DAILY_CHALLENGE_CUMULATIVE_DAYS
        , DAILY_CHALLENGE_SEEN
        , DAILY_BEAT_WORLD_SCORE
        , DAILY_LAST_SEED
        , DAILY_PRIZE_DAYS
        , HAS_HAD_RESTORE_PROMPT
		, BACKEND_TIME_OFFSET
		, HAS_SEEN_RARE_KONG_OFFER
	}
	public enum KeyString
	{
		SELECTED_CHAR
        , DAILY_WINNABLE
        , DAILY_WINNABLE_NEXT
        , LAST_PRIZE_UPDATE_TIME
        , USERNAME
        , FIRST_TIME_EVENTS
        , LAST_WHEEL_UPDATE_TIME
        , STATS
        , LAST_PLAYED_VERSION
        , NEWS
        , DEFERRED_PURCHASES
        , SELECTED_THEME
        , EQUIPPED_HATS
        , SEASONAL_COLLECTIBLES_IDS
        , LAST_SEASONAL_CHAR
        , PACHINKO_COLLECTIBLES
		, GUEST_USER_ID
		, CONNECTED_FACEBOOK_ID
		, PACHINKO_SPECIAL_PRIZE
		, LIVEOPS_DATA
		, DAILY_MULTIDAY_PRIZE
		, DAILY_WORLD_AVG_PRIZE
		, DAILY_FRIEND_CHALLENGES
        , INVENTORY
        , EVENT_CURRENT
        , EVENT_STATE
		, PENDING_GIFT
		, CURRENT_ACCOUNT
		, ACCOUNTS
		, CUSTOM_SET_NAME
		, EVENT_NEXT
		, LAST_TITLE_DATA_FETCH
    }
	/// <summary>
	/// Stored as its int value, so an absent key reads back as PlayerPrefs' default of 0, which is
	/// UNREQUESTED.
	/// </summary>
	public enum NotificationState
	{
		UNREQUESTED
		,ACCEPTED
		,DECLINED_NEVER_REQUESTED
		,DECLINED_REQUESTED
	}

	FirstTimeEventControl m_firstTimeEvents = new FirstTimeEventControl();
    public FirstTimeEventControl FirstTimeEvents
    {
        get { return m_firstTimeEvents; }
    }

    public void Init()
    {
        m_firstTimeEvents.Init(GetStringValue(KeyString.FIRST_TIME_EVENTS));
    }

	public void SetNotificationState(NotificationState state)
	{
		SetIntValue(KeyInt.NOTIFICATION_STATE, (int)state);
		if(state == NotificationState.ACCEPTED)
		{
		}
	}
	public NotificationState GetNotificationState()
	{
		return (NotificationState)GetIntValue(KeyInt.NOTIFICATION_STATE);
	}
	
    #region KEY TO STORAGE REPRESENTATION RELATION
    
    /// <summary>
    /// Enum.GetNames orders names by value, and these enums use the default values 0, 1, 2, and so
    /// on, so each name sits at the index equal to its value. For example, KeyInt.BEST_SCORE is 2
    /// and maps to "BEST_SCORE".
    /// </summary>
    static readonly string[] m_keyStringsInt = Enum.GetNames(typeof(KeyInt));
    static readonly string[] m_keyStringsString = Enum.GetNames(typeof(KeyString));
    static readonly string[] m_keyStringsFloat = Enum.GetNames(typeof(KeyFloat));

	// integers
	public int GetIntValue(KeyInt key) { return PlayerPrefs.GetInt(m_keyStringsInt[(int)key]); }
	public void SetIntValue(KeyInt key, int val) { PlayerPrefs.SetInt(m_keyStringsInt[(int)key], val); }
    /// <summary>
    /// Reads the current value and writes back the sum, so an absent key counts as 0. For example,
    /// a stored 5 adjusted by -2 becomes 3.
    /// </summary>
    public void AdjustIntValue(KeyInt key, int delta)
    {
        var entry = m_keyStringsInt[(int)key];
        PlayerPrefs.SetInt(entry, PlayerPrefs.GetInt(entry) + delta);
    }

	// integers - key is a string
	public int GetIntValue(string key) { return PlayerPrefs.GetInt(key); }
	/// <summary>
	/// Raw string keys skip the enum tables, so they can name any entry, including dynamically
	/// built ones.
	/// </summary>
	public void SetIntValue(string key, int val) { PlayerPrefs.SetInt(key, val); }

	// floats
	public float GetFloatValue(KeyFloat key) { return PlayerPrefs.GetFloat(m_keyStringsFloat[(int)key]); }
	public void  SetFloatValue(KeyFloat key, float val) { PlayerPrefs.SetFloat(m_keyStringsFloat[(int)key], val); }

	// strings
	public string GetStringValue(KeyString key) { return PlayerPrefs.GetString(m_keyStringsString[(int)key]); }
	public string GetStringValue(string key) { return PlayerPrefs.GetString(key); }
	public void   SetStringValue(KeyString key, string val) { PlayerPrefs.SetString(m_keyStringsString[(int)key], val); }
	public void   SetStringValue(string key, string val) { PlayerPrefs.SetString(key, val); }

    /// <summary>
    /// Returns the stored text unparsed, which is the JSON printed by SetStringArray and not an
    /// array.
    /// </summary>
    public string GetStringArray(KeyString key) { return PlayerPrefs.GetString(m_keyStringsString[(int)key]); }
    public void   SetStringArray(KeyString key, string[] array)
    {
        // Collects each element into a JSON array and stores its printed text as an ordinary
        // string value under the key.
        var json = JSONObjectProtostar.Create();
        for (int i = 0; i < array.Length; ++i) json.Add(array[i]);
        SetStringValue(key, json.Print(false));
    }
    #endregion

    // first time events
    public void SaveFirstTimeEvents()
    {
        m_firstTimeEvents.SaveTutorialEvents(this);
    }

	internal void ForceWrite()
	{
		// Pending PlayerPrefs writes are flushed to storage here instead of waiting for Unity to
		// save them on its own.
		PlayerPrefs.Save();
	}

    /// <summary>
    /// Lets callers tell an absent entry apart from one that holds the default value.
    /// </summary>
    public bool HasKey(KeyString key) { return PlayerPrefs.HasKey(m_keyStringsString[(int)key]); }
}
