/*
 * Holds the state of the partial Inventory class: character sets and themes set in the Unity
 * inspector, runtime lists that sort characters and themes into unlocked, locked and temporary,
 * the currency table, bonus records, equipped hats and pachinko prize data. The methods in the
 * rest of the class read and rebuild these fields.
 */
using UnityEngine;
using System.Collections.Generic;
using HeavyDutyInspector;

public partial class Inventory : MonoBehaviour
{
	#region Constants
	private const string CLOUD_KEY_DONE_LEGACY_SYNC = "doneLegacySync";
	#endregion

	#region Members
	[SerializeField][ReorderableList]
	private List<CharacterSet> m_characterSets;
	/// <summary>
	/// Keyed by currency code. Init fills "cn", "bo" and "rv", and TotalCoins reads "cn" directly,
	/// so nothing may read it before Init runs.
	/// </summary>
	Dictionary<string, ServerCurrency> m_currencies = new Dictionary<string, ServerCurrency>();
	/// <summary>
	/// Set by TriggerSyncTransactions and cleared by SyncTransactions. UpdateInventory checks it on
	/// each call.
	/// </summary>
	[System.NonSerialized]bool m_needsCurrencySync;
	[System.NonSerialized]Dictionary<string, HatDefines.HatId> m_characterHats = new Dictionary<string, HatDefines.HatId>();
	public System.Action OnCurrenciesUpdated = () => { };

	/// <summary>
	/// Indexed by the GameBonus enum, with one slot per value below TOTAL. InitGameBonuses fills
	/// the AUTO_REVIVE and HEAD_START slots.
	/// </summary>
	private GameBonusRecord[] m_gameBonus = new GameBonusRecord[(int)GameBonus.TOTAL];

	[System.NonSerialized]
	private List<CharacterTemplate> m_unlockedCharacters = new List<CharacterTemplate>();

	[System.NonSerialized]
	private List<CharacterTemplate> m_lockedCharacters = new List<CharacterTemplate>();

	[System.NonSerialized]
	private List<CharacterTemplate> m_temporaryCharacters = new List<CharacterTemplate>();

	CharacterTemplate m_lastUsedCharacter;

	[SerializeField][ReorderableList]
	private List<ThemeTemplate> m_themes;

	[System.NonSerialized]
	private List<ThemeTemplate> m_unlockedThemes = new List<ThemeTemplate>();

	[System.NonSerialized]
	private List<ThemeTemplate> m_temporaryThemes = new List<ThemeTemplate>();

	[System.NonSerialized]
	private ThemeTemplate m_currentTheme; // current visible theme in game

	[System.NonSerialized]
	private ThemeTemplate m_themeDefault; // temporarily overridden default theme

	[System.NonSerialized]
	CharacterTemplate m_lastSelectedRandomCharacter;

	/// <summary>
	/// Scratch list that PickRandomLockedRare clears and refills on each call.
	/// </summary>
	private List<CharacterTemplate> m_pickList = new List<CharacterTemplate>();

	[System.NonSerialized]
	private bool m_forceLegacyCloudSync;

	//bank
	[SerializeField] private string m_soundSpend = "uiCoinSpend";

	int m_sessionCoins;	// coins gathered in the current game
	/// <summary>
	/// Coin balance from just before the most recent ChangeCoins, or from the end of Init.
	/// </summary>
	int m_totalCoinsPrev;

	JSONObjectProtostar m_seasonalCollectibles;
	JSONObjectProtostar m_pachinkoCollectibles;

	CharacterTemplate m_pachinkoSpecialPrize;

	BackendManager.CloudGiftInfo m_pendingCloudGift;

	/// <summary>
	/// Rebuilt by InitCharacterLists. It counts playable non-rare, non-seasonal characters.
	/// </summary>
	int m_totalCharactersNonRare = 0;
	[SerializeField]
	HatDefines.HatId[] m_naturallyOccurringHats;

	public System.Action<ThemeTemplate> OnThemeChangedAction = (ThemeTemplate a) => { };
	#endregion Members
}
