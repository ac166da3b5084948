/*
 * A flat table of string fields with no behaviour. Most hold keys in a SECTION/NAME form, usually
 * under GAME/, with a few under SET/ or THEME/, plus some literal strings. The fields come in
 * three kinds: public const, public static and internal const. Const values are copied into each
 * calling assembly at compile time, so editing one needs those callers rebuilt, while static
 * fields are read from this class at runtime and can be overwritten. Several fields share one key,
 * so a translation edit for one shows up under the other too.
 */
using UnityEngine;

/// <summary>
/// Constant string names of terms that require localization and/or 
/// configurable global values that might become data driven.
/// </summary>
public class TermDefines
{
	/// <summary>
	/// Keys are matched as whole strings, so the prefix and exact case are part of the key;
	/// renaming a constant changes no lookup, but editing its string does.
	/// </summary>
	public const string SLING_KONG = "GAME/SLING_KONG";

    /// <summary>
    /// The constant names say PURCHASE while the keys say BUY; match translation entries against
    /// the string, not the field name.
    /// </summary>
    public const string DEFERRED_PURCHASE_TITLE = "GAME/DEFERRED_BUY_TITLE";
    public const string DEFERRED_PURCHASE_MSG = "GAME/DEFERRED_BUY_MSG";
    /// <summary>
    /// The DEFERRED_COMPLETE pair keeps name and key in step, unlike the PURCHASE/BUY pair above.
    /// </summary>
    public const string DEFERRED_COMPLETE_TITLE = "GAME/DEFERRED_COMPLETE_TITLE";
    public const string DEFERRED_COMPLETE_MSG = "GAME/DEFERRED_COMPLETE_MSG";
	/// <summary>Localization term name to use for the quit prompt message when saving and such is occurring.</summary>
	public const string PLEASE_WAIT = "GAME/PLEASE_WAIT";
    public const string CONNECTING_TO_STORE = "GAME/CONNECTING_TO_STORE";
	/// <summary>
	/// UPDATE holds the bare GAME/UPDATE key, separate from EVENT_UPDATE further down, which has
	/// its own key.
	/// </summary>
	public const string UPDATE = "GAME/UPDATE";
    public const string BUY_FAIL_TITLE = "GAME/BUY_FAIL_TITLE";
    public const string BUY_FAIL_MSG = "GAME/BUY_FAIL_MSG";

    /// <summary>
    /// The RESTORE_COMPLETE fields map to keys ending in RESTORE_OK, so the name and the key differ
    /// in wording.
    /// </summary>
    public const string RESTORE_COMPLETE_TITLE = "GAME/RESTORE_OK_TITLE";
    public const string RESTORE_COMPLETE_MSG = "GAME/RESTORE_OK_MSG";
    public const string RESTORE_FAIL_TITLE = "GAME/RESTORE_FAIL_TITLE";
    public const string RESTORE_FAIL_MSG = "GAME/RESTORE_FAIL_MSG";

    //for notifications
    public const string STORE_NOT_CONNECTED = "GAME/STORE_NOT_CONNECTED";

    public const string HOW_TO_NOTIFICATIONS_TITLE = "GAME/HOW_TO_NOTIFICATIONS_TITLE";
    /// <summary>
    /// The key carries an _ANDROID suffix and nothing here picks a per-platform variant, so every
    /// caller gets that one key.
    /// </summary>
    public const string HOW_TO_NOTIFICATIONS_MSG = "GAME/HOW_TO_NOTIFICATIONS_MSG_ANDROID";
    public const string NOTIFICATION_REQ_TITLE = "GAME/NOTIFICATION_REQ_TITLE";
    public const string NOTIFICATION_REQ_MSG = "GAME/NOTIFICATION_REQ_MSG";
    public const string NOTIFICATION_REQ_OK = "GAME/NOTIFICATION_REQ_OK";
    public const string NOTIFICATION_REQ_NO = "GAME/NOTIFICATION_REQ_NO";

	//pachinko
	
	public const string PACHINKO_YOU_WON = "GAME/YOU_WON";
	public const string PACHINKO_BAD_LUCK = "GAME/BAD_LUCK";
	public const string PACHINKO_PLAY = "GAME/PLAY";
	/// <summary>
	/// The free-play label points at GAME/EVENT_PRIZE_MACHINE_FREE_RESPIN rather than at a key with
	/// PLAY in its name.
	/// </summary>
	public const string PACHINKO_PLAY_FREE = "GAME/EVENT_PRIZE_MACHINE_FREE_RESPIN";
	public const string PACHINKO_HURRY = "GAME/HURRY_PRIZES";
	/// <summary>
	/// The field name is plural, PRIZES, but the key is the singular NEW_PRIZE_IN.
	/// </summary>
	public const string NEW_PRIZES_IN = "GAME/NEW_PRIZE_IN";
    public const string FINAL_PRIZES = "GAME/FINAL_PRIZES";

    //share
    public const string SHARE_CHARACTER_MSG = "GAME/SHARE_CHARACTER_MSG";
    public const string SHARE_CHARACTERSET_MSG = "GAME/SHARE_CHARACTERSET_MSG";
    public const string CUSTOMIZE_SHARE_MSG = "GAME/CUSTOMIZE_SHARE_MSG";
    public const string CUSTOMIZE_SHARE_MSG_NO_NAME = "GAME/CUSTOMIZE_SHARE_MSG_NO_NAME";
    public const string SHARE_RESULTS_MSG = "GAME/SHARE_RESULTS_MSG";

    // Score
    public const string BEST = "GAME/BEST";
    public const string NEW_BEST = "GAME/NEW_BEST";

    /// <summary>
    /// Names and keys cross over here: NEXT_LUCKY_SLING holds GAME/LUCKY_SLING, and
    /// NEXT_LUCKY_SLING_RESULTS holds GAME/NEXT_LUCKY_SLING.
    /// </summary>
    public const string NEXT_LUCKY_SLING = "GAME/LUCKY_SLING";
    public const string NEXT_LUCKY_SLING_RESULTS = "GAME/NEXT_LUCKY_SLING";

    public const string NOTE_LUCKY_SLING_TITLE = "GAME/NOTE_LUCKY_SLING_TITLE";
    public const string NOTE_LUCKY_SLING_MSG = "GAME/NOTE_LUCKY_SLING_MSG";

    public const string NOTE_PRIZES_TITLE = "GAME/NOTE_PRIZES_TITLE";
    public const string NOTE_PRIZES_MSG = "GAME/NOTE_PRIZES_MSG";
    public const string NOTE_PRIZES_MSG_INCLUDING = "GAME/NOTE_PRIZES_MSG_INCLUDING";
    public const string NOTE_PRIZES_MSG_RARE = "GAME/NOTE_PRIZES_MSG_RARE";
    /// <summary>
    /// Unlike its siblings this key does not follow the NOTE_PRIZES pattern; it is
    /// GAME/NOTE_MYSTERY_RARE.
    /// </summary>
    public const string NOTE_PRIZES_MSG_RARE_SPECIAL = "GAME/NOTE_MYSTERY_RARE";
    public const string NOTE_PRIZES_MSG_THEME = "GAME/NOTE_PRIZES_MSG_THEME";

	// EXTRA TEXT

	public const string PERCENT_EXTRA = "GAME/PERCENT_EXTRA";

	// UNLOCK PROMPTS MOST LIKLEY TO BE SHOWN IN FRISBEE

	public const string UNLOCK_CHALLENGE_REQUIREMENT = "GAME/UNLOCK_CHALLENGE_REQUIREMENT";
	public const string UNLOCK_CHALLENGE_REMAINING = "GAME/UNLOCK_CHALLENGE_REMAINING";
	public const string CHALLENGE_WINNING = "GAME/CHALLENGE_WINNING";
	public const string TRY_BEAT_FRIEND = "GAME/TRY_BEAT_FRIEND";

	//--------------------------------------
	// COMMON ACTIONS/BUTTONS
	//--------------------------------------

	public const string YES = "GAME/YES";
	public const string NO = "GAME/NO";
	public const string OK = "GAME/OK";
	public const string NOT_NOW = "GAME/NOT_NOW";
	/// <summary>
	/// GAME/ME is also the value of DEFAULT_PLAYER_NAME below, so one translation serves both the
	/// ME label and the default player name.
	/// </summary>
	public const string ME = "GAME/ME";

	//--------------------------
	// QUIT PROMPT
	//--------------------------

	/// <summary> QUIT GAME prompt text uses</summary>
	public const string QUIT_TITLE = "GAME/QUIT";
	/// <summary> QUIT GAME prompt text uses</summary>
	public const string QUIT_MSG = "GAME/QUIT_CONFIRM";

	// ------------
	//  REPLAYS
	// ------------

	public const string REPLAY_PROMPT_TITLE = "GAME/REPLAYS";
	/// <summary>
	/// The title reuses the short GAME/REPLAYS key rather than a key ending in _TITLE.
	/// </summary>
	public const string REPLAY_PROMPT_MSG = "GAME/REPLAY_PROMPT_MSG";
	public const string REPLAY_PROMPT_ENABLE = "GAME/REPLAY_PROMPT_ENABLE";

	// ------------
	//  THEMES
	// ------------

	public const string FREE_THEME = "GAME/FREE_THEME";
	public const string FREE = "GAME/FREE";
	/// <summary>
	/// Holds a key name, not an infinity character; the character shown is whatever this key maps
	/// to.
	/// </summary>
	public const string INFINITY_SYMBOL = "GAME/INFINITY_SYMBOL";
	public const string THEME_LOCKED = "GAME/THEME_LOCKED";
	/// <summary>
	/// RARE and SET_SPECIAL sit under the SET/ section instead of GAME/, and are static rather than
	/// const, so they can be reassigned at runtime and cannot be used as switch case labels or
	/// attribute arguments.
	/// </summary>
	public static string RARE = "SET/RARE";
	public static string SET_SPECIAL = "SET/SPECIAL";


	// ------------
	//  BUNDLES
	// ------------
	/// <summary>title for the combo (formerly Bundle) prompt</summary>
	public const string BUNDLE_PROMPT_TITLE = "GAME/MAGIC_ORB_COMBO";
	/// <summary>message for the combo (formerly Bundle) prompt</summary>
	public const string BUNDLE_PROMPT_MSG = "GAME/BUNDLE_PROMPT_MSG";
	/// <summary>
	/// Shares GAME/CHECK_IT_OUT with NEWS_CHECK_IT, so a translation change for this key affects
	/// both fields.
	/// </summary>
	public const string BUNDLE_PROMPT_ACCEPT = "GAME/CHECK_IT_OUT";
	/// <summary>title for the "earth combo" prompt.</summary>
	public const string EARTH_BUNDLE_PROMPT_TITLE = "GAME/EARTH_COMBO";
    /// <summary>
    /// The field is spelled MORE_INTO while its key is GAME/MORE_INFO; references must use the
    /// field name as spelled.
    /// </summary>
    public const string MORE_INTO = "GAME/MORE_INFO";
	/// <summary>message for the "earth combo" prompt.</summary>
	public const string EARTH_COMBO_PROMPT_MSG = "GAME/EARTH_COMBO_MESSAGE_GOOGLE";
	/// <summary>description area for the "earth combo" prompt.</summary>
	public const string EARTH_COMBO_DESC = "GAME/EARTH_COMBO_DESC_GOOGLE";

	/// <summary>message for the "earth combo" prompt AFTER a purchase.</summary>
	public const string EARTH_COMBO_PROMPT_THANKS_MSG = "GAME/EARTH_COMBO_THANKS";
	/// <summary>small legalese at the bottom of the "earth combo" prompt.</summary>
	public const string EARTH_COMBO_LEGAL = "GAME/IAP_DISCLOSURE";

	// ------------
	//  THEME BUNDLES
	// ------------

	/// <summary>title for the theme bundle prompt</summary>
	public const string THEME_BUNDLE_PROMPT_TITLE = "THEME/BUNDLE";
	/// <summary>message for the theme bundle prompt</summary>
	public const string THEME_BUNDLE_PROMPT_MSG = "THEME/BUNDLE_PROMPT_MSG";
	
	// ------------
	//  APP INVITE
	// ------------

	/// <summary>title for the app invite prompt</summary>
	public const string APP_INVITE_TITLE = "GAME/OFFER_APP_INVITE";
	/// <summary>huge and bold text focused on action.  its a button as wel so it has to be really action-oriented</summary>
	public const string APP_INVITE_ACTION = "GAME/APP_INVITE_ACTION";
	/// <summary>message for the app invite prompt</summary>
	public const string APP_INVITE_MESSAGE = "GAME/APP_INVITE_MESSAGE";

	
	//--------------------------
	// ERROR MESSSAGES
	//--------------------------

	public const string FACEBOOK_LOGIN_ERROR = "GAME/FACEBOOK_ERROR";
	public const string DAILY_LB_ERROR = "GAME/DAILY_LB_ERROR";
	public const string DAILY_LB_ERROR_VERSION = "GAME/DAILY_LB_ERROR_VERSION";
	/// <summary>
	/// The name says ERROR_GETTING_CHALLENGE while the key says DAILY_FETCH_ERROR.
	/// </summary>
	public const string DAILY_ERROR_GETTING_CHALLENGE = "GAME/DAILY_FETCH_ERROR";
	public const string DAILY_OFFLINE = "GAME/DAILY_OFFLINE";

	public const string SCORE_UNSET = "GAME/SCORE_UNSET";

	/// <summary>
	/// From here to ACTION_GOTO_SETTINGS every field is public static except CALCULATING, so their
	/// values are read at runtime from this class and any code may overwrite them.
	/// </summary>
	public static string DAILY_FB_CHALLENGE_MSG = "GAME/DAILY_FB_CHALLENGE_MSG";
	public static string DAILY_FB_CHALLENGE_BEATEN_MSG = "GAME/DAILY_FB_CHALLENGE_BEATEN_MSG";
	public static string LOADING_LEADERBOARD = "GAME/LOADING_LEADERBOARD";
	/// <summary>
	/// The field name names no service, but its key is GAME/CONNECTING_TO_FACEBOOK.
	/// </summary>
	public static string CONNECTING = "GAME/CONNECTING_TO_FACEBOOK";

	public const string CALCULATING = "GAME/CALCULATING";
	
	public static string NEWS_TITLE = "GAME/NEWS";
	/// <summary>
	/// Same key as BUNDLE_PROMPT_ACCEPT.
	/// </summary>
	public static string NEWS_CHECK_IT = "GAME/CHECK_IT_OUT";
	public static string NEWS_GENERIC = "GAME/GENERIC_NEWS_FACEBOOK";

	public static string CHALLENGE_LIVES = "GAME/LIVES";
	public static string CHALLENGE_REFILL = "GAME/REFILL_LIVES";
	public static string WORLD_AVERAGE = "GAME/WORLD_AVERAGE";
	public static string CHALLENGE_END_TIME = "GAME/CHALLENGE_END_TIME";
	public static string FETCHING_CHALLENGE = "GAME/FETCHING_CHALLENGE";
	/// <summary>
	/// Same key as ME; since this field is static, reassigning it at runtime changes the default
	/// name key without touching ME.
	/// </summary>
	public static string DEFAULT_PLAYER_NAME = "GAME/ME";
	public static string CHALLENGE_RECEIVED = "GAME/CHALLENGE_RECEIVED";

	public static string CHALLENGE_PUSH_TITLE = "GAME/CHALLENGE_PUSH_TITLE";
	public static string CHALLENGE_PUSH_BODY = "GAME/CHALLENGE_PUSH_BODY";

	public static string WORLD_CHALLENGE_UNBEATEN = "GAME/WORLD_CHALLENGE_UNBEATEN";
	public static string WORLD_CHALLENGE_BEAT = "GAME/WORLD_CHALLENGE_BEAT";
	public static string WORLD_CHALLENGE_BEATEN = "GAME/WORLD_CHALLENGE_BEATEN";

	public static string DAILY_PROGRESS_HINT = "GAME/DAILY_PROGRESS_HINT";
	public static string DAILY_PROGRESS_HINT_TOMORROW= "GAME/DAILY_PROGRESS_HINT_TOMORROW";
	public static string NEW_STAR_INFO = "GAME/NEW_STAR_INFO";
	public static string ONGOING_STAR_INFO = "GAME/ONGOING_STAR_INFO";
	public static string ACTION_GOTO_SETTINGS = "GAME/ACTION_GOTO_SETTINGS";

	/// <summary>
	/// From here to the end every field is internal const: visible only inside this assembly and
	/// copied into its callers at compile time.
	/// </summary>
	internal const string FREE_THEME_HINT = "GAME/FREE_THEME_HINT";
	internal const string THEME_HINT = "GAME/THEME_HINT";
	internal const string LOCKED= "GAME/LOCKED";

	internal const string CHALLENGE_HOW_TO_PLAY = "GAME/CHALLENGE_HOW_TO_PLAY";

	/// <summary>
	/// COLOR1 and COLOR2 are not term keys; they follow Unity's underscore-prefixed naming for
	/// shader material properties, so a material lookup by these names only finds a property
	/// declared with exactly that name.
	/// </summary>
	internal const string COLOR1 = "_Color";
	internal const string COLOR2 = "_Color2";

	//--------------------------------------
	// SOCIAL
	//--------------------------------------

	internal const string FACEBOOK_LOGOUT = "GAME/FACEBOOK_LOGOUT";
	/// <summary>
	/// These names say LOGIN or LOGGED_IN while their keys say CONNECT or CONNECTED.
	/// </summary>
	internal const string FACEBOOK_LOGGED_IN_NO_SAVE = "GAME/FACEBOOK_CONNECTED_NO_SAVE";
	internal const string FACEBOOK_LOGGED_IN ="GAME/FACEBOOK_CONNECTED";
	internal const string FACEBOOK_LOGIN = "GAME/FACEBOOK_CONNECT";
	internal const string FACEBOOK_LINK = "GAME/FACEBOOK_LINK";

	/// <summary>
	/// The key drops the LOGIN part of the field name.
	/// </summary>
	internal const string FACEBOOK_LOGIN_INCENTIVE_CHALLENGE = "GAME/FACEBOOK_INCENTIVE_CHALLENGE";
	internal const string FACEBOOK_INCENTIVE_OPTIONS = "GAME/FACEBOOK_INCENTIVE_OPTIONS";

	internal const string ERROR_LOGGING_IN_TITLE = "GAME/ERROR_LOGGING_IN_TITLE";
	internal const string ERROR_LOGGING_IN_GPGS_MSG = "GAME/ERROR_LOGGING_IN_GPGS_MSG";

	//--------------------------------------
	// CUSTOMIZE 
	//--------------------------------------
	
	internal const string BACK = "GAME/BACK";
	internal const string CUSTOMIZE = "GAME/CUSTOMIZE";
	/// <summary>
	/// THREE, TWO and ONE hold the digit text itself rather than a section-prefixed key.
	/// </summary>
	internal const string THREE = "3";
	internal const string TWO = "2";
	internal const string ONE = "1";

	internal const string CUSTOMIZE_SLING_HINT = "GAME/CUSTOMIZE_SLING_HINT";
	internal const string CUSTOMIZE_EDIT_HINT = "GAME/CUSTOMIZE_EDIT_HINT";
	internal const string CUSTOMIZE_RECORDING = "GAME/CUSTOMIZE_RECORDING";
	internal const string CUSTOMIZE_SOUND_HINT = "GAME/CUSTOMIZE_SOUND_HINT";
	internal const string CUSTOMIZE_FACE_HINT = "GAME/CUSTOMIZE_FACE_HINT";
	
	internal const string CUSTOMIZE_NO_MIC = "GAME/CUSTOMIZE_NO_MIC";
	internal const string CUSTOMIZE_NO_CAMERA = "GAME/CUSTOMIZE_NO_CAMERA";
	
	internal const string CUSTOMIZE_ENTER_NAME = "GAME/CUSTOMIZE_ENTER_NAME";
	
	/// <summary>
	/// Holds the same GAME/CUSTOMIZE key as CUSTOMIZE above.
	/// </summary>
	internal const string CUSTOMIZE_TITLE = "GAME/CUSTOMIZE";
	
	internal const string CUSTOMIZE_FRONT_CAMERA = "GAME/CUSTOMIZE_FRONT_CAMERA";
	internal const string CUSTOMIZE_BACK_CAMERA = "GAME/CUSTOMIZE_BACK_CAMERA";
	internal const string CUSTOMIZE_MODE_HINT = "GAME/CUSTOMIZE_MODE_HINT";
	internal const string CUSTOMIZE_FINAL_HINT = "GAME/CUSTOMIZE_FINAL_HINT";
	internal const string CUSTOMIZE_DEFAULT_SET_NAME = "GAME/CUSTOMIZE_DEFAULT_SET_NAME";

	internal const string CUSTOMIZE_INTRO_HINT_TITLE = "GAME/CUSTOMIZE_INTRO_HINT_TITLE";
	internal const string CUSTOMIZE_INTRO_HINT_1 = "GAME/CUSTOMIZE_INTRO_HINT_1";

	internal const string CUSTOMIZE_ACTION_DELETE = "GAME/CUSTOMIZE_ACTION_DELETE";
	internal const string CUSTOMIZE_ARE_YOU_SURE = "GAME/CUSTOMIZE_ARE_YOU_SURE";
	internal const string CUSTOMIZE_DELETE_PROMPT = "GAME/CUSTOMIZE_DELETE_PROMPT";

	internal const string CUSTOMIZE_CAMERA_RATIONALE = "GAME/CUSTOMIZE_CAMERA_RATIONALE";
	internal const string CUSTOMIZE_MIC_RATIONALE = "GAME/CUSTOMIZE_MIC_RATIONALE";

	//--------------------------------------
	// CLOUD
	//--------------------------------------

	internal const string CLOUD_INV_GIFT_TITLE = "GAME/CLOUD_INV_GIFT_TITLE";
	/// <summary>
	/// Named PRIZE, but its key ends in PRIZE_TITLE.
	/// </summary>
	internal const string CLOUD_INV_GIFT_PRIZE = "GAME/CLOUD_INV_PRIZE_TITLE";

	internal const string CLOUD_ACCOUNT_RESTORE_TITLE = "GAME/CLOUD_ACCOUNT_RESTORE_TITLE";
	internal const string CLOUD_ACCOUNT_RESTORE_FB_MSG = "GAME/CLOUD_ACCOUNT_RESTORE_FB_MSG";
	internal const string CLOUD_ACCOUNT_RESTORE_MSG = "GAME/CLOUD_ACCOUNT_RESTORE_MSG";

	internal const string CLOUD_ACCOUNT_LOGIN_TITLE = "GAME/CLOUD_ACCOUNT_LOGIN_TITLE";
	internal const string CLOUD_ACCOUNT_FB_LOGIN_MSG = "GAME/CLOUD_ACCOUNT_FB_LOGIN_MSG";
	internal const string CLOUD_ACCOUNT_LOGIN_NO = "GAME/CLOUD_ACCOUNT_LOGIN_NO";
	internal const string CLOUD_ACCOUNT_LOGIN_NEW_GAME = "GAME/CLOUD_ACCOUNT_LOGIN_NEW_GAME";
	internal const string CLOUD_ACCOUNT_LOGIN_RESTORE = "GAME/CLOUD_ACCOUNT_LOGIN_RESTORE";
	internal const string SORRY = "GAME/SORRY";
	internal const string CLOUD_ACCOUNT_NONE_FOUND = "GAME/CLOUD_ACCOUNT_NONE_FOUND";

	internal const string CLOUD_FB_LOGIN_ERR_TITLE = "GAME/CLOUD_FB_LOGIN_ERR_TITLE";
	internal const string CLOUD_FB_LOGIN_ERR_USER_CHANGED = "GAME/CLOUD_FB_LOGIN_ERR_USER_CHANGED";
	internal const string CLOUD_FB_LOGIN_ERR = "GAME/CLOUD_FB_LOGIN_ERR";
	internal const string NO_THANKS = "GAME/NO_THANKS";
	internal const string CANCEL = "GAME/CANCEL";

	internal const string CLOUD_CHANGE_ACCOUNT_TITLE = "GAME/CLOUD_CHANGE_ACCOUNT_TITLE";
	internal const string CLOUD_CHANGE_ACCOUNT_MSG = "GAME/CLOUD_CHANGE_ACCOUNT_MSG";

	//--------------------------------------
	// EVENT
	//--------------------------------------

	internal const string EVENT_NONE = "GAME/EVENT_NONE";
	internal const string EVENT_OFFLINE = "GAME/EVENT_OFFLINE";
    internal const string EVENT_UPDATE = "GAME/EVENT_UPDATE";
	internal const string EVENT_TITLE = "GAME/EVENT_TITLE";

	internal const string SET_REMINDER = "GAME/SET_REMINDER";
	internal const string EVENT_REMINDER = "GAME/EVENT_REMINDER";
	internal const string EVENT_ANNOUNCE = "GAME/EVENT_ANNOUNCE";
	internal const string EVENT_START_NOTIFICATION = "GAME/EVENT_START_NOTIFICATION";
	internal const string EVENT_ENDING_NOTIFICATION = "GAME/EVENT_ENDING_NOTIFICATION";
	internal const string EVENT_TIME_UP = "GAME/EVENT_TIME_UP";

	internal const string EVENT_QUEST_COMPLETE = "GAME/EVENT_QUEST_COMPLETE";
	internal const string EVENT_PRIZE_THEME = "GAME/EVENT_PRIZE_THEME";

	internal const string EVENT_REWARD = "GAME/EVENT_REWARD";
	internal const string EVENT_FRENZY_FINISHED_REVIVES = "GAME/EVENT_FRENZY_FINISHED_REVIVES";
	internal const string EVENT_FRENZY_FINISHED_BOOSTS = "GAME/EVENT_FRENZY_FINISHED_BOOSTS";
	internal const string EVENT_FRENZY_FINISHED_COINS = "GAME/EVENT_FRENZY_FINISHED_COINS";
	internal const string COINS = "GAME/COINS";
	/// <summary>
	/// BOOSTS maps to GAME/SUPER_SLING, so the boost label shows whatever that key maps to.
	/// </summary>
	internal const string BOOSTS = "GAME/SUPER_SLING";
	internal const string REVIVE = "GAME/REVIVE";
	internal const string MORE = "GAME/MORE";

	internal const string HATS = "GAME/HATS";
	internal const string HATS_OR_COINS = "GAME/HATS_OR_COINS";

	//game countdown
	internal const string READY = "GAME/READY";
	/// <summary>
	/// SET holds GAME/SET; it has nothing to do with the SET/ section prefix used by RARE and
	/// SET_SPECIAL.
	/// </summary>
	internal const string SET= "GAME/SET";
	internal const string GO = "GAME/GO";

	//--------------------------------------
	// PACHINKO ITEMS
	//--------------------------------------

	internal const string PACHINKO_HAT_TITLE = "GAME/PACHINKO_HAT_TITLE";
	internal const string PACHINKO_HAT_DESCRIPTION = "GAME/PACHINKO_HAT_DESCRIPTION";
	
	internal const string PACHINKO_ACCESSORY_TITLE = "GAME/PACHINKO_ACCESSORY_TITLE";
	/// <summary>
	/// The accessory description is shortened to DESC in both name and key, unlike
	/// PACHINKO_HAT_DESCRIPTION.
	/// </summary>
	internal const string PACHINKO_ACCESSORY_DESC = "GAME/PACHINKO_ACCESSORY_DESC";

	/// <summary>
	/// The key is shortened to SELECT_N_PLAY while the field is SELECT_AND_PLAY.
	/// </summary>
	internal const string SELECT_AND_PLAY = "GAME/SELECT_N_PLAY";
	internal const string CUSTOMIZE_EQUIP_NOW = "GAME/CUSTOMIZE_EQUIP_NOW";
	internal const string PACHINKO_KONGME_UNLOCKED = "GAME/PACHINKO_KONGME_UNLOCKED";

	internal const string SALE_TEXT = "GAME/SALE_TEXT";
	internal const string PRIZE_TEXT = "GAME/PRIZES";
	internal const string LUCKY_SLING_EVENT_MODIFIER = "GAME/LUCKY_SLING_EVENT_MODIFIER";
    internal const string RATE_GAME_FEEDBACK_BUTTON = "GAME/RATE_GAME_FEEDBACK_BUTTON";
    internal const string RATE_GAME_EMAIL_SUBJECT = "GAME/RATE_GAME_EMAIL_SUBJECT";
    internal const string RATE_GAME_EMAIL_BODY = "GAME/RATE_GAME_EMAIL_BODY";
    
    internal const string RARE_KONG_OFFER_TITLE = "GAME/RARE_KONG_OFFER_TITLE";
    /// <summary>
    /// Like every field here this is a plain string; nothing in this class checks that any key
    /// exists in the translation data.
    /// </summary>
    internal const string THEME_UNLOCK_AS_PRIZE = "GAME/THEME_UNLOCK_AS_PRIZE";
}
