/*
 * Tracks what the player owns (characters, themes, hats, coins and consumable bonuses), stores it
 * through Game.Save and reconciles it with the backend. Init must run first: it builds the locked
 * and unlocked character lists from saved unlock bits, loads the currencies, applies any coins
 * left over from an unfinished session, then sets up themes, hats, bonuses, the pachinko prize and
 * any pending gift. Coins earned during a run build up in m_sessionCoins, and ApplySessionCoins
 * merges them into the "cn" currency. Every currency change calls TriggerSyncTransactions, which
 * only raises a flag; UpdateInventory polls that flag to start the backend sync. Trial characters
 * and themes live in separate lists that ClearTemporaryItems empties, and SetTheme routes every
 * theme change through asset loading, listener notification and music.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Inventory : MonoBehaviour
{
	public List<CharacterSet> CharacterSets{ get{return m_characterSets;}}

	public CharacterTemplate LastUsedCharacter{ get{return m_lastUsedCharacter;}}

	public List<ThemeTemplate> Themes{ get{return m_themes;}}

	public CharacterTemplate LastSelectedRandomCharacter{ get{return m_lastSelectedRandomCharacter;}}

	public ThemeTemplate CurrentTheme{get{return m_currentTheme;}}

	/// <summary>
	/// Call this only once themes will no longer change, because SetTheme invokes
	/// OnThemeChangedAction without a null check.
	/// </summary>
	public void Destroy ()
	{
		OnThemeChangedAction = null;
	}

	/// <summary>
	/// Finds the theme by a linear search on Id. An unknown id falls back to
	/// GetCurrentThemeDefault, so callers still get a theme.
	/// </summary>
	public ThemeTemplate GetTheme(string themeId)
	{
		for(int i = 0; i < m_themes.Count; i++)
		{
			if (m_themes[i].Id == themeId)
				return m_themes[i];
		}
		return GetCurrentThemeDefault ();
	}

	public ThemeTemplate GetNextTheme(ThemeTemplate current)
	{
		return current;
	}



	public int TotalCoinsPrev { get { return m_totalCoinsPrev; } }

	/// <summary>
	/// Stores the pending session coins so that Init can add them to the balance if the game ends
	/// before ApplySessionCoins runs.
	/// </summary>
	public void SaveSessionCoins ()
	{
		Game.Save.SetIntValue (GameSave.KeyInt.SESSION_COINS, m_sessionCoins);
	}

	public int SessionCoins { get { return m_sessionCoins; } }

	/// <summary>
	/// Throws KeyNotFoundException if read before Init has added "cn".
	/// </summary>
	public int TotalCoins { get { return m_currencies ["cn"].Balance; } }

	public List<ThemeTemplate> UnlockedThemes{ get { return m_unlockedThemes; } }

	public int TotalCharactersNonRare{ get {
			return m_totalCharactersNonRare; 
		} }

	/// <summary>
	/// Counts only the NORMAL, RARE and PREMIUM occurrence types. Locked characters of any other
	/// type, such as SEASONAL, add to none of the three outputs.
	/// </summary>
	public void CountLockedCharacters (out int normal, out int rare, out int premium)
	{
		normal = 0;
		rare = 0;
		premium = 0;
		for (int i = 0; m_lockedCharacters.Count > i; i++) {
			switch(m_lockedCharacters[i].Occurence)
			{
				case CharacterTemplate.OccurenceType.NORMAL:
					normal++;
					break;
				case CharacterTemplate.OccurenceType.RARE:
					rare++;
					break;
				case CharacterTemplate.OccurenceType.PREMIUM:
					premium++;
					break;
			}
		}
	}

	/// <summary>
	/// Picks from locked rares that are not current live-event prizes. For example, with 3
	/// candidates Random.Range(0, 3) returns index 0, 1 or 2; with one candidate it is returned
	/// directly; with none the result is null.
	/// </summary>
	public CharacterTemplate PickRandomLockedRare ()
	{
		m_pickList.Clear ();
		for (int i = 0; m_lockedCharacters.Count > i; i++) {
			if (m_lockedCharacters [i].IsRare 
				&& !Game.LiveEvents.IsPrize (m_lockedCharacters [i].Id)
			    )
				m_pickList.Add (m_lockedCharacters [i]);
		}
		if (1 < m_pickList.Count)
			return m_pickList [Random.Range (0, m_pickList.Count)];
		else if (1 == m_pickList.Count)
			return m_pickList [0];
		return null;
	}

	/// <summary>
	/// Returns a match only while the character is still locked, so an id that is already unlocked
	/// or unknown gives null.
	/// </summary>
	public CharacterTemplate PickSpecificLockedCharacter (string name)
	{
		for (int i = 0; m_lockedCharacters.Count > i; i++) {
			if (m_lockedCharacters [i].Id == name)
				return m_lockedCharacters [i];
		}
		return null;
	}

	public int GetNumCharacterSets()
	{
		return m_characterSets.Count;
	}

	public CharacterSet GetCharacterSet(int i)
	{
		if(m_characterSets.InRange(i))
			return m_characterSets[i];
		else return null;
	}

	public bool HasLockedRaresAvailable()
	{
		for(int i = 0; i < m_lockedCharacters.Count; i++)
		{
			if(m_lockedCharacters[i].IsRare)
				return true;
		}
		return false;
	}

	public bool HasUnlockedRares()
	{
		for(int i = 0; i < m_unlockedCharacters.Count; i++)
		{
			if(m_unlockedCharacters[i].IsRare)
				return true;
		}
		return false;
	}

	public bool IsHeadStartEnabled()
	{
		return Game.Save.GetIntValue(GameSave.KeyInt.OPTION_ENABLED_HEAD_START) > 0;
	}

	public void SetHeadStartEnabled(bool isEnabled)
	{
		Game.Save.SetIntValue(GameSave.KeyInt.OPTION_ENABLED_HEAD_START, isEnabled == false ? 0 : 1);
	}

	/// <summary>
	/// Head start is also off outside normal mode, when the player has disabled the option, or
	/// during a frenzy. Otherwise a bonus is active when its currency balance is above 0 and it has
	/// not been used this session.
	/// </summary>
	public bool IsBonusActive(GameBonus bonus)
	{
		int i = m_gameBonus.ClampRange((int)bonus);
		if(bonus == GameBonus.HEAD_START)
		{
			if (Game.State.NormalMode==false ||
				IsHeadStartEnabled()==false ||
				Game.LiveEvents.IsFrenzyActive())
				return false;
		}		
		return m_gameBonus[i].IsActive();
	}

	public int GetBonusCount(GameBonus bonus)
	{
		int i = m_gameBonus.ClampRange((int)bonus);
		return m_gameBonus[i].GetCount();
	}

	/// <summary>
	/// With eventActiveDontConsume the bonus is only marked as used: the balance stays the same and
	/// neither a sync nor analytics is triggered. Otherwise one unit is taken from the backing
	/// currency and a sync is flagged.
	/// </summary>
	public void ConsumeBonus(GameBonus bonus, bool eventActiveDontConsume = false)
	{
		int i = m_gameBonus.ClampRange((int)bonus);
		if(eventActiveDontConsume)
		{
			m_gameBonus[i].ConsumeUnlimited();
		}
		else
		{
			int count = m_gameBonus[i].Consume();
			TriggerSyncTransactions ();
			
			TeltaVanAnalytics.ConsumableUsed(bonus, 1);
		}
	}
	
	public CharacterSet GetCharacterSet(string id)
	{
		for(int i = 0; i < m_characterSets.Count; i++)
		{
			if (m_characterSets[i].Id == id)
				return m_characterSets[i];
		}
		return null;
	}

    public List<CharacterTemplate> UnlockedCharacters
    {
        get { return m_unlockedCharacters; }
    }

    public List<CharacterTemplate> LockedCharacters
    {
        get { return m_lockedCharacters; }
    }

    public bool IsCharacterInLockedList(string charId)
    {
        for(int i = 0; i < m_lockedCharacters.Count; i++)
        {
            if(m_lockedCharacters[i].Id == charId)
                return true;
        }
        return false;
    }

    public bool AllCharactersWon()
    {
        return LockedCharacters.Count == 0;
    }

    /// <summary>
    /// Resets the session coin counter and each bonus's used flag, so that every bonus can fire
    /// once per run. The zeroed coin count is not saved here.
    /// </summary>
    internal void InitSession()
    {
	    m_sessionCoins = 0;
        for(int i = 0; i < m_gameBonus.Length; i++)
        {
            m_gameBonus[i].InitSession();
        }
    }


    public void DebugInitCharacterLists()
    {
        InitCharacterLists();
    }
    
    public void DebugInitThemeLists()
    {
	    UpdateUnlockedThemes();	    
    }


    /// <summary>
    /// Rebuilds both character lists and the membership of every set from the entity templates.
    /// Sets are emptied first so that AddToSet does not add duplicates. A character counts as
    /// unlocked when its saved unlock bits, read under its Id, make IsUnlocked true.
    /// </summary>
    private void InitCharacterLists()
    {
		m_totalCharactersNonRare = 0;
		m_lockedCharacters.Clear();
        m_unlockedCharacters.Clear ();
		for(int i = 0; i < m_characterSets.Count; ++i)
		{
			m_characterSets[i].ClearCharacters();
		}
		List<EntityTemplateBase> templates = Game.Entities.GetTemplateList( "character" );
		foreach (EntityTemplateBase kongtbase in templates)
		{
			
            CharacterTemplate kong = kongtbase as CharacterTemplate;
			// Non-playable templates are left out of every list and set.
			if (kong.IsPlayable==false)
                continue;
			int bits = Game.Save.GetIntValue(kongtbase.Id);
			// Bit 1 is forced on for "monkey", so it is always unlocked even after ClearSavedItems
			// zeroes its saved bits. ClearTemporaryCharacters relies on it as the fallback
			// character.
			if (kongtbase.Id=="monkey")
				bits |= 1;
			
			kong.SetUnlockBits(bits);
            
			if (kong.IsUnlocked())
			{
				m_unlockedCharacters.Add(kong);
			}
			else
			{
                m_lockedCharacters.Add(kong);
			}
			AddToSet(kong);
			if (kong.IsRare==false && kong.Occurence!=CharacterTemplate.OccurenceType.SEASONAL)
				m_totalCharactersNonRare++;
		}
		
		
		// CUSTOM Characters.
		{
			
			// Custom characters skip the IsPlayable check and are not counted in
			// m_totalCharactersNonRare.
			List<EntityTemplateBase> templates2 = Game.Entities.GetTemplateList( "characterCustom" );
			
			
			int count = Game.CustomCharacters.GetNumUnlockedAccessories();
			foreach (EntityTemplateBase kongtbase in templates2)
			{
				CharacterTemplate kong = kongtbase as CharacterTemplate;
				int bits = Game.Save.GetIntValue(kongtbase.Id);
				kong.SetUnlockBits(bits);
				if (kong.IsUnlocked())
				{
					m_unlockedCharacters.Add(kong);
				}
				else
				{
					m_lockedCharacters.Add(kong);
				}
				
				AddToSet(kong);
			}
		}
	}

	/// <summary>
	/// Order matters here. Character lists are built first because the pachinko prize lookup
	/// searches m_lockedCharacters and IsCharacterUnlocked reads the lists. Currencies are loaded
	/// before InitGameBonuses, which wraps them.
	/// </summary>
	public void Init ()
	{
		InitCharacterLists ();
		
		m_currencies["cn"] = ServerCurrency.Load ("cn", 88888888);
		m_currencies["bo"] = ServerCurrency.Load ("bo", 0);
		m_currencies["rv"] = ServerCurrency.Load ("rv", 0);
		m_currencies["cn"].SetSyncThreshold(10);

		m_seasonalCollectibles = JSONObjectProtostar.Create(Game.Save.GetStringValue(GameSave.KeyString.SEASONAL_COLLECTIBLES_IDS), -2);
		m_sessionCoins = Game.Save.GetIntValue (GameSave.KeyInt.SESSION_COINS);
		if (0 < m_sessionCoins) { // (should never drop through with unflushed coins. but guard in case )
			// Coins saved by SaveSessionCoins in a run that never reached ApplySessionCoins are
			// recovered here.
			m_currencies["cn"].ModifyBalance(m_sessionCoins, "session");
			m_currencies["cn"].Save();
		}
		m_totalCoinsPrev = m_currencies["cn"].Balance;
		// Zeroing the counter and saving it stops the recovered coins from being added a second
		// time on the next start.
		m_sessionCoins = 0;
		SaveSessionCoins ();

		UpdateUnlockedThemes ();
		// Clearing the current theme makes the next SetTheme call count as a change, so assets
		// load and listeners are notified.
		m_currentTheme = null;
		LoadHatEquips ();
		InitGameBonuses ();
		
		
		m_pachinkoSpecialPrize = null;
		string prizeCharacter = Game.Save.GetStringValue (GameSave.KeyString.PACHINKO_SPECIAL_PRIZE);
		m_pachinkoCollectibles = JSONObjectProtostar.Create(Game.Save.GetStringValue(GameSave.KeyString.PACHINKO_COLLECTIBLES), -2);
		// While a live-event rare override exists and its character is not unlocked (trial
		// characters included), that character and the event's bumper state replace the saved
		// prize and collectibles.
		if (Game.LiveEvents.HasPachinkoRareOverrideNotUnlocked() && false == IsCharacterUnlocked(Game.LiveEvents.GetPachinkoRareOverride(), true)) {
			prizeCharacter = Game.LiveEvents.GetPachinkoRareOverride();
			m_pachinkoCollectibles = Game.LiveEvents.GetPachinkoRareOverrideBumperState();
		}
		// The saved prize is resolved only among locked characters. If it is already unlocked or
		// unknown, it is cleared together with its collectibles.
		if (prizeCharacter.NotNullOrEmpty ()) {
			for (int i = 0; m_lockedCharacters.Count > i; i++) {
				if (m_lockedCharacters [i].Id == prizeCharacter)
					m_pachinkoSpecialPrize = m_lockedCharacters [i];
			}
			if(m_pachinkoSpecialPrize == null)
				ClearPachinkoSpecialPrize();
		}
		
		m_pendingCloudGift = null;
		string giftPending = Game.Save.GetStringValue(GameSave.KeyString.PENDING_GIFT);
		if(giftPending.NotNullOrEmpty())
		{
			// If the JSON cannot be parsed, m_pendingCloudGift stays null and the saved string is
			// left as it was.
			try
			{
				m_pendingCloudGift = PlayFab.Json.JsonWrapper.DeserializeObject<BackendManager.CloudGiftInfo>(giftPending);
			}
			catch {} // Ignore bad Json
		}
	}

	/// <summary>
	/// Called repeatedly. While ServerCurrency.IsSyncing is true the flag stays set, so the sync
	/// starts on a later call once the running one has finished.
	/// </summary>
	internal void UpdateInventory()
	{
		if (m_needsCurrencySync && false==ServerCurrency.IsSyncing)
		{
			SyncTransactions ();
		}
	}
    
    /// <summary>
    /// Saves the new prize, clears its collectibles and unregisters "pachinkoSpecial", so
    /// NeedsPachinkoSpecialPrompt returns true again. If no candidate exists, the prize becomes
    /// null and the save is left untouched.
    /// </summary>
    public void SetUpNewPachinkoSpecialPrize ()
	{
		m_pachinkoSpecialPrize = PickRandomLockedRare ();
		if (m_pachinkoSpecialPrize.NotNull ()) {
			Game.Save.SetStringValue (GameSave.KeyString.PACHINKO_SPECIAL_PRIZE, m_pachinkoSpecialPrize.Id);
			ClearSpecialPachinkoUniques ();
			Game.Save.FirstTimeEvents.UnregisterTutorialEvent ("pachinkoSpecial");
		}
	}
	public void SetUpNewPachinkoSpecialPrize (string name)
	{
		m_pachinkoSpecialPrize = PickSpecificLockedCharacter (name);
		if (m_pachinkoSpecialPrize.NotNull ()) {
			Game.Save.SetStringValue (GameSave.KeyString.PACHINKO_SPECIAL_PRIZE, m_pachinkoSpecialPrize.Id);
			ClearSpecialPachinkoUniques ();
			Game.Save.FirstTimeEvents.UnregisterTutorialEvent ("pachinkoSpecial");
		}
	}
	/// <summary>
	/// Unlike SetUpNewPachinkoSpecialPrize, this writes nothing to the save and clears collectibles
	/// only in memory. That lets RestoreOrigPachinkoRareAfterEventEnd reload the original prize
	/// later.
	/// </summary>
	public void SetUpPachinkoRareEventOverride (string name)
	{
		m_pachinkoSpecialPrize = PickSpecificLockedCharacter(name);
		if (m_pachinkoSpecialPrize.NotNull ()) {
			m_pachinkoCollectibles.Clear ();
			Game.Save.FirstTimeEvents.UnregisterTutorialEvent ("pachinkoSpecial");
		}
	}
	/// <summary>
	/// Reloads the prize and collectibles that were saved before the event override, using the same
	/// lookup as Init.
	/// </summary>
	public void RestoreOrigPachinkoRareAfterEventEnd ()
	{
		string prizeCharacter = Game.Save.GetStringValue (GameSave.KeyString.PACHINKO_SPECIAL_PRIZE);
		m_pachinkoCollectibles = JSONObjectProtostar.Create(Game.Save.GetStringValue(GameSave.KeyString.PACHINKO_COLLECTIBLES), -2);
		m_pachinkoSpecialPrize = null;
		if (prizeCharacter.NotNullOrEmpty ()) {
			for (int i = 0; m_lockedCharacters.Count > i; i++) {
				if (m_lockedCharacters [i].Id == prizeCharacter)
					m_pachinkoSpecialPrize = m_lockedCharacters [i];
			}
			if (m_pachinkoSpecialPrize == null)
				ClearPachinkoSpecialPrize ();
		}
	}
	public void ClearPachinkoSpecialPrize ()
	{
		ClearSpecialPachinkoUniques ();
		m_pachinkoSpecialPrize = null;
		Game.Save.SetStringValue (GameSave.KeyString.PACHINKO_SPECIAL_PRIZE, string.Empty);
	}

	/// <summary>
	/// Must run before Init. It writes "dragon" as the saved prize so that Init resolves it, and
	/// registers "pachinkoSpecial" so that no prompt is shown. This happens only when
	/// "pachinkoDragon" was registered and "dragon" has no unlock bits.
	/// </summary>
	public void OnVersionUpdatePreInit()
	{
		if (Game.Save.FirstTimeEvents.IsTutorialEventRegistered ("pachinkoDragon") &&
		    Game.Save.GetIntValue ("dragon") == 0) {
			Game.Save.SetStringValue (GameSave.KeyString.PACHINKO_SPECIAL_PRIZE, "dragon");
			Game.Save.FirstTimeEvents.RegisterTutorialEvent ("pachinkoSpecial");
		}
	}

	/// <summary>
	/// Must run after Init, because it uses the loaded currencies. Legacy integer keys are moved
	/// into "cn", "bo" and "rv" and then zeroed, so a repeated call adds nothing.
	/// </summary>
	internal void OnVersionUpdatePostInit()
	{
		int coins = Game.Save.GetIntValue(GameSave.KeyInt.COINS);
		if(coins > 0)
		{
			m_currencies["cn"].ModifyBalance(coins, "migrated");
			Game.Save.SetIntValue(GameSave.KeyInt.COINS, 0);
		}
		
		int headStart = Game.Save.GetIntValue("HEAD_START");
		if(headStart > 0)
		{
			m_currencies["bo"].ModifyBalance(headStart, "migrated");
			Game.Save.SetIntValue("HEAD_START", 0);
		}
		
		int autoRevive = Game.Save.GetIntValue("AUTO_REVIVE");
		if(autoRevive > 0)
		{
			m_currencies["rv"].ModifyBalance(autoRevive, "migrated");
			Game.Save.SetIntValue("AUTO_REVIVE", 0);
		}
		
		OnCurrenciesUpdated();
		Game.Instance.SaveData(true);
	}

	/// <summary>
	/// Uses the saved selection when it is unlocked (trial themes included) and is not
	/// "themeChallenge". Failing that it uses a live-event override of the saved id, and otherwise
	/// the current default.
	/// </summary>
	private ThemeTemplate GetSelectedTheme()
	{
		string overrideId = null;

		string selectedTheme = Game.Save.GetStringValue(GameSave.KeyString.SELECTED_THEME);
		ThemeTemplate aTheme = null;
		if (selectedTheme.NotNullOrEmpty () && IsThemeUnlocked(selectedTheme, true) && selectedTheme != "themeChallenge")
		{
			aTheme = GetTheme(selectedTheme);
		}
		else if (false != Game.LiveEvents.IsThemeOverridden (selectedTheme, out overrideId))
		{
			aTheme = GetTheme (overrideId);
		}
		else
		{
			aTheme = GetCurrentThemeDefault ();
		}
		return aTheme;
	}

	/// <summary>
	/// m_themeDefault is set by TemporarilyOverrideTheme and TemporarilyUnlockTheme, and
	/// ClearTemporaryItems resets it to the normal default.
	/// </summary>
	public ThemeTemplate GetCurrentThemeDefault()
	{
        if (m_themeDefault != null)
        {
            return m_themeDefault;
        }
        return GetNormalDefaultTheme();
	}

	/// <summary>
	/// The first entry of m_themes is the base theme. UpdateUnlockedThemes always counts index 0 as
	/// unlocked.
	/// </summary>
	public ThemeTemplate GetNormalDefaultTheme()
	{
		return m_themes[0];
	}

	/// <summary>
	/// Each record shares its ServerCurrency object, so consuming or awarding a bonus changes the
	/// "rv" or "bo" balance directly.
	/// </summary>
	private void InitGameBonuses()
	{
		m_gameBonus[(int)GameBonus.AUTO_REVIVE] = new GameBonusRecord(m_currencies["rv"]);
		m_gameBonus[(int)GameBonus.HEAD_START] = new GameBonusRecord(m_currencies["bo"]);

		for(int i = 0; i < m_gameBonus.Length; i++)
		{
		}
	}

    /// <summary>
    /// Checks permanent unlocks first. Trial characters count only when includeTrialCharacters is
    /// true.
    /// </summary>
    public bool IsCharacterUnlocked(string name, bool includeTrialCharacters = false)
    {
        for(int i = 0; i < m_unlockedCharacters.Count; i++)
        {
            if (name == m_unlockedCharacters[i].Id)
                return true;
        }
		if (includeTrialCharacters)
		{
			for(int i = 0; i < m_temporaryCharacters.Count; i++)
			{
				if (name == m_temporaryCharacters[i].Id)
					return true;
			}
		}
		return false;
	}
	
	
    /// <summary>
    /// Gives every unlocked character all of its supported unlock bits and saves the result under
    /// its Id.
    /// </summary>
    internal void UnlockAllHats(bool p)
    {
        for(int i = 0; i < m_unlockedCharacters.Count; ++i)
		{
			CharacterTemplate kong = m_unlockedCharacters[i];
            if (kong.NotNull())
			{
				kong.AddUnlockBits(kong.GetSupportedUnlockBits());
				Game.Save.SetIntValue(kong.Id, kong.GetUnlockBits());
			}
		}
    }
	
	/// <summary>
	/// Removing an item shifts the next one into slot i, so the index advances only when nothing
	/// was removed. PREMIUM characters are never unlocked here; rare and seasonal ones are unlocked
	/// only when includeRare is true.
	/// </summary>
	public void UnlockAllCharacters(bool includeRare = false)
	{
		for(int i = 0; i < m_lockedCharacters.Count; )
		{
			CharacterTemplate kong = m_lockedCharacters[i];
			if (kong.NotNull())
			{
				if (includeRare || (kong.IsRare==false && kong.Occurence!=CharacterTemplate.OccurenceType.SEASONAL))
				{
					if (kong.Occurence!=CharacterTemplate.OccurenceType.PREMIUM)
					{	
						Game.Save.SetIntValue(kong.Id, 1);
						m_unlockedCharacters.Add(kong);
						m_lockedCharacters.Remove(kong);
						continue;	// No ++ lol 
					}
				}
				
			}
			i++;
		}
		
		GameServices.SubmitScoreCombined(GetNumUnlockedNonPremium(), GameServicesDefines.Leaderboards.TOTAL_CHARACTERS);
	}

	public int GetNumUnlockedNonPremium()
	{
		int count = 0;
		for(int i = 0; i < m_unlockedCharacters.Count; i++)
		{
			if (m_unlockedCharacters[i].Occurence != CharacterTemplate.OccurenceType.PREMIUM)
				count++;
		}
		return count;
	}
	
	
	// When called with fromCloud = true, assumes the unlocks are already saved
	public int UnlockCharacter(CharacterTemplate cha, bool fromCloud = false, int unlockBits = 1) 
	{
		// The bits are merged into the existing ones. The character changes lists only on the
		// transition from 0 bits to non-zero. The return value is HatDefines.CalcAddedBits(start,
		// unlockBits), and 0 is returned when that is not positive or cha is null. With fromCloud
		// set, both the leaderboard submit on a new unlock and Game.Backend.WinItem are skipped,
		// so merged cloud data is not sent back to the server.
		if (cha.NotNull ()) {
			// Keep track of how we merge the cloud and server data
			int start = cha.GetUnlockBits ();
			cha.AddUnlockBits (unlockBits);
			if (start == 0 && cha.GetUnlockBits () > 0) {
				m_lockedCharacters.Remove (cha);
				m_unlockedCharacters.Add (cha);
				if (false == fromCloud)
					GameServices.SubmitScoreCombined (GetNumUnlockedNonPremium (), GameServicesDefines.Leaderboards.TOTAL_CHARACTERS);
			}
			int added = HatDefines.CalcAddedBits (start, unlockBits);
			if (added > 0) {
				GameServices.ReportAchievementCombined ("ACHIEVEMENT_ID_BONUS_ACTIVATED");
				Game.Save.SetIntValue (cha.Id, cha.GetUnlockBits ());
				if (false == fromCloud)
					Game.Backend.WinItem (cha.Id, HatDefines.GetCustomDataFromBits(unlockBits));
				//test achievement
				if (m_unlockedCharacters.Count >= 50) {
					GameServices.ReportAchievementCombined ("ACHIEVEMENT_ID_ALL_KONGS");
				}
				if (cha.IsRare) {
					GameServices.ReportAchievementCombined ("ACHIEVEMENT_ID_RARE_KONG");
					Game.Stats.SetStat ("sessionsSinceRareUnlocked", 0f, true);
				}
				CharacterSet set = Game.Inventory.GetCharacterSet (cha.m_characterSet);
				// A set completes only when all of its characters are unlocked and it holds more
				// than one character.
				if (set.NotNull () && set.NumUnlockedCharacters () >= set.GetNumCharacters () && set.GetNumCharacters () > 1) {
					GameServices.ReportAchievementCombined ("ACHIEVEMENT_ID_COMPLETE_SET");
				}
				return added;
			}
		}
		return 0;
	}

	public int UnlockCharacter(string charId, bool fromCloud = false, int unlockBits = 1)
	{
		CharacterTemplate cha = GetCharacterById (charId);
		return UnlockCharacter (cha, fromCloud, unlockBits);
	}

	/// <summary>
	/// Looks up the "character" templates first, then "characterCustom".
	/// </summary>
	public CharacterTemplate GetCharacterById (string charId)
	{
		CharacterTemplate cha = Game.Entities.GetTemplate<CharacterTemplate> ("character", charId);
		if (cha.IsNull ())
			cha = Game.Entities.GetTemplate<CharacterTemplate> ("characterCustom", charId);
		return cha;
	}

	/// <summary>
	/// Adds the character to the trial list. The live player switch, the disappear effect and the
	/// saved selection happen only when both setAsDefault and firstTime are true.
	/// </summary>
	public void TemporarilyUnlockCharacter(string charId, bool setAsDefault, bool firstTime)
	{
		CharacterTemplate cha = GetCharacterById (charId);
		if (cha.NotNull ()) {
			m_temporaryCharacters.Add(cha);
			if (setAsDefault)
			{
				if (firstTime)
				{
					if (Game.Player != null)
					{
						Game.SwitchPlayerCharacter (cha);
						DoCharacterDisappearEffect ();
					}
					Game.Instance.SetSelectedCharacter (cha.Id);
					Game.UI.Title.SetCharacterName ();
				}
			}
		}
	}
	public void DoCharacterDisappearEffect()
	{
		Game.Entities.SpawnParticle("revive", Game.Player.transform.position);
		Sound.Play(SoundDefines.THEME_TRANSFORM);
	}

	public void DoCharacterFinishFrenzyEffect()
	{
		Game.Entities.SpawnParticle(ParticleDefines.NEW_EVENT_CONFETTI, Game.Player.transform.position);
		Sound.Play(SoundDefines.BASIC_CONFETTI);
	}

	/// <summary>
	/// Only the set's first character (i == 0) can become the selected default.
	/// </summary>
	public void TemporarilyUnlockSet(string setId, bool setAsDefault, bool firstTime)
	{
		CharacterSet set = GetCharacterSet (setId);
		for(int i = 0; i < set.GetNumCharacters();i++)
		{
			TemporarilyUnlockCharacter (set.GetCharacterTemplate(i).Id, setAsDefault && i == 0, firstTime);
		}
	}
	
	/// <summary>
	/// Unlike TemporarilyUnlockTheme, the theme is not added to m_temporaryThemes, and it becomes
	/// the default whenever setAsDefault is true, even when firstTime is false.
	/// </summary>
	public void TemporarilyOverrideTheme(string themeId, bool setAsDefault, bool firstTime)
	{
		for(int i = 0; i < m_themes.Count; i++)
		{
			if (themeId == m_themes[i].Id)
			{
				if (setAsDefault)
				{
					m_themeDefault = m_themes[i];
					
					if (firstTime)
					{
						SetTheme (m_themes[i]);
						SetCurrentThemeAsSelected ();
						SetThemeToSelected ();
						DoThemeChangeEffect ();
					}
					else
					{
						SetThemeToSelected ();
					}
				}
			}
		}
		
	}

	/// <summary>
	/// The theme is added to the trial list, so IsThemeUnlocked with includeTemporaryThemes accepts
	/// it. It replaces the default only on the first call.
	/// </summary>
	public void TemporarilyUnlockTheme(string themeId, bool setAsDefault, bool firstTime)
	{
		for(int i = 0; i < m_themes.Count; i++)
		{
			if (themeId == m_themes[i].Id)
			{
				m_temporaryThemes.Add(m_themes[i]);
				if (setAsDefault)
				{
					if (firstTime)
					{
						m_themeDefault = m_themes[i];
						SetTheme (m_themes[i]);
						SetCurrentThemeAsSelected ();
						SetThemeToSelected ();
						DoThemeChangeEffect ();
					}
					else
					{
						SetThemeToSelected ();
					}
				}
			}
		}
		
	}
	
	private static void DoThemeChangeEffect()
	{
		Game.Entities.SpawnParticle(ParticleDefines.ROLLOVER_FLASH, new Vector3(Game.Camera.Position.x,Game.Camera.Position.y,1));
		Sound.Play(SoundDefines.THEME_TRANSFORM);
	}
	
	/// <summary>
	/// After the trial lists are cleared, a current theme that is not permanently unlocked is
	/// swapped back to the base theme, except in daily challenge mode.
	/// </summary>
	public void ClearTemporaryItems()
	{
		ClearTemporaryCharacters ();
		m_temporaryThemes.Clear ();
        m_themeDefault = GetNormalDefaultTheme();

	    if (CurrentTheme.NotNull() && !IsThemeUnlocked(CurrentTheme) && !Game.State.DailyChallengeMode)
		{
			SetTheme(GetNormalDefaultTheme());
			SetCurrentThemeAsSelected();
			DoThemeChangeEffect();
		}
	}
	
	/// <summary>
	/// Returns true when the active player was using a trial character and was switched back to
	/// "monkey".
	/// </summary>
	public bool ClearTemporaryCharacters()
	{
		m_temporaryCharacters.Clear ();
		if (Game.Player != null && Game.Player.Template.IsUnlocked()==false)
		{
			DoCharacterDisappearEffect ();
			Game.SwitchPlayerCharacter (GetCharacterTemplate("monkey"));
			Game.UI.Title.SetCharacterName();
			return true;
		}
		return false;
	}
	
	
	/// <summary>
	/// A set holds at most 5 characters. Further characters, and characters whose set id is not
	/// found, are only logged.
	/// </summary>
	private void AddToSet(CharacterTemplate tpl)
	{
		CharacterSet set = GetCharacterSet(tpl.m_characterSet);
		if (set.NotNull() && set.GetNumCharacters () < 5) 
		{
			set.AddCharacter(tpl);
		} 
		else if (set.NotNull()) 
		{
			Debug.Log ("Cant add " + tpl.Id + " Set " + set.Id + " is full! ");
		} 
		else 
		{
			Debug.Log ("Cant add " + tpl.Id + " Set " + tpl.m_characterSet + " nonexistent! ");
		}
	}

    public void AddSessionCoins(int toAdd)
    {
		m_sessionCoins += toAdd;
    }

	/// <summary>
	/// Moves the session coins into the "cn" balance, zeroes and saves the counter, then forces a
	/// full save.
	/// </summary>
	public void ApplySessionCoins()
	{
		int coinTotal = ChangeCoins (m_sessionCoins);
		m_sessionCoins = 0;
		SaveSessionCoins ();
		Game.Instance.SaveData (true);
	}

    /// <summary>
    /// completeCallback runs only when the balance covers the cost. Otherwise an error is logged
    /// and the callback is never invoked.
    /// </summary>
    public void SpendCoins(int coins, System.Action<bool> completeCallback = null)
    {
		if (m_currencies["cn"].Balance >= coins)
        {
			ChangeCoins( - coins);
            if (completeCallback != null)
            {
                completeCallback(true);
            }

			Sound.Play(m_soundSpend);
        }
        else
            Debug.LogError("Inventory SpendCoins. Cant Afford " + coins + " Check CanAfford First");
    }
    public void DebugStealCoins()
    {
		ChangeCoins (-m_currencies["cn"].Balance);
    }

    /// <summary>
    /// Example: with a balance of 100 and coinDiff -30, TotalCoinsPrev becomes 100 and the method
    /// returns 70.
    /// </summary>
    int ChangeCoins(int coinDiff)
    {
		ServerCurrency currency = m_currencies["cn"];
		m_totalCoinsPrev = currency.Balance;
		currency.ModifyBalance(coinDiff, "session");
		TriggerSyncTransactions();
		return currency.Balance;
    }

    internal bool CanAfford(string currency, int cost)
    {
        return GetCurrency(currency) >= cost;
    }
    
    /// <summary>
    /// An unknown code logs an error and reads as 0, so CanAfford with that code is true only for a
    /// cost of 0 or less.
    /// </summary>
    internal int GetCurrency(string currencyCode)
    {
	    ServerCurrency currency = null;
	    if (m_currencies.TryGetValue(currencyCode, out currency))
	    {
		    return currency.Balance;
	    }

	    Debug.LogError("Unknown currency " + currencyCode);
	    return 0;
    }

    /// <summary>
    /// Adds (multBy - 1) times the current session coins. For example, 200 coins with multBy 3 adds
    /// 400, for 600 in total; multBy 1 adds nothing.
    /// </summary>
    internal int RewardMultiplySessionCoins(int multBy)
    {
        int bonus = m_sessionCoins * (multBy - 1);
        AddSessionCoins(bonus);
        return bonus;
    }

	internal void RewardCoins(int coins)
	{
		AddSessionCoins (coins);
	}

	internal void CoinsPurchased(int amount)
	{
		Debug.Log ("Coins Purchased");
		ChangeCoins(amount);
	}
	internal void CoinsWon(int amount)
	{
		ChangeCoins(amount);
	}
	/// <summary>
	/// COINS prizes take no action here. THEME unlocks the theme and switches to it. Other types go
	/// through PrizeToGameBonus, which returns GameBonus.TOTAL (one past the last record) for
	/// unmapped types; AwardGameBonus acts only on an index that InRange accepts.
	/// </summary>
	internal void AwardNonCharacterPrize (NonCharacterPrizes bonusType, int num, string id = null, bool delaySync = false)
    {
       if(bonusType == NonCharacterPrizes.COINS)
       {
       }
       else if(bonusType == NonCharacterPrizes.THEME)
       {
			UnlockTheme(id, false);
			SetTheme(id);
       }
       else
       {
           GameBonus gameBonus = PrizeToGameBonus(bonusType);
	       AwardGameBonus(gameBonus, num, "pachinko", delaySync);
       }

    }

    void AwardGameBonus(GameBonus gameBonus, int num, string source, bool delaySync)
    {
        if(m_gameBonus.InRange((int)gameBonus))
        {
            int count = m_gameBonus[(int) gameBonus].Award(num, source);

            // With delaySync set, the caller has to call TriggerSyncTransactions later to flag the
            // sync.
            if (!delaySync)
                TriggerSyncTransactions();
            TeltaVanAnalytics.ConsumableEarned(gameBonus, num);
		}
    }

    /// <summary>
    /// "themeChallenge" is never unlocked. The result is true only when the saved value was 0
    /// beforehand. When fromCloud is false, a new unlock is also reported through
    /// Game.Backend.WinItem.
    /// </summary>
    public  bool UnlockTheme(string themeId, bool fromCloud = false)
	{
		if (themeId == "themeChallenge")
			return false;

		bool newlUnlock = false;
		ThemeTemplate theme = GetTheme(themeId);
		if(theme.NotNull())
		{
		    if (Game.Save.GetIntValue(themeId) == 0)
		    {
		        newlUnlock = true;
				if (false == fromCloud)
					Game.Backend.WinItem(themeId, null);
		    }

            Game.Save.SetIntValue(themeId, 1);
		}
		else
            Debug.LogError("UnlockTheme: unknown theme " + themeId);

		UpdateUnlockedThemes();
		return newlUnlock;
	}

    /// <summary>
    /// Index 0 is always unlocked. Other themes count as unlocked when their saved value, stored
    /// under the theme Id, is above 0.
    /// </summary>
    private void UpdateUnlockedThemes()
    {
        m_unlockedThemes.Clear();
        for(int i = 0; i < m_themes.Count; i ++)
        {
            if (m_themes[i] == null)
				Debug.LogError("UpdateUnlockedThemes Missing Theme!!!");

			if (i==0 || Game.Save.GetIntValue(m_themes[i].Id)>0)
                m_unlockedThemes.Add(m_themes[i]);
        }

    }


    public static GameBonus PrizeToGameBonus(NonCharacterPrizes bonusType)
    {
			switch (bonusType) {
			case NonCharacterPrizes.AUTO_REVIVE:
					return(GameBonus.AUTO_REVIVE);
			case NonCharacterPrizes.HEAD_START:
					return(GameBonus.HEAD_START);
			}

			return GameBonus.TOTAL;
    }


    internal void DebugUnlockAll()
    {
        List<EntityTemplateBase> charT = Game.Entities.GetTemplateList("character");
        foreach (EntityTemplateBase entityTemplateBase in charT)
        {
            CharacterTemplate kong = entityTemplateBase as CharacterTemplate;
			if (kong.IsPlayable)
				UnlockCharacter (kong.Id, false);
        }
    }

    /// <summary>
    /// Requires at least one unlocked character that is neither "magicOrb" nor custom. An empty
    /// list makes the indexing throw, and a list with only excluded characters keeps the loop
    /// running.
    /// </summary>
    internal CharacterTemplate GetRandomUnlocked()
    {
        CharacterTemplate kongT = null;
        do
        {
            kongT = m_unlockedCharacters[Random.Range(0, m_unlockedCharacters.Count)];
        } while (kongT.Id == "magicOrb" || kongT.IsCustom);
        m_lastSelectedRandomCharacter = kongT;
        return kongT;
    }

    internal CharacterTemplate GetCharacterTemplate(string id)
    {
        return Game.Entities.GetTemplate<CharacterTemplate>("character", id);
    }


	/// <summary>
	/// Reapplies the saved or default theme, but only when it differs from the current one.
	/// </summary>
	public void SetThemeToSelected()
	{
		if (m_currentTheme != GetSelectedTheme()) {
			SetTheme(GetSelectedTheme());
		}
	}

	/// <summary>
	/// An unknown themeId does nothing.
	/// </summary>
	public void SetTheme (string themeId, string forceMusicVariant = null)
	{
		for (int i = 0; i < m_themes.Count; i++)
		{
			if (m_themes [i].Id == themeId) {
				SetTheme (m_themes [i], forceMusicVariant);
			}
		}
	}

    /// <summary>
    /// The comparison uses the requested theme, while m_currentTheme may then become its live-event
    /// override. For example, if override X of A is current and SetTheme(A) is called, A differs
    /// from X, so the whole path runs again; X equals the new current theme, so X is not unloaded.
    /// The selection is saved only for unlocked or override themes. Music is ambient for unlocked,
    /// challenge and party themes, and main otherwise, unless forceMusicVariant is given.
    /// </summary>
    public void SetTheme(ThemeTemplate theme, string forceMusicVariant = null)
	{
		ThemeTemplate oldTheme = m_currentTheme;
		if(theme != oldTheme)
		{
			m_currentTheme = theme;
            string overrideThemeId;
            if (Game.LiveEvents.IsThemeOverridden(m_currentTheme.Id, out overrideThemeId))
            {
                m_currentTheme = Game.Inventory.GetTheme(overrideThemeId);
            }
			m_currentTheme.LoadAssets();
			
			if(oldTheme.NotNull () && oldTheme != m_currentTheme)
				oldTheme.UnloadAssets();
			
			OnThemeChangedAction(m_currentTheme);

			if(IsThemeUnlocked(theme, true) || Game.LiveEvents.IsThemeAnOverride(theme.Id))
			{
				SetCurrentThemeAsSelected();
				List<EntityBase>.Enumerator entities;
				if(Game.Entities.GetActiveEntities("character", out entities))
				{
					while(entities.MoveNext())
					{
						// Every active "character" entity is cast to Character; a null result
						// throws on the next line.
						Character character = entities.Current as Character;
						character.OnThemeChanged(theme);
					}
					
				}
			}

			if(Game.MusicManager.NotNull())
			{
				if(forceMusicVariant.IsNullOrEmpty())
				{
					if(IsThemeUnlocked(theme, true) ||
					   theme.name == "themeChallenge" ||
					   theme.name == "themeParty")
						Game.MusicManager.PlayMusic("songAmbient");
					else
						Game.MusicManager.PlayMusic("songMain");
				}
				else
				{
					Game.MusicManager.PlayMusic(forceMusicVariant);
				}
			}
		}
		else
		{
			OnThemeChangedAction(theme);
		}
	}

	/// <summary>
	/// Themes that are in both lists are subtracted back out. For example, unlocked {A, B} and
	/// temporary {B, C} give 2 + 2 - 1 = 3.
	/// </summary>
	public int GetNumUnlockedThemes(bool includeTemporaryThemes = false)
	{
		int count = m_unlockedThemes.Count;
		if(includeTemporaryThemes)
		{
			count += m_temporaryThemes.Count;
			
			//we only care about the cases where the temp theme isnt unlocked normally
			for(int i = 0; i < m_temporaryThemes.Count; i++)
			{
				for(int j = 0; j < m_unlockedThemes.Count; j++)
				{
					if (m_temporaryThemes[i] == m_unlockedThemes[j])
						count--;

				}
			}
		}

		return count;
	}

	public bool IsThemeUnlocked(ThemeTemplate theme, bool includeTemporaryThemes = false)
	{
		for(int i = 0; i < m_unlockedThemes.Count; i++)
		{
			if(theme == m_unlockedThemes[i])
				return true;
		}
		if(includeTemporaryThemes)
		{
			for(int i = 0; i < m_temporaryThemes.Count; i++)
			{
				if(theme == m_temporaryThemes[i])
					return true;
			}
		}
		return false;
	}
    /*DANGERIOUS WILL ROBINSON this is hardcoded crazy, needs some love if we ever get real IAPs.
       currently only used for pausedialog and if this changes it WILL break */
    public bool IsIAPItemOwned(string productID)
    {
        if (productID.IsNullOrEmpty())
            return false;

        if (IsThemeUnlocked(productID))
            return true;

        if (productID == "randomBundle" && IsCharacterUnlocked("magicOrb"))
            return true;

        return false;

    }
	/// <summary>
	/// Compares by Id. The overload that takes a ThemeTemplate compares references.
	/// </summary>
	public bool IsThemeUnlocked(string themeId, bool includeTemporaryThemes = false)
	{
		for(int i = 0; i < m_unlockedThemes.Count; i++)
		{
			if(themeId == m_unlockedThemes[i].Id)
				return true;
		}
		if(includeTemporaryThemes)
		{
			for(int i = 0; i < m_temporaryThemes.Count; i++)
			{
				if(themeId == m_temporaryThemes[i].Id)
					return true;
			}
		}
		return false;
	}

	public bool IsDefaultTheme(ThemeTemplate theme)
	{
		return theme == GetCurrentThemeDefault();
	}

	/// <summary>
	/// m_currentTheme must be set, or reading its Id throws.
	/// </summary>
	internal void SetCurrentThemeAsSelected ()
	{
		Game.Save.SetStringValue (GameSave.KeyString.SELECTED_THEME, m_currentTheme.Id);
	}

	/// <summary>
	/// The prompt is needed while a locked prize exists and "pachinkoSpecial" has not been
	/// registered.
	/// </summary>
	public bool NeedsPachinkoSpecialPrompt ()
	{
		return GetPachinkoSpecialPrize().NotNull() && !(Game.Save.FirstTimeEvents.IsTutorialEventRegistered ("pachinkoSpecial"));
	}

	public CharacterTemplate GetPachinkoSpecialPrize ()
	{
		if (m_pachinkoSpecialPrize.NotNull() && !Game.Inventory.IsCharacterUnlocked (m_pachinkoSpecialPrize.Id))
			return m_pachinkoSpecialPrize;
		return null;
	}

	/// <summary>
	/// Returns true when there is no active prize, so AddPachinkoCollectibleUnique records nothing
	/// in that case.
	/// </summary>
	public bool HasPachinkoCollectibleUnique (string id)
	{
		return GetPachinkoSpecialPrize ().IsNull() || m_pachinkoCollectibles.HasField (id);
	}
	/// <summary>
	/// During a live-event rare override the collectibles are saved through LiveEvents. Otherwise
	/// they go to the game save, so the two states stay separate.
	/// </summary>
	internal void AddPachinkoCollectibleUnique (string id)
	{
		if (Game.LiveEvents.HasPachinkoRareOverrideNotUnlocked()) {
			if (false == HasPachinkoCollectibleUnique (id)) {//special prize character not unlocked yet
				m_pachinkoCollectibles.AddField (id, 1);
				Game.LiveEvents.SavePachinkoRareOverrideBumperState(m_pachinkoCollectibles);
			}
		} else {
			if (false == HasPachinkoCollectibleUnique (id)) {//special prize character not unlocked yet
				m_pachinkoCollectibles.AddField (id, 1);
				Game.Save.SetStringValue (GameSave.KeyString.PACHINKO_COLLECTIBLES, m_pachinkoCollectibles.ToString ());
			}
		}
	}
	internal void ClearSpecialPachinkoUniques ()
	{
		m_pachinkoCollectibles.Clear ();
		Game.Save.SetStringValue (GameSave.KeyString.PACHINKO_COLLECTIBLES, string.Empty);
	}
	internal int GetNumPachinkoCollectibleUnique ()
	{
		if (m_pachinkoCollectibles.NotNull () && m_pachinkoCollectibles.list.NotNull ()) {
			return m_pachinkoCollectibles.list.Count;
		}
		return 0;
	}
	
	
	
	private void DelayedMusicOn ()
	{
		if (Game.State.IsPlaying)
			Game.MusicManager.PlayMusic (Game.Inventory.CurrentTheme.GetMusicMain ());
	}
	
	/// <summary>
	/// Each key is a character Id and each value a hat name. Dictionary.Add throws on a key that is
	/// already present, so this must run only once per load.
	/// </summary>
	private void LoadHatEquips ()
	{
		string hats = Game.Save.GetStringValue(GameSave.KeyString.EQUIPPED_HATS);
		if (hats.NotNullOrEmpty()) {
			JSONObjectProtostar json = JSONObjectProtostar.Create(hats, -2);
			if (json.NotNull () && json.list.NotNull ()) {
				for (int i = 0; i < json.list.Count; i++) {
					m_characterHats.Add(json.keys [i], HatDefines.ToHatId (json.list [i].str));
				}
			}
		}
	}

	/// <summary>
	/// Saves every currency, then the equipped hats. NONE entries are left out; on reload they are
	/// absent, and GetHatEquipped returns NONE for them.
	/// </summary>
	public void Save ()
	{
		foreach (ServerCurrency currency in m_currencies.Values)
		{
			currency.Save();
		}
		
		JSONObjectProtostar json = JSONObjectProtostar.Create();
		foreach (KeyValuePair<string, HatDefines.HatId> pair in m_characterHats) {
			if(pair.Value != HatDefines.HatId.NONE)
				json.SetField(pair.Key, HatDefines.ToString(pair.Value));
		}
		Game.Save.SetStringValue(GameSave.KeyString.EQUIPPED_HATS, json.ToString());
	}

	/// <summary>
	/// The stored hat is returned only while the character still owns it; otherwise the result is
	/// NONE.
	/// </summary>
	internal HatDefines.HatId GetHatEquipped (CharacterTemplate template)
	{
		HatDefines.HatId hat;
		if (m_characterHats.TryGetValue (template.Id, out hat)
		    && HasCharacterGotHat(template, hat)
		    ) {
			return hat;
		}
		return HatDefines.HatId.NONE;
	}

	internal void SetHatEquipped (CharacterTemplate Template, HatDefines.HatId hat)
	{
		m_characterHats[Template.Id] = hat;
	}
	
	/// <summary>
	/// Moves the hat id forward, wrapped with Wrap(0, 8), for up to 8 tries. The first hat the
	/// character both owns and supports is equipped, and then the method returns true.
	/// </summary>
	internal bool SetEquippedHatNext (CharacterTemplate template)
	{
		int next = (int)GetHatEquipped (template);
		int triesLeft = 8;
		do {
			triesLeft--;
			next++;
			next = next.Wrap(0, 8);
			if (HasCharacterGotHat (template, (HatDefines.HatId)next) && template.HasHatSupport((HatDefines.HatId)next))
				break;
		}while (triesLeft > 0);
		if (triesLeft > 0) {
			SetHatEquipped (template, (HatDefines.HatId)next);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Runs the same search as SetEquippedHatNext but changes nothing.
	/// </summary>
	internal bool HasOtherHats (CharacterTemplate template)
	{
		int next = (int)GetHatEquipped (template);
		int triesLeft = 8;
		do {
			triesLeft--;
			next++;
			next = next.Wrap(0, 8);
			if (HasCharacterGotHat (template, (HatDefines.HatId)next) && template.HasHatSupport((HatDefines.HatId)next))
				break;
		}while (triesLeft > 0);
		if (triesLeft > 0) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// With no live player, the selected character's template is checked instead, and a missing
	/// template counts as owning the hat. When a random character is selected, an error is logged
	/// and the result is true.
	/// </summary>
	public bool HasCurrentCharacterGotHat (HatDefines.HatId hat)
	{
		CharacterBase kong = Game.Player;
		if (kong.NotNullOrDespawned ()) {
			return HasCharacterGotHat (kong.Template, hat);
		} else {
			if (Game.Instance.HasRandomCharacterSelected () == false) {
				CharacterTemplate base_template = Game.Entities.GetTemplate<CharacterTemplate> ("character", Game.Instance.GetSelectedCharacter ());
				return base_template.IsNull() || HasCharacterGotHat (base_template, hat);
			} else {
				Debug.LogError ("HasCurrentCharacterGotHat No Current Character! " + (Game.Instance.HasRandomCharacterSelected () ? "Orb Selected" : ""));
				return true;
			}
		}
	}
	
	public bool HasLastUsedCharacterGotHat (HatDefines.HatId hat)
	{
		CharacterTemplate kong = m_lastUsedCharacter;
		if (kong.NotNull ()) {
			return HasCharacterGotHat (kong, hat);
		} else {
			Debug.LogError ("HasLastUsedCharacterGotHat No Current Character!");
			return false;
		}
	}
	
	/// <summary>
	/// A null template counts as owning every hat.
	/// </summary>
	internal bool HasCharacterGotHat (CharacterTemplate template, HatDefines.HatId hat)
	{
		return template.IsNull() || template.HasGotHat (hat);
	}

	/// <summary>
	/// Checks hat ids 1 to 7 only. A hat counts when the character supports it, does not own it and
	/// it is listed in m_naturallyOccurringHats.
	/// </summary>
	public int GetNumLockedHatsAvailable ()
	{
		int count = 0;
		foreach (CharacterTemplate kongTemplate in m_unlockedCharacters) {
			for (int hatID = 1; hatID < 8; hatID++) {
				if (kongTemplate.HasHatSupport ((HatDefines.HatId)hatID)
			    && false == HasCharacterGotHat (kongTemplate, (HatDefines.HatId)hatID) && IsNaturallyOccuring((HatDefines.HatId)hatID)) {
					count++;
				}
			}
		}
		return count;
	}

	/// <summary>
	/// Returns true for a null character as well as for one with no missing natural hats.
	/// </summary>
	internal bool HasCharacterGotAllNaturalHats(CharacterTemplate kong)
	{
		if(kong.NotNull())
		{
			for (int hatIDInt = 1; hatIDInt < 8; hatIDInt++) {
				HatDefines.HatId hatID = (HatDefines.HatId)hatIDInt;
				if (IsNaturallyOccuring(hatID) && kong.HasHatSupport (hatID) && !kong.HasGotHat (hatID)) {
					return false;
				}
			}			
		}
		return true;
	}
						
	/// <summary>
	/// When no character qualifies, all three outputs stay empty and the result is false.
	/// </summary>
	public bool GetRandomLockedHatForRandomKong(out string kongID, out string kongDisplayName, out string hatID)
	{
		kongID = string.Empty;
		kongDisplayName = string.Empty;
		hatID = string.Empty;
		CharacterTemplate kongTemplate = GetRandomUnlockedKongWithLockedHats();
		if(kongTemplate.NotNull())
		{
			HatDefines.HatId randomHatId = GetRandomLockedHat(kongTemplate);
			kongID = kongTemplate.Id;
			kongDisplayName = kongTemplate.DisplayName;
			hatID = randomHatId.ToString();
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns true when there is no live player.
	/// </summary>
	internal bool HasCurrentCharacterGotAllNaturalHats()
	{
		CharacterBase kong = Game.Player;
		if (kong.NotNullOrDespawned())
		{
			for (int hatIDInt = 1; hatIDInt < 8; hatIDInt++)
			{
				HatDefines.HatId hatID = (HatDefines.HatId)hatIDInt;
				if (IsNaturallyOccuring(hatID) && kong.Template.HasHatSupport(hatID) && kong.Template.HasGotHat(hatID) == false)
				{
					return false;
				}
			}		
		}
		return true;
	}
	
	
	/// <summary>
	/// Uses the same 1 to 7 filter as GetNumLockedHatsAvailable. It returns NONE when that filter
	/// leaves nothing.
	/// </summary>
	internal HatDefines.HatId GetRandomLockedHat(CharacterTemplate template)
	{
		List<HatDefines.HatId> lockedHats = new List<HatDefines.HatId>();
		for (int hatID = 1; hatID < 8; hatID++) {
			if (template.HasHatSupport ((HatDefines.HatId)hatID)
			    && false == HasCharacterGotHat (template, (HatDefines.HatId)hatID) && IsNaturallyOccuring((HatDefines.HatId)hatID)) {
				lockedHats.Add ((HatDefines.HatId)hatID);
			}
		}
		if (lockedHats.Count > 0) {
			return lockedHats [Random.Range (0, lockedHats.Count)];
		}
		return HatDefines.HatId.NONE;
	}
	
	private bool IsNaturallyOccuring(HatDefines.HatId hatId)
	{
		for(int i = 0; i < m_naturallyOccurringHats.Length; i++)
		{
			if(hatId == m_naturallyOccurringHats[i])
				return true;
		}
		return false;
	}	

	/// <summary>
	/// Includes id 0, and keeps ids the character both supports and owns.
	/// </summary>
	internal HatDefines.HatId GetRandomUnlockedHatIncludingNoHat (CharacterTemplate template)
	{
		List<HatDefines.HatId> unlockedHats = new List<HatDefines.HatId>();
		for (int hatID = 0; hatID < 8; hatID++) {
			if (template.HasHatSupport ((HatDefines.HatId)hatID)
			    && HasCharacterGotHat (template, (HatDefines.HatId)hatID)) {
				unlockedHats.Add ((HatDefines.HatId)hatID);
			}
		}
		if (unlockedHats.Count > 0) {
			return unlockedHats [Random.Range (0, unlockedHats.Count)];
		}
		return HatDefines.HatId.NONE;
	}
	
	/// <summary>
	/// The bit is saved only for characters that are permanently unlocked. The achievement and the
	/// spawner refresh happen either way.
	/// </summary>
	internal void UnlockHat (CharacterTemplate template, HatDefines.HatId unlockBit)
	{
		if (template.NotNull()) {
			int addBits = 0;
			HatDefines.AddHatBit (ref addBits, unlockBit);
			if (IsCharacterUnlocked (template.Id)) {
				UnlockCharacter (template, false, addBits);
			}
			GameServices.ReportAchievementCombined ("ACHIEVEMENT_ID_BONUS_ACTIVATED");
			Game.Level.CurrentSpawner.RefreshActiveCollectibles();
		}
	}
	/// <summary>
	/// Skipped once doneLegacySync is set. Unlocks are merged with fromCloud set, so nothing is
	/// reported back to the server, and the result is true when any characters or themes were
	/// present.
	/// </summary>
	internal bool LegacyCloudSyncGoogle(GoogleSaveManager.GoogleSaveDataJSON saveJSON)
	{
		if (saveJSON.doneLegacySync == false) {
			bool res = false;
			if (saveJSON.characters.NotNull () && saveJSON.characters.Count > 0) {
				foreach (KeyValuePair<string, int> pair in saveJSON.characters) {
					UnlockCharacter (pair.Key, true, pair.Value);
				}
				res = true;
			}
			if (saveJSON.themes.NotNull () && saveJSON.themes.Count > 0) {
				foreach (KeyValuePair<string, int> pair in saveJSON.themes) {
					UnlockTheme (pair.Key, true);
				}
				res = true;
			}
			return res;
		}
		return false;
	}

	/// <summary>
	/// A character that is both rare and seasonal is added twice when includeSeaonal is true, which
	/// doubles its chance of being picked.
	/// </summary>
	internal CharacterTemplate GetRandomLockedRare (bool includeSeaonal = false)
	{
		List<CharacterTemplate> lockedRares = new List<CharacterTemplate> ();
		foreach (CharacterTemplate cha in m_lockedCharacters) {
			if (cha.IsRare) {
				lockedRares.Add (cha);
			}
			if (cha.IsSeasonal) {
				if (includeSeaonal) {
					lockedRares.Add (cha);
				}
			}
		}
		if (lockedRares.Count >= 1) {
			return lockedRares [Random.Range (0, lockedRares.Count)];
		}
		return null;
	}

	/// <summary>
	/// Picks among non-custom unlocked characters that are still missing a natural hat.
	/// </summary>
	internal CharacterTemplate GetRandomUnlockedKongWithLockedHats ()
	{
		List<CharacterTemplate> lockedRares = new List<CharacterTemplate> ();
		foreach (CharacterTemplate kong in m_unlockedCharacters) {
			if (kong.IsCustom == false && HasCharacterGotAllNaturalHats (kong) == false) {
				lockedRares.Add (kong);
			}
		}
		if (lockedRares.Count >= 1) {
			return lockedRares [Random.Range (0, lockedRares.Count)];
		}
		return null;
	}

	/// <summary>
	/// Counts sets, not characters. The locked characters are appended to the list passed in,
	/// through GetLockedCharactersInSet.
	/// </summary>
	internal int GetLockedCharsInOpenNormalSets (List<CharacterTemplate> lockedCharactersInOpenSets)
	{
		int count = 0;
		for (int i = 0; i < m_characterSets.Count; i+=1) {
			if(m_characterSets[i].IsNormal && m_characterSets[i].HasACharacterUnlocked()) {
				int numLockedChars = m_characterSets[i].GetLockedCharactersInSet(lockedCharactersInOpenSets);
				if(numLockedChars > 0)
				{
					count+=1;
				}
			}
		}
		return count;
	}

	/// <summary>
	/// Returns the position in the "character" template list, or -1 if no template has that id.
	/// </summary>
	internal int GetCharacterIndex(string p)
	{
		List<EntityTemplateBase> templates = Game.Entities.GetTemplateList( "character" );
		for (int i = 0; i < templates.Count; i++) {
			if(templates[i].Id == p)
				return i;
		}
		return -1;
	}

	internal string GetCharacterByIndex(int i)
	{
		List<EntityTemplateBase> templates = Game.Entities.GetTemplateList( "character" );
		if(i < templates.Count && i >= 0) {
			return templates[i].Id;
		}
		return null;
	}



	/// <summary>
	/// Works as a two-way merge. Local unlocks are copied first. Each server item is unlocked
	/// locally (fromCloud) and removed from that copy; whatever stays in the copy exists only
	/// locally and is queued in inventorySync.newItems for upload. When clearExisting is set, the
	/// copy holds only what InitCharacterLists still unlocks, such as "monkey", plus the base
	/// theme.
	/// </summary>
	public  void SyncInventoryFromCloud(List<PlayFab.ClientModels.ItemInstance> items, BackendManager.InventorySync inventorySync, bool clearExisting)
	{
	    if (clearExisting)
	        ClearSavedItems();

        if(items != null)
        {
            List<CharacterTemplate> oldCharacters = new List<CharacterTemplate>(UnlockedCharacters.Count);
            for (int i = 0; i < UnlockedCharacters.Count; i++)
                oldCharacters.Add(UnlockedCharacters[i]);

            List<ThemeTemplate> oldThemes = new List<ThemeTemplate>(UnlockedThemes.Count);
            for (int i = 0; i < UnlockedThemes.Count; i++)
                oldThemes.Add(UnlockedThemes[i]);

            for (int i = 0; i < items.Count; i++)
            {
                PlayFab.ClientModels.ItemInstance item = items[i];
                if (item.ItemClass == "theme")
                {
                    ThemeTemplate theme = GetTheme(item.ItemId);
                    if (theme.NotNull())
                    {
                        if (Game.Inventory.UnlockTheme(theme.Id, true))
						{
							Debug.Log ("CloudSyncGoogle Local Unlocked Theme" + theme.Id);
						}
						
                        for (int j = 0; j < oldThemes.Count; j++)
                        {
                            ThemeTemplate ctheme = oldThemes[j];
                            if (ctheme.Id == theme.Id)
                            {
                                oldThemes.RemoveAt(j);
                                break;
                            }
                        }
                    }
                    

                }
                else if(item.ItemClass.ComparePrefix("kong") || item.ItemClass.ComparePrefix("custom") )
                {
                    HatDefines.HatId hat = HatDefines.HatId.NONE;
					int itemBits = 1;//every character starts with a crown
					if(items [i].CustomData.NotNull())
					{
                    	itemBits |= HatDefines.GetBitsItemCustomData(items[i].CustomData, ref hat);
					}
                    for (int j = 0; j < oldCharacters.Count; j ++)
                    {
                        CharacterTemplate character = oldCharacters[j];
                        if (character.Id == item.ItemId)
                        {
							// itemBits is at least 1, so this holds for every matching character.
							if (character.GetUnlockBits() == 0 || itemBits > 0)
							{
                                oldCharacters.RemoveAt(j);
								break;
							}
                        }
                    }
                    int newBits = UnlockCharacter(item.ItemId, true, itemBits);
                }
                

            }

            Game.Offers.ValidatePrizes();

            for (int i = 0; i < oldCharacters.Count; i++)
            {
                BackendManager.InventorySync.Item newItem = new BackendManager.InventorySync.Item();
                newItem.id = oldCharacters[i].Id;
				newItem.customData = HatDefines.GetCustomDataFromBits(oldCharacters[i].GetUnlockBits());
                inventorySync.newItems.Add(newItem);
            }
           
            for (int i = 0; i < oldThemes.Count; i ++)
            {
				// The base theme is always unlocked locally, so it is never queued for upload.
				if (oldThemes[i] != Game.Inventory.GetNormalDefaultTheme())
				{
					BackendManager.InventorySync.Item newItem = new BackendManager.InventorySync.Item();
					newItem.id = oldThemes[i].Id;
                
					newItem.customData = HatDefines.GetCustomDataFromBits(1);
                
					inventorySync.newItems.Add(newItem);
				}
            }
            
            Game.CustomCharacters.UnlockCustomCharactersByAccessories(true);

            GameServices.SubmitScoreCombined(Game.Inventory.NumUnlockedCharacters(), GameServicesDefines.Leaderboards.TOTAL_CHARACTERS);
        }
    }
    
    /// <summary>
    /// Zeroes and saves the unlock bits of every unlocked character and the saved value of every
    /// unlocked theme, then rebuilds both lists. Index 0 stays unlocked.
    /// </summary>
    private void ClearSavedItems()
    {
        for (int i = 0; i < m_unlockedCharacters.Count; i++)
        {
            CharacterTemplate character = m_unlockedCharacters[i];
            character.ClearUnlocks();
            Game.Save.SetIntValue(character.Id, character.GetUnlockBits());
        }

        InitCharacterLists();

        for (int i = 0; i < m_unlockedThemes.Count; i++)
        {
            ThemeTemplate theme = m_unlockedThemes[i];
			Game.Save.SetIntValue(theme.Id, 0);
        }
        UpdateUnlockedThemes();
    }

	internal int NumUnlockedCharacters ()
	{
		return m_unlockedCharacters.Count;
	}

	internal void SetLastUsedCharacter (CharacterTemplate kong)
	{
		m_lastUsedCharacter = kong;
	}
	
	internal void AwardCrownOnLastUsed ()
	{
		AwardCrownOnCharacter (m_lastUsedCharacter);
	}
	
	internal void AwardCrownOnCharacter (CharacterTemplate character)
	{
		if (character.NotNull()) {
			UnlockHat (character, HatDefines.HatId.CROWN);
			SetHatEquipped (character, HatDefines.HatId.CROWN);
		}
	}

    /// <summary>
    /// Keeps the in-memory gift and the saved JSON in step. ApplyCloudGift clears both.
    /// </summary>
    internal void SetCloudGift(BackendManager.CloudGiftInfo giftInfo, string json)
    {
        m_pendingCloudGift = giftInfo;
        Game.Save.SetStringValue(GameSave.KeyString.PENDING_GIFT, json);
    }

    internal BackendManager.CloudGiftInfo GetPendingGift()
    {
        return m_pendingCloudGift;
    }

    internal void ApplyCloudGift()
    {
        SetCloudGift(null, string.Empty);
    }

    /// <summary>
    /// Only currencies found in both the table and the server dictionary are updated. Listeners are
    /// notified in every case.
    /// </summary>
    internal void UpdateCurrenciesFromServer(Dictionary<string, int> dictionary, bool clearUnsynced)
    {
	    foreach (KeyValuePair<string, ServerCurrency> kvp in m_currencies)
	    {
		    if (dictionary.ContainsKey(kvp.Key))
		    {
			    kvp.Value.OnInitialSync(dictionary[kvp.Key], clearUnsynced);
		    }
	    }
	    OnCurrenciesUpdated();
    }

    /// <summary>
    /// Only raises the flag when a currency reports NeedsToSync; the request itself is started by
    /// UpdateInventory.
    /// </summary>
    internal void TriggerSyncTransactions()
    {
	    foreach (ServerCurrency currency in m_currencies.Values)
	    {
		    if (currency.NeedsToSync())
		    {
			    m_needsCurrencySync = true;
			    break;
		    }
	    }
    }

	private void SyncTransactions()
	{
		// The flag is cleared before the request, so changes made while it is in flight raise it
		// again for a later sync.
		m_needsCurrencySync = false;
		Game.Backend.SyncTransactions (m_currencies, (result) =>
		{
			if (result.NotNull())
			{
				if (result.transactions.NotNull())
				{
					for (int i = 0; i < result.transactions.Length; i++)
					{
						BackendManager.TransactionResult transaction = result.transactions[i];
						if (m_currencies.ContainsKey(transaction.VirtualCurrency))
						{
							m_currencies[transaction.VirtualCurrency].OnBalanceSyncResponse(transaction);
						}
					}
					OnCurrenciesUpdated();
				}
			}
			else
			{
				// A null result passes null to every currency's OnBalanceSyncResponse. In that
				// case OnCurrenciesUpdated is not invoked.
				foreach (ServerCurrency currency in m_currencies.Values)
				{
					currency.OnBalanceSyncResponse(null);
				}
			}
		});

	}

	internal void TriggerSyncItems()
	{
	}

	/// <summary>
	/// Links a consumable bonus to its ServerCurrency: the balance is the count, and
	/// m_usedThisSession allows one use per run until InitSession clears it.
	/// </summary>
	public class GameBonusRecord
	{
		private bool m_usedThisSession;
		private ServerCurrency m_currency;

		public GameBonusRecord(ServerCurrency currency)
		{
			m_currency = currency;
		}

		public bool UsedThisSession { get { return m_usedThisSession; } }

		/// <summary>
		/// Marks the bonus as used, takes 1 from the balance, and returns the remaining balance.
		/// </summary>
		public int Consume()
		{
			m_usedThisSession = true;
			m_currency.ModifyBalance(-1, "session");
			return m_currency.Balance;
		}

		public bool IsActive()
		{
			return GetCount() > 0 && !m_usedThisSession;
		}

		public int GetCount()
		{
			return m_currency.Balance;
		}

		public void InitSession()
		{
			m_usedThisSession = false;
		}

		internal int Award(int num, string source)
		{
			m_currency.ModifyBalance(num, source);
			return GetCount();
		}

		internal void ConsumeUnlimited()
		{
			m_usedThisSession = true;
		}
	}
}
