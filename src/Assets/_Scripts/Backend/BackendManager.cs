/*
 * Manages the player's PlayFab session. It restores the last-used account from the local save,
 * logs in by custom id or through the Facebook SDK, and merges the returned inventory, currencies,
 * statistics and user data into the game's local systems. Every successful login ends in
 * OnSuccessfulPlayfabLogin, which rebuilds m_currentAccount, records it in the list of cloud
 * accounts offered for restore, saves it and then fetches title data through cloud script. The
 * m_connecting, m_loggingIn and m_attemptedFirstLogIn flags stop overlapping attempts, and
 * UpdateBackend must be called every frame to drive reconnect retries and friend picture
 * downloads. Facebook friends, their pictures and challenge records are cached here, and GetNow
 * applies a time offset taken from the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Facebook.Unity;
using PlayFab.Json;
using I2.Loc;
using JSONObjectTorlavan = JSONObjectProtostar;

public class BackendManager
{
    public const string PLAYFAB_GRANT_ANNO_WON = "won";
    public const string PLAYFAB_GRANT_ANNO_GIFT = "gift";
    public const string PLAYFAB_GRANT_ANNO_PRIZE = "prize";
    public const string PLAYFAB_GRANT_ANNO_INITIAL = "init";
    public const string PLAYFAB_GRANT_ANNO_OFFLINE = "offline";

    /// <summary>
    /// ItemClass values of catalog items. The KONG value is matched as a prefix when cloud
    /// characters are counted in OnPlayfabLoginWithFacebook, so any class that starts with it also
    /// counts.
    /// </summary>
    public const string PLAYFAB_ITEM_CLASS_KONG = "kong";
    public const string PLAYFAB_ITEM_CLASS_KONG_CUSTOM = "custom";
    public const string PLAYFAB_ITEM_CLASS_SET = "set";
    public const string PLAYFAB_ITEM_CLASS_THEME = "theme";
    public const string PLAYFAB_ITEM_CLASS_BUNDLE = "bundle";
    public const string PLAYFAB_ITEM_CLASS_CURRENCY = "currency";
    public const string PLAYFAB_ITEM_CLASS_ACCESSORY = "acc";

    [NonSerialized]
    private CloudAccountRecords m_cloudAccountRecords;
    [NonSerialized]
    private CloudAccountRecords.AccountRecord m_currentAccount;

    /// <summary>
    /// Raised as the last step of OnSuccessfulPlayfabLogin, after the game data is saved. It starts
    /// as an empty lambda, so invoking it needs no null check.
    /// </summary>
    internal System.Action OnLoggedInSuccessfully = () => { };

    #region CLOUD_SCRIPT_PARAMS
    /// <summary>
    /// Common payload sent as the FunctionParameter of cloud script calls, so the server receives
    /// the client's language, SKU, staging channel and app version.
    /// </summary>
    public class CloudScriptFunctionParams
    {
        public string language;
        public string sku;
        public string staging;
        public string version;
    }
    /// <summary>
    /// One shared instance built in Init; GetCloudscriptFunctionParams refreshes its language and
    /// hands out this same object on every call.
    /// </summary>
    private CloudScriptFunctionParams m_cloudscriptFunctionParams;

    /// <summary>
    /// Adds the item id and custom data for the WinItem script. WinItem overwrites the two fields
    /// on the shared instance before each request.
    /// </summary>
    public class WinItemCloudScriptFunctionParams : CloudScriptFunctionParams
    {
        public string itemId;
        public Dictionary<string, string> customData;
    }
    private WinItemCloudScriptFunctionParams m_winItemcloudscriptFunctionParams;

    /// <summary>
    /// Init fills only sku, staging and version; score, leaderboard and playerData keep their
    /// defaults until a caller sets them on the instance returned by
    /// GetCloudscriptFunctionParamsScoreSubmit.
    /// </summary>
    public class ScoreSubmitCloudScriptParams
    {
        public string sku;
        public string staging;
        public string version;
        public long score;
        public string leaderboard;
        public ulong playerData;
    }
    private ScoreSubmitCloudScriptParams m_cloudscriptFunctionParamsScoreSubmit;

    public ScoreSubmitCloudScriptParams GetCloudscriptFunctionParamsScoreSubmit()
    {
        // Returns the shared instance itself, so values set on it stay for later callers.
        return m_cloudscriptFunctionParamsScoreSubmit;
    }

    /// <summary>
    /// Requires Init to have run, since the shared object is created there. The language is read
    /// again on each call so a language change after Init reaches the next request; the other
    /// fields keep their Init values.
    /// </summary>
    public CloudScriptFunctionParams GetCloudscriptFunctionParams()
    {
        m_cloudscriptFunctionParams.language = StringTable.GetLanguageCode();
        return m_cloudscriptFunctionParams;
    }

    #endregion

    #region FACEBOOK_LOGIN
    /// <summary>
    /// Invoked by DoLoginCompleteCallback with SUCCESS or ERROR; it may be null, which that method
    /// checks.
    /// </summary>
    public Action<FacebookLoginResult> m_onFacebookLoginComplete;

    /// <summary>
    /// Cancelled Facebook logins are reported as ERROR by OnFacebookSDKLogin, and failed custom-id
    /// logins also report ERROR through this same listener.
    /// </summary>
    public enum FacebookLoginResult
    {
        SUCCESS,
        CANCELLED,
        ERROR
    }
    #endregion

    #region FRIENDLIST
    /// <summary>
    /// Called with the friend's PlayFab id and the downloaded texture when UpdatePicDownloads
    /// finishes a picture.
    /// </summary>
    public System.Action<string, Texture2D> OnFriendPicLoaded = (a,b) => { };
    /// <summary>
    /// Raised after a friend list fetch has replaced m_friends and before friend pictures are
    /// requested.
    /// </summary>
    public System.Action OnFriendListLoaded = () => { };
    
    #endregion
    /// <summary>
    /// UTC time of the last successful login; OnReturnToApp compares it with the current time to
    /// force a fresh login after 20 hours.
    /// </summary>
    private DateTime? m_lastLoginTime = null;

    [NonSerialized]
    private int m_networkTimeOffset;

    /// <summary>
    /// When false, UpdatePicDownloads does no work at all, pausing friend picture downloads.
    /// </summary>
    private bool m_allowHeavyWork = true;
    /// <summary>
    /// True from InternalFacebookLogin until DoLoginCompleteCallback; LoginWithFacebook and
    /// UpdateBackend both wait while it is set.
    /// </summary>
    private bool m_loggingIn;
    /// <summary>
    /// Written only through the Connecting property, so clearing it also clears the UI blocker.
    /// </summary>
    private bool m_connecting;
    /// <summary>
    /// Set when the player confirms a restore in DoRestore and cleared as soon as Connecting
    /// becomes false, so the blocker covers only that login attempt.
    /// </summary>
    private bool m_shouldBlockUI;
    /// <summary>
    /// Set when any login starts; TriggerTitleDataRefresh does nothing until it is true.
    /// </summary>
    private bool m_attemptedFirstLogIn;

    /// <summary>
    /// Ending a connection, whether it worked or failed, also drops the UI blocker.
    /// </summary>
    public bool Connecting { set { m_connecting = value; if (!value) { m_shouldBlockUI = false; } } }
    public bool AllowHeavyWork { get { return m_allowHeavyWork; } set { m_allowHeavyWork = value; } }

    /// <summary>
    /// Assigned to PlayFabSettings.TitleId in Init and also passed with every custom-id login
    /// request.
    /// </summary>
    public const string TITLE_ID = "YOUR_PLAYFAB_TITLE_ID";
    private const string STAGING_DEV = "dev";
    private const string STAGING_PLAYTEST = "playtest";
    private const string STAGING_LIVE = "live";

    /// <summary>
    /// Static, so it is shared by every instance; this class only ever sets it to true, in
    /// ApplyMiscParams.
    /// </summary>
    private static bool m_shouldShowEarthKong = false;
    public static bool ShouldShowEarthKong { get { return m_shouldShowEarthKong; } set { m_shouldShowEarthKong = value; } }

    /// <summary>
    /// Read permissions requested when the Facebook SDK has no logged-in user yet.
    /// </summary>
    private List<string> m_facebookLoginPermissions = new List<string> { "public_profile", "email", "user_friends" };

    public const string ICLOUD_SAVED_ACCOUNTS = "playfabAccounts";
    /// <summary>
    /// User data and statistic keys requested at login and read back by ProcessUserData and
    /// ProcessStats.
    /// </summary>
    private const string USERDATA_KEY_PURCHASE_TIER = "purchaseTier";
    private const string USERDATA_KEY_GIFTS = "gifts";
    private const string USERSTAT_KEY_LUCKY_SLINGS = "luckySlings";

    /// <summary>
    /// Sent with every login so the LoginResult carries account info, inventory, currencies, the
    /// two user data keys and three statistics. A key left out of these lists never reaches
    /// ProcessUserData or ProcessStats.
    /// </summary>
    private GetPlayerCombinedInfoRequestParams LOGIN_USER_INFO_PARAMS = new GetPlayerCombinedInfoRequestParams
    {
        GetUserAccountInfo = true,
        GetUserInventory = true,
        GetUserVirtualCurrency = true,
        GetUserData = true,
        UserDataKeys = new List<string> { USERDATA_KEY_PURCHASE_TIER, USERDATA_KEY_GIFTS },
        GetPlayerStatistics = true,
        PlayerStatisticNames = new List<string> { "distance", USERSTAT_KEY_LUCKY_SLINGS, "dailyStars" }
    };

    /// <summary>
    /// Account info from the most recent login payload, or null when the login returned none;
    /// PlayerDisplayName reads its Facebook name.
    /// </summary>
    private UserAccountInfo m_userAccountInfo;

    [NonSerialized]
    private CloudAccountRecords.AccountRecord m_targetLoginAccount;

    public static CloudScriptRevisionOption GetCloudRevisionOption()
    {
        // Every cloud script call in this class uses this revision together with the channel from
        // GetStagingChannel.
        return CloudScriptRevisionOption.Live;
    }
    public static string GetStagingChannel()
    {

        return STAGING_LIVE;
    }
    

    public void Init()
    {
        // Clears the currency sync flag so SyncTransactions is not refused at startup.
        ServerCurrency.IsSyncing = false;

        string json = Game.Save.GetStringValue(GameSave.KeyString.CURRENT_ACCOUNT);
        m_currentAccount = null;
        // Missing or unreadable JSON leaves m_currentAccount null, which sends control into the
        // migration branch below.
        if (json.NotNullOrEmpty())
        {
            try
            {
                m_currentAccount = JsonUtility.FromJson<CloudAccountRecords.AccountRecord>(json);
            }
            catch { }
        }

        // A device holding only the old Facebook id or guest id gets a temporary record with no
        // PlayFab id, built from the local character count and "cn" balance. Saving it makes
        // HasLoggedInBefore true, so the delayed connect below logs it in.
        if (m_currentAccount == null) //MIGRATE FROM OLD SYSTEM
        {
            string facebookId = LegacyGetConnectedFacebookID();
            string customId = LegacyGetMyCustomId();
            if (facebookId.NotNullOrEmpty() || customId.NotNullOrEmpty())
            {
                //create temp account, defer login
                m_currentAccount = new CloudAccountRecords.AccountRecord(null, customId, facebookId, null, Game.Inventory.NumUnlockedCharacters(), Game.Inventory.GetCurrency("cn"));
                SaveCurrentAccount();

                // Only the old Facebook id key is cleared; the guest id key stays in the save.
                Game.Save.SetStringValue(GameSave.KeyString.CONNECTED_FACEBOOK_ID, null);
            }
        }

        m_attemptedFirstLogIn = false;
        m_shouldBlockUI = false;

        // The language is captured here too; GetCloudscriptFunctionParams refreshes it on this
        // object, while the WinItem parameters keep the language from Init.
        m_cloudscriptFunctionParams = new CloudScriptFunctionParams()
        {
            language = StringTable.GetLanguageCode(),
            sku = Game.Instance.SKU,
            staging = GetStagingChannel(),
            version = Application.version
        };

        m_winItemcloudscriptFunctionParams = new WinItemCloudScriptFunctionParams()
        {
            language = StringTable.GetLanguageCode(),
            sku = Game.Instance.SKU,
            staging = GetStagingChannel(),
            version = Application.version
        };

        m_cloudscriptFunctionParamsScoreSubmit = new ScoreSubmitCloudScriptParams()
        {
            sku = Game.Instance.SKU,
            staging = GetStagingChannel(),
            version = Application.version
        };

        // Loaded before any call to GetNow so times read during startup already include the server
        // offset.
        m_networkTimeOffset = Game.Save.GetIntValue(GameSave.KeyInt.BACKEND_TIME_OFFSET);

        // Must be set before any PlayFabClientAPI call, including the delayed ConnectToPlayfab
        // scheduled below.
        PlayFabSettings.TitleId = TITLE_ID;

        // OnInitialInit runs once the Facebook SDK reports initialisation and asks for the app
        // link.
        FB.Init(OnInitialInit);

        // Only devices with a stored account reconnect automatically, 0.7 seconds after startup;
        // first-time players log in only through the explicit first-login or restore prompts.
        if (HasLoggedInBefore()) //don't login with custom id without an explicit prompt
        {
            LeanTween.delayedCall(0.7f, ConnectToPlayfab);
        }

        try
        {
            // A parse failure or empty key leaves the field null, and it is replaced by an empty
            // record list just below.
            m_cloudAccountRecords = JsonUtility.FromJson<CloudAccountRecords>(Game.Save.GetStringValue(GameSave.KeyString.ACCOUNTS));
        }
        catch { }

        if (m_cloudAccountRecords.IsNull())
        {
            m_cloudAccountRecords = new CloudAccountRecords();
        }

        // Cloud-save results arrive later; each one is merged in and may start an automatic
        // restore.
        GoogleSaveManager.OnCloudAccountsLoaded += OnCloudAccountsLoaded;
    }

    private void OnInitialInit()
    {
        FB.GetAppLink(OnFacebookDeepLinkCallback);
    }


    //############################## CLOUD ACCOUNTS #############################
    private void CheckForFacebookSDKLogon(Action<bool> OnResult)
    {
        // The callback receives whether the Facebook SDK has a logged-in user. Without prior SDK
        // initialisation it runs after initialisation completes, otherwise it runs at once.
        if (!FB.IsInitialized)
        {
            FB.Init(delegate()
            {
                OnResult.Invoke(FB.IsLoggedIn);
            });
        }
        else
        {
            OnResult.Invoke(FB.IsLoggedIn);
        }
    }
    public void ConnectToPlayfab()
    {
        // Public reconnect entry for the stored account, used by the delayed call in Init, the
        // retry in UpdateBackend, OnReturnToApp, TriggerTitleDataRefresh and the cancel path of
        // the account-change dialog. It refuses and logs an error while a connection is running or
        // when no account is stored.
        if (!m_connecting && HasLoggedInBefore())
        {
            InternalConnectToPlayfab(m_currentAccount);
        }
        else
        {
            Debug.LogError("BackendManager: ConnectToPlayfab: Already Connecting or No current account.");
        }
    }

    private void InternalConnectToPlayfab(CloudAccountRecords.AccountRecord targetAccount)
    {
        // Both flags are set before choosing a route so UpdateBackend and ConnectToPlayfab refuse
        // a second overlapping attempt.
        m_attemptedFirstLogIn = true;
        Connecting = true;
        if (targetAccount.NotNull())
        {
            m_targetLoginAccount = targetAccount.Copy();
        }
        else
        {
            m_targetLoginAccount = null;
        }
        // A target linked to Facebook logs in through the Facebook SDK; any other target,
        // including null, goes through a custom id, where null means a brand-new account.
        if (m_targetLoginAccount.NotNull() && m_targetLoginAccount.IsLinkedToFacebook())
        {
            InternalFacebookLogin();
        }
        else
        {
            PlayfabLoginCustom(m_targetLoginAccount);
        }
    }

    //-- Facebook

    private void InternalFacebookLogin()
    {
        // Stays true until DoLoginCompleteCallback runs. If the SDK already has a user, its
        // current token is used directly; otherwise the player is asked to log in with the read
        // permissions.
        m_loggingIn = true;
        CheckForFacebookSDKLogon(delegate(bool loggedIn)
        {
            if (loggedIn)
            {
                OnFacebookLoginSuccess(AccessToken.CurrentAccessToken.TokenString);
            }
            else
            {
                FB.LogInWithReadPermissions(m_facebookLoginPermissions, OnFacebookSDKLogin);
            }
        });
    }

    private void UpdateMyCustomId(string newId)
    {
        Game.Save.SetStringValue(GameSave.KeyString.GUEST_USER_ID, newId);
    }
    private string CreateNewCustomId()
    {
        // Default Guid format: 32 hex digits grouped 8-4-4-4-12, which is random enough to serve
        // as a new PlayFab custom id.
        string newId = System.Guid.NewGuid().ToString();
        return newId;
    }

    private void SyncCurrentAccountToCloud()
    {
        // Only records that pass IsValidForRestore enter the list, and the list is rewritten to
        // local and cloud storage only when AddAccount returns true.
        if (m_currentAccount.NotNull() && m_currentAccount.IsValidForRestore())
        {
            if (m_cloudAccountRecords.IsNull())
            {
                m_cloudAccountRecords = new CloudAccountRecords();
            }
            if (m_cloudAccountRecords.AddAccount(m_currentAccount))
            {
                UpdateCloudAccounts();
            }
        }
    }

    private void UpdateCloudAccounts()
    {
        // Writes the same list to the local save and to GoogleSaveManager so both copies stay in
        // step.
        Game.Save.SetStringValue(GameSave.KeyString.ACCOUNTS, JsonUtility.ToJson(m_cloudAccountRecords));
        GoogleSaveManager.SetCloudAccounts(m_cloudAccountRecords);
    }

    private void TryLoadCloudAccountsRecord()
    {
    }

    private void PlayfabLoginCustom(CloudAccountRecords.AccountRecord targetAccount)
    {
        // A null target gets a fresh GUID, and CreateAccount is true, so an unknown id makes the
        // server create the account. On error the failure is recorded, the login listener gets
        // ERROR, and Connecting is cleared, which also drops the UI blocker.
        m_attemptedFirstLogIn = true;
        Connecting = true;
        string customId = null;
        if (targetAccount.NotNull())
        {
            customId = targetAccount.GetCustomId(); 
        }
        else
        {
            customId = CreateNewCustomId();
        }
        var request = new LoginWithCustomIDRequest { TitleId = TITLE_ID, CustomId = customId, CreateAccount = true, InfoRequestParameters = LOGIN_USER_INFO_PARAMS };
        PlayFabClientAPI.LoginWithCustomID(request,
            (result) => OnSuccessfulPlayfabLogin(result, false, false),
             (error) => { OnApiCallError(error); DoLoginCompleteCallback(FacebookLoginResult.ERROR); Connecting = false; });
    }

    #region Second Login - After Facebook Enable

    public void LoginWithFacebook()
    {
        // Rejected while a Facebook login or a PlayFab connection is already running.
        if (!IsLoggingIn() && !m_connecting)
        {
            InternalFacebookLogin();
        }
        else
        {
            Debug.LogError("BackendManager: LoginWithFacebook Already logging in / Connecting");
        }
    }

    private void DoLoginCompleteCallback(FacebookLoginResult result)
    {
        // The flag is cleared before the listener runs so the listener may start another login
        // from inside the callback.
        m_loggingIn = false;
        if (m_onFacebookLoginComplete != null)
        {
            m_onFacebookLoginComplete.Invoke(result);
        }
    }

    private void OnFacebookSDKLogin(ILoginResult result)
    {
        // An error or cancellation reports ERROR and then shows a dialog handled by
        // OnFacebookFailDialog; success needs a non-empty RawResult. A null result is only logged.
        if (result != null)
        {
            if (!string.IsNullOrEmpty(result.Error) || result.Cancelled)
            {
                Debug.Log("BackendManager: Error - " + result.RawResult);
                DoLoginCompleteCallback(FacebookLoginResult.ERROR);

                // A cancellation with no error text inserts "CANCELLED" into the message.
                string extra = result.Error ?? "CANCELLED";
                Game.UI.Dialog.ShowDialog("GAME/CLOUD_FB_LOGIN_ERR_TITLE", StringTable.LocaliseWithInsertions("GAME/CLOUD_FB_LOGIN_ERR", extra), OnFacebookFailDialog, 
                                "GAME/FACEBOOK_CONNECT", "GAME/CANCEL", null, UIDialog.LocaliseFlags.TITLE | UIDialog.LocaliseFlags.BUTTONS, false, UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyHurt));
            }
            else if (!string.IsNullOrEmpty(result.RawResult))
            {
                Debug.Log("BackendManager: Success");
                OnFacebookLoginSuccess(result.AccessToken.TokenString);
            }
        }
        else
        {
            Debug.Log("BackendManager: Null response");
        }
    }

    private void OnFacebookFailDialog(UIDialog.ButtonPressed button)
    {
        // BUTTON_0 logs out fully and tries the Facebook login again. BUTTON_1 gives up on
        // Facebook, reports ERROR and falls back to a plain PlayFab login.
        switch (button)
        {
            case UIDialog.ButtonPressed.BUTTON_0:
                InternalFacebookLogout();
                InternalFacebookLogin();
                break;
            case UIDialog.ButtonPressed.BUTTON_1:
                DoLoginCompleteCallback(FacebookLoginResult.ERROR);
                InternalFacebookLogout();

                // The fallback runs only while not connected, and only if an account is stored or
                // the player has unlocked at least four non-premium characters; in that second
                // case a null account creates a new custom-id account.
                if (!IsConnected() && (m_currentAccount.NotNull() || HasPassedNoLoginPeriod()))
                {
                    InternalConnectToPlayfab(m_currentAccount);
                }
                break;
        }
    }

    private void OnFacebookFailUserChangeDialog(UIDialog.ButtonPressed button)
    {
        // This dialog has a single OK button, so only BUTTON_0 is handled.
        switch (button)
        {
            case UIDialog.ButtonPressed.BUTTON_0:
                DoLoginCompleteCallback(FacebookLoginResult.ERROR);
                InternalFacebookLogout();
                break;
        }
    }

    private string LegacyGetConnectedFacebookID()
    {
        return Game.Save.GetStringValue(GameSave.KeyString.CONNECTED_FACEBOOK_ID);
    }
    public bool LegacyHasCustomId()
    {
        return LegacyGetMyCustomId().NotNullOrEmpty();
    }
    private string LegacyGetMyCustomId()
    {
        return Game.Save.GetStringValue(GameSave.KeyString.GUEST_USER_ID);
    }

    private void OnFacebookLoginSuccess(string accessToken)
    {
        // Setting the throttle time to -60 lets the next FetchFriendsListFacebook pass its
        // 60-second check almost at once.
        m_lastFriendRefreshTime = -60f;
        // The login goes ahead when there is no stored account, the stored account has no Facebook
        // link, or the same Facebook user signed in again. A different Facebook user gets an error
        // naming the expected account, taken from the login target when one is set.
        if (m_currentAccount.IsNull() || !m_currentAccount.IsLinkedToFacebook() || m_currentAccount.GetFacebookId() == AccessToken.CurrentAccessToken.UserId)
        {
            PlayfabLoginWithFacebook();
        }
        else
        {
            string targetName = string.Empty;
            if (m_targetLoginAccount.NotNull())
            {
               targetName = m_targetLoginAccount.GetName();
            }
            else
            {
                targetName = m_currentAccount.GetName();
            }
            Game.UI.Dialog.ShowDialogOk("GAME/CLOUD_FB_LOGIN_ERR_TITLE", StringTable.LocaliseWithInsertions("GAME/CLOUD_FB_LOGIN_ERR_USER_CHANGED", targetName), OnFacebookFailUserChangeDialog);
        }
    }

    private void OnLinkFacebookToPlayfabError(PlayFabError error)
    {
        // An id already claimed by another PlayFab account leads to a login into that account
        // instead. AccountAlreadyLinked changes nothing here, and any other error logs out of the
        // SDK, reports ERROR and ends the connection.
        if (error.Error == PlayFabErrorCode.LinkedAccountAlreadyClaimed)
        {
            PlayfabLoginWithFacebook();
        }
        else if (error.Error != PlayFabErrorCode.AccountAlreadyLinked)
        {
            //logout of fb and defer from login
            FacebookSDKLogout();
            DoLoginCompleteCallback(FacebookLoginResult.ERROR);
            Connecting = false;
        }
    }

    private void PlayfabLoginWithFacebook()
    {
        Connecting = true;
        // CreateAccount is false, so a Facebook user unknown to PlayFab comes back as
        // AccountNotFound and is handled by the error path below.
        var request = new LoginWithFacebookRequest { AccessToken = AccessToken.CurrentAccessToken.TokenString, CreateAccount = false, InfoRequestParameters = LOGIN_USER_INFO_PARAMS };
        PlayFabClientAPI.LoginWithFacebook(request,
            (result) => OnPlayfabLoginWithFacebook(result),
            OnPlayfabLoginWithFacebookError);
    }

    //FacebookLogin - Playfab Fail
    private void OnPlayfabLoginWithFacebookError(PlayFabError error)
    {
        // ServiceUnavailable only reports ERROR to the listener. Every branch clears Connecting at
        // the end, except the link attempt, which returns early and keeps it set until the link
        // callbacks run.
        if (error.Error == PlayFabErrorCode.ServiceUnavailable)
        {
            DoLoginCompleteCallback(FacebookLoginResult.ERROR);
        }
        else if (error.Error == PlayFabErrorCode.AccountNotFound || error.Error == PlayFabErrorCode.AccountNotLinked)
        {
            // A PlayFab session already exists, for example from a custom-id login, so the
            // Facebook identity is attached to it. The Facebook user id is passed as custom data
            // and read back as result.CustomData in OnLinkFacebookToPlayfab.
            if (PlayFabClientAPI.IsClientLoggedIn())
            {
                var request = new LinkFacebookAccountRequest { AccessToken = AccessToken.CurrentAccessToken.TokenString };
                PlayFabClientAPI.LinkFacebookAccount(request,
                    (result) => OnLinkFacebookToPlayfab(result),
                    OnLinkFacebookToPlayfabError, AccessToken.CurrentAccessToken.UserId);
                return;
            }
            else
            {
                // With no session, a target that claimed a Facebook link is marked unlinked, and a
                // dialog with only a cancel button is shown; otherwise only ERROR is reported.
                if (m_targetLoginAccount.NotNull() && m_targetLoginAccount.IsLinkedToFacebook())
                {
                    m_targetLoginAccount.UnLinkFacebook();
                    Game.UI.Dialog.ShowDialog("GAME/CLOUD_FB_LOGIN_ERR_TITLE", StringTable.LocaliseWithInsertions("GAME/CLOUD_FB_LOGIN_ERR", error.Error), OnFacebookFailDialog,
                                null, "GAME/CANCEL", null, UIDialog.LocaliseFlags.TITLE | UIDialog.LocaliseFlags.BUTTONS, false, UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyHurt));
                }
                else
                {
                    DoLoginCompleteCallback(FacebookLoginResult.ERROR);
                }
            }
        }
        else if (error.Error == PlayFabErrorCode.InvalidFacebookToken)
        {
            // An invalid token shows the retry dialog only when the target account claimed a
            // Facebook link; otherwise nothing beyond clearing Connecting happens.
            if (m_targetLoginAccount.NotNull() && m_targetLoginAccount.IsLinkedToFacebook())
            {
                Game.UI.Dialog.ShowDialog("GAME/CLOUD_FB_LOGIN_ERR_TITLE", StringTable.LocaliseWithInsertions("GAME/CLOUD_FB_LOGIN_ERR", error.Error), OnFacebookFailDialog,
                            "GAME/FACEBOOK_CONNECT", "GAME/CANCEL", null, UIDialog.LocaliseFlags.TITLE | UIDialog.LocaliseFlags.BUTTONS, false, UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyHurt));
            }
        }

        else
        {
            if (m_targetLoginAccount.NotNull() && m_targetLoginAccount.IsLinkedToFacebook())
            {
                Game.UI.Dialog.ShowDialog("GAME/CLOUD_FB_LOGIN_ERR_TITLE", StringTable.LocaliseWithInsertions("GAME/CLOUD_FB_LOGIN_ERR", error.Error), OnFacebookFailDialog,
                            "GAME/FACEBOOK_CONNECT", "GAME/CANCEL", null, UIDialog.LocaliseFlags.TITLE | UIDialog.LocaliseFlags.BUTTONS, false, UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyHurt));
            }
        }
        Connecting = false;
    }

    //FacebookLogin - Playfab Success
    private void OnPlayfabLoginWithFacebook(LoginResult result)
    {
        //not allow kong stealing
        bool userWantsToResetInventory = false;
        // Guards against moving local progress onto a different existing account: when a
        // non-legacy local account has another PlayFab id, the cloud inventory's kong items are
        // counted and its "cn" balance is read. For example, 3 kong items and 250 coins puts 3 and
        // 250 into the confirmation message.
        if (m_currentAccount.NotNull() && !m_currentAccount.IsLegacyAccount() && m_currentAccount.GetPlayfabId() != result.PlayFabId)
        {
            int numKongsInCloudInventory = 0;
            int cloudCoins = 0;
            if (result.InfoResultPayload.NotNull())
            {
                if (result.InfoResultPayload.UserInventory.NotNull())
                {
                    for (int i = 0; i < result.InfoResultPayload.UserInventory.Count; ++i)
                    {
                        if (result.InfoResultPayload.UserInventory[i].ItemClass.ComparePrefix(PLAYFAB_ITEM_CLASS_KONG))
                        {
                            numKongsInCloudInventory++;
                        }
                    }
                }
                if (result.InfoResultPayload.UserVirtualCurrency.NotNull())
                {
                    result.InfoResultPayload.UserVirtualCurrency.TryGetValue("cn", out cloudCoins);
                }
            }
            if (numKongsInCloudInventory > 0)
            {
                Game.UI.Dialog.ShowDialog("GAME/CLOUD_CHANGE_ACCOUNT_TITLE", StringTable.LocaliseWithInsertions("GAME/CLOUD_CHANGE_ACCOUNT_MSG", numKongsInCloudInventory, cloudCoins),
                    delegate(UIDialog.ButtonPressed button)
                    {
                        if (button == UIDialog.ButtonPressed.BUTTON_0)
                        {
                            // Accepting passes forceInventoryMerge as false, so
                            // OnSuccessfulPlayfabLogin lets the cloud data replace the local data.
                            OnSuccessfulPlayfabLogin(result, true, false);
                            OnSuccessfulFacebookPlayfabLogin();
                        }
                        else
                        {
                            InternalFacebookLogout();
                            DoLoginCompleteCallback(FacebookLoginResult.ERROR);
                            // Connecting must be false before ConnectToPlayfab, which refuses to
                            // start while a connection is flagged.
                            Connecting = false;
                            ConnectToPlayfab();
                        }
                    }
                    , "GAME/OK", "GAME/CANCEL", null, UIDialog.LocaliseFlags.TITLE | UIDialog.LocaliseFlags.BUTTONS);
                return;
            }
            // The cloud account holds no kongs, so the switch happens without asking and
            // forceInventoryMerge true keeps the local data, merging it into the cloud account.
            userWantsToResetInventory = true;
        }
        OnSuccessfulPlayfabLogin(result, true, userWantsToResetInventory);
        OnSuccessfulFacebookPlayfabLogin();
    }

    //FacebookLogin - Successful link of FB to Playfab
    private void OnLinkFacebookToPlayfab(LinkFacebookAccountResult result)
    {
        // m_currentAccount must be non-null here; CustomData carries the Facebook id passed to
        // LinkFacebookAccount, and no display name is known at this point.
        m_currentAccount.LinkFacebook(result.CustomData as string, null);
        SaveCurrentAccount();
        Connecting = false;
        OnSuccessfulFacebookPlayfabLogin();
    }
    #endregion
    #region FirstLoginWitCustomId - Then Optional Facebook Login

    private void LinkCustomId(string currentCustomId)
    {
        // Attaches the generated id so later custom-id logins reach the same PlayFab account;
        // success needs no action, and failures are only recorded.
        var request = new LinkCustomIDRequest { CustomId = currentCustomId };
        PlayFabClientAPI.LinkCustomID(request,
            (result) => { },
            (error) => { OnApiCallError(error); }, currentCustomId);
    }

    private void OnUnlinkCustomIdFail(PlayFabError obj)
    {
    }

    private void OnUnlinkCustomId(UnlinkCustomIDResult obj)
    {
    }

    private void OnSuccessfulFacebookPlayfabLogin()
    {
        // Turns on the PlayFab game services, reloads saved friend challenges (an empty set if the
        // JSON is missing or unreadable) and only then reports SUCCESS.
        Game.Instance.EnablePlayfabGameServices(true);
        try
        {
            string json = Game.Save.GetStringValue(GameSave.KeyString.DAILY_FRIEND_CHALLENGES);
            m_facebookChallengesNew = JsonUtility.FromJson<FacebookChallengesNew>(json);
        }
        catch { }
        if (m_facebookChallengesNew.IsNull())
        {
            m_facebookChallengesNew = new FacebookChallengesNew();
        }

        DoLoginCompleteCallback(FacebookLoginResult.SUCCESS);
    }

    public void LogoutFromFacebook()
    {
        // Ignored while a connection is running.
        if (IsFacebookSDKLoggedIn() && !m_connecting)
        {
            InternalFacebookLogout();
        }
    }
    private void SaveCurrentAccount()
    {
        // A null account writes null, so after a restart Init finds no account and the player
        // counts as never logged in.
        if (m_currentAccount.NotNull())
        {
            Game.Save.SetStringValue(GameSave.KeyString.CURRENT_ACCOUNT, JsonUtility.ToJson(m_currentAccount));
        }
        else
        {
            Game.Save.SetStringValue(GameSave.KeyString.CURRENT_ACCOUNT, null);
        }
    }

    private void InternalFacebookLogout()
    {
        // Unlike FacebookSDKLogout, this also removes the Facebook link from the stored account,
        // so the next ConnectToPlayfab uses the custom id.
        if (m_currentAccount.NotNull() && m_currentAccount.IsLinkedToFacebook())
        {
            m_currentAccount.UnLinkFacebook();
            SaveCurrentAccount();
        }
        FacebookSDKLogout();
    }

    private void FacebookSDKLogout()
    {
        // Logs out of the SDK, destroys every cached picture texture, turns off the PlayFab game
        // services and empties the shared friend list.
        FB.LogOut();
        foreach (var pic in m_friendPics)
        {
            GameObject.Destroy(pic.Value);
        }
        m_friendPics.Clear();
        Game.Instance.EnablePlayfabGameServices(false);
        m_friends.Clear();
    }


    #endregion
    #region Playfab_Login - Shared

    private void OnSuccessfulPlayfabLogin(LoginResult result, bool wasFacebookLogin, bool forceInventoryMerge)
    {
        // The order matters: the account record is rebuilt first, then user data, inventory,
        // currencies and stats are merged, and only after those merges are the kong and coin
        // counts copied into the record that is saved and synced.
        GetPlayerCombinedInfoResultPayload infoPayload = result.InfoResultPayload;
        if (infoPayload.NotNull())
        {
            bool shouldForceWriteUserStatsToProfile = false;

            bool hadLocalAccountBefore = m_currentAccount.NotNull();
            string customId = null;
            // An account with no custom id, such as one reached only through Facebook, gets a new
            // GUID linked to it so it can be reached later by custom id.
            if (infoPayload.AccountInfo.NotNull() && infoPayload.AccountInfo.CustomIdInfo.NotNull())
            {
                customId = infoPayload.AccountInfo.CustomIdInfo.CustomId;
            }
            else
            {
                customId = CreateNewCustomId();
                LinkCustomId(customId);
            }

            // Set when a non-legacy local account is replaced by a different PlayFab account
            // without a merge; inventory, currencies and stats are then taken from the cloud
            // instead of merged.
            if (m_currentAccount.NotNull() && !forceInventoryMerge && !m_currentAccount.IsLegacyAccount() && infoPayload.AccountInfo.PlayFabId != m_currentAccount.GetPlayfabId())
            {
                shouldForceWriteUserStatsToProfile = true;
            }

            // The new record holds only the PlayFab and custom ids; the Facebook link, kongs and
            // coins are added further down.
            m_currentAccount = new CloudAccountRecords.AccountRecord(infoPayload.AccountInfo.PlayFabId, customId);
            ProcessUserData(infoPayload);

            if (infoPayload.UserInventory.NotNull())
            {
                ProcessInventory(infoPayload.UserInventory, shouldForceWriteUserStatsToProfile);
            }
            if (infoPayload.UserVirtualCurrency.NotNull())
            {
                // True when the device had no account and the PlayFab account existed already,
                // which is the case of restoring an old account onto a fresh install.
                bool shouldForceBalancesToCloud = !hadLocalAccountBefore && !result.NewlyCreated;
                Game.Inventory.UpdateCurrenciesFromServer(infoPayload.UserVirtualCurrency, shouldForceWriteUserStatsToProfile || shouldForceBalancesToCloud);
            }

            if (infoPayload.PlayerStatistics.NotNull())
            {
                ProcessStats(infoPayload.PlayerStatistics, shouldForceWriteUserStatsToProfile);
                //dependent on Initial Lucky Sling Timer being already set
                if (result.LastLoginTime != null && !result.NewlyCreated && !hadLocalAccountBefore)
                {
                    Game.Offers.UpdateLuckySlingTimePostRestore(result.LastLoginTime.Value.ToLocalTime());
                }
            }
            
            if (wasFacebookLogin)
            {
                if (infoPayload.AccountInfo.FacebookInfo.NotNull())
                {
                    m_currentAccount.LinkFacebook(infoPayload.AccountInfo.FacebookInfo.FacebookId, infoPayload.AccountInfo.FacebookInfo.FullName);
                }
                FetchMyPicFacebook();
                FetchFriendsListFacebook();
            }
            else
            {
                // A custom-id login while the SDK still holds a Facebook user logs the SDK out so
                // the Facebook state matches the account.
                if (FB.IsLoggedIn)
                {
                    FacebookSDKLogout();
                }
            }
            Game.Offers.InvalidateNextDailyWinnables();

            float numSaveRefreshes = Game.Stats.GetStatPersistent("prizeRefreshCount");
            // Example: a prizeRefreshCount of exactly 1, six unlocked characters and a last cloud
            // login 30 hours before now (30 > 24) triggers a new set of prizes.
            if (numSaveRefreshes == 1f && Game.Inventory.NumUnlockedCharacters() > 5 && result.LastLoginTime != null)
            {
                DateTime now = GetNow();
                if ((now.ToUniversalTime() - result.LastLoginTime.Value).TotalHours > 24)
                {
                    //if no login within 24 hours of last login, trigger a set of new prizes in case the cloud previously had data
                    Game.Offers.TriggerNewPrizes();
                }
            }

            m_userAccountInfo = infoPayload.AccountInfo;
            // Counted after the inventory and currency merges, so the restore list shows the
            // numbers after merging.
            m_currentAccount.SetKongs(Game.Inventory.NumUnlockedCharacters());
            m_currentAccount.SetCoins(Game.Inventory.GetCurrency("cn"));
            SyncCurrentAccountToCloud();

            FetchTitleData();
        }
        else
        {
            m_userAccountInfo = null;
        }

        // Saved on both branches; with no payload, m_currentAccount is left as it was and saved
        // again.
        SaveCurrentAccount();
        /* CUSTOM CHARACTERS - */
        if (Game.Inventory.NumUnlockedCharacters() > 3)
        {
            // More than three unlocked characters skip the opening tutorials.
            Game.Save.FirstTimeEvents.SkipInitialTutorials();
        }
        if (Game.CustomCharacters.HasGotStartingAccessories())
        {
            Game.Save.FirstTimeEvents.SkipCustomCharacterTutorials();
        }

        m_targetLoginAccount = null;

        Connecting = false; //must go after target login is cleared as next connection isn't guaranteed
        // Stamped in UTC to match the comparison in OnReturnToApp.
        m_lastLoginTime = GetNow().ToUniversalTime();

        Game.Instance.SaveData(true);

        OnLoggedInSuccessfully();
    }

    private void ProcessStats(List<StatisticValue> stats, bool clearLocalData)
    {
        // Each statistic has its own merge rule. The lucky sling count takes the cloud value when
        // clearing or when it exceeds the local value after ClampToFloor(2). Distance takes the
        // cloud value when clearing or when it is higher, and a higher local best is sent up after
        // the loop; for example local 1200 and cloud 900 submits 1200. Daily stars are only ever
        // raised, even when clearing.
        bool shouldSendLocalScoreUp = false;
        int score = Game.Scoreboard.GetMyBest();
        for (int i = 0; i < stats.Count; i++)
        {
            StatisticValue stat = stats[i];
            if (stat.StatisticName == USERSTAT_KEY_LUCKY_SLINGS)
            {
                int numLuckySlings = (int)Game.Stats.GetStatPersistent("luckySessions");
                numLuckySlings = numLuckySlings.ClampToFloor(2);
                if (clearLocalData)
                {
                    Game.Stats.SetStat("luckySessions", stat.Value, true);
                }
                else if (stat.Value > numLuckySlings)
                {
                    Game.Stats.SetStat("luckySessions", stat.Value, true);
                }
            }
            else if (stat.StatisticName == "distance")
            {
                if (clearLocalData)
                {
                    Game.Scoreboard.ServerUpdateBestScore(stat.Value);
                }
                else if (stat.Value > score)
                {
                    Game.Scoreboard.ServerUpdateBestScore(stat.Value);
                }
                else if (stat.Value < score)
                {
                    shouldSendLocalScoreUp = true;
                }
            }
            else if (stat.StatisticName == "dailyStars")
            {
                //ensure highest score*
                int storedScore = Game.Save.GetIntValue(GameSave.KeyInt.DAILY_TOTAL_STARS);
                if (storedScore < stat.Value)
                {
                    Game.Save.SetIntValue(GameSave.KeyInt.DAILY_TOTAL_STARS, stat.Value);
                    // A raised star total is also submitted to the DAILY_STARS leaderboard.
                    GameServices.SubmitScoreCombined(stat.Value, GameServicesDefines.Leaderboards.DAILY_STARS);
                }
            }
        }

        if (shouldSendLocalScoreUp)
        {
            //submit score up
            Game.GameServicesPlayfab.SubmitScore(score, GameServicesDefines.Leaderboards.DISTANCE);
        }
    }

    #region Public_Data
    private static void ProcessUserData(GetPlayerCombinedInfoResultPayload infoPayload)
    {
        UserDataRecord purchaseTierRecord = null;
        int tier;
        // The tier is parsed as an integer; a non-numeric value is skipped and leaves the local
        // tier unchanged.
        if (infoPayload.UserData.NotNull() && infoPayload.UserData.TryGetValue(USERDATA_KEY_PURCHASE_TIER, out purchaseTierRecord))
        {
            tier = 0;
            if (Int32.TryParse(purchaseTierRecord.Value, out tier))
            {
                Game.Offers.UpdatePurchaseTier(tier, true);
            }
        }

        UserDataRecord giftRecord = null;
        if (infoPayload.UserData.NotNull() && infoPayload.UserData.TryGetValue(USERDATA_KEY_GIFTS, out giftRecord))
        {
            // JsonWrapper parses the gift, since JsonUtility cannot fill the Dictionary in
            // CloudGiftInfo.balances. Parse errors are swallowed, and the raw string is passed on
            // together with the parsed object.
            if (giftRecord.Value.NotNullOrEmpty())
            {
                try
                {
                    CloudGiftInfo json = JsonWrapper.DeserializeObject<CloudGiftInfo>(giftRecord.Value);
                    Game.Inventory.SetCloudGift(json, giftRecord.Value);
                }
                catch { }
            }
        }
    }
    #endregion

    /// <summary>
    /// Gets called when there are regular title data updates - daily challenge, ad intervals etc
    /// </summary>
    public void TriggerTitleDataRefresh()
    {
        // Nothing happens before the first login attempt. A live session fetches title data unless
        // a fetch is already running; a lost session reconnects instead, and the new login fetches
        // title data itself.
        if (IsConnecting())
        {
            return;
        }
        if (m_attemptedFirstLogIn)
        {
            if (IsConnected())
            {
                if (!m_fetchingTitleData)
                {
                    FetchTitleData();
                }
            }
            else
            {
                ConnectToPlayfab();
            }
        }
    }

    private bool m_fetchingTitleData;
    /// <summary>
    /// Starts at -1000 so the first fetch always passes the interval check.
    /// </summary>
    private float m_lastFetchTitleData = -1000f;
    private const float FETCH_TITLE_DATA_MIN_INTERVAL = 60f;

    private const string KEY_LIVEOPS = "liveOps";

    private const string KEY_DAILY_CHALLENGE = "dailyChallenge";
    private const string KEY_DAILY_CHALLENGE_NEXT = "dailyChallengeNext";
    private const string KEY_SERVER_TIMESTAMP = "timestamp";
    private const string KEY_NEWS = "news";

    private const string KEY_MISC_PARAMS = "gameParams";

    private const string KEY_LIVE_EVENT = "liveEvent";
    private const string KEY_LIVE_EVENT_NEXT = "liveEventNext";

    private const string KEY_AD_INTERVAL_REWARDED = "ads.int.rewarded";
    private const string KEY_AD_INTERVAL_STATIC = "ads.int.static";

    private const string KEY_EARTH_KONG_AVAILABLE = "kong.earth.available";
    private const string KEY_EARTH_KONG_MINVERSION = "kong.earth.minversion";

    private void FetchTitleData()
    {
        if (IsConnected() && !m_fetchingTitleData)
        {
            // Throttled to one request per 60 seconds of Time.timeSinceLevelLoad; for example, a
            // fetch at 30 seconds blocks another until just after 90 seconds.
            if (Time.timeSinceLevelLoad - m_lastFetchTitleData > FETCH_TITLE_DATA_MIN_INTERVAL)
            {
                m_lastFetchTitleData = Time.timeSinceLevelLoad;
                m_fetchingTitleData = true;
                PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
                {
                    FunctionName = "FetchTitleData",
                    RevisionSelection = GetCloudRevisionOption(),
                    FunctionParameter = GetCloudscriptFunctionParams()
                }, OnFetchTitleData, OnFetchTitleDataError);
            }
        }
    }

    private void OnFetchTitleData(ExecuteCloudScriptResult result)
    {
        // Cleared first so a later fetch is allowed whatever the outcome.
        m_fetchingTitleData = false;
        if (result.NotNull())
        {
            if (result.FunctionResult.NotNull())
            {
                JsonObject jsonResult = result.FunctionResult as JsonObject;

                // The local fetch time is stored as a DateTime string, and OnReturnToApp parses it
                // back with DateTime.Parse.
                Game.Save.SetStringValue(GameSave.KeyString.LAST_TITLE_DATA_FETCH, GetNow().ToString());

                object timestampInt;
                Int64 timestamp;
                // The server timestamp is in JavaScript milliseconds; a value of 0 is ignored and
                // leaves the time offset unchanged.
                if (jsonResult.TryGetValue(KEY_SERVER_TIMESTAMP, out timestampInt))
                {
                    timestamp = System.Convert.ToInt64(timestampInt);
                    if (timestamp != 0)
                    {
                        DateTime serverTimestamp = Utils.GetDateTimeFromJSMillis(timestamp);
                        SyncNetworkTime(serverTimestamp);
                    }
                }

                string dailyChallengeJson;
                string dailyChallengeNextJson;
                // The daily challenge is applied only when both the current and next challenge are
                // present.
                if (jsonResult.TryGetValue(KEY_DAILY_CHALLENGE, out dailyChallengeJson) && jsonResult.TryGetValue(KEY_DAILY_CHALLENGE_NEXT, out dailyChallengeNextJson))
                {
                    Game.DailyChallengeManager.ApplyDailyChallengeServerUpdate(dailyChallengeJson, dailyChallengeNextJson);
                }

                string newsJson;
                if (jsonResult.TryGetValue(KEY_NEWS, out newsJson))
                {
                    Game.Instance.News.ApplyNewsUpdate(newsJson);
                }

                string miscParams;
                if (jsonResult.TryGetValue(KEY_MISC_PARAMS, out miscParams))
                {
                    ApplyMiscParams(miscParams);
                }

                string liveEventJson;
                // The next live event is optional and is passed as null when its key is missing.
                string liveEventNextJsonSta = null;
                if (jsonResult.TryGetValue(KEY_LIVE_EVENT, out liveEventJson))
                {
                    jsonResult.TryGetValue(KEY_LIVE_EVENT_NEXT, out liveEventNextJsonSta);
                    Game.LiveEvents.ServerUpdate(liveEventJson, liveEventNextJsonSta);
                }
            }
            else
            {
                Debug.LogError("BackendManager: OnFetchDailyChallenge Script error. ");
                // A result without a FunctionResult counts as a failure to get the daily
                // challenge.
                Game.DailyChallengeManager.RegisterErrorGettingChallenge();
            }
        }
    }

    private void OnFetchTitleDataError(PlayFabError err)
    {
        // A failed request also counts as a challenge error, and clears the in-flight flag so the
        // next refresh can retry.
        Game.DailyChallengeManager.RegisterErrorGettingChallenge();
        m_fetchingTitleData = false;
        OnApiCallError(err);
    }

    private void ApplyMiscParams(string miscParams)
    {
        JSONObjectTorlavan data = JSONObjectTorlavan.Create(miscParams);
        if (data.NotNull())
        {
            int value = 0;
            // Each ad interval uses the server value only when it is present and non-zero;
            // otherwise the default is restored, so removing a key on the server reverts it.
            if (data.GetField(ref value, KEY_AD_INTERVAL_REWARDED) && value != 0)
            {
                Game.AdManager.SetUpdatedAdIntervalRewarded(value);
            }
            else
            {
                Game.AdManager.SetDefaultIntervalRewarded();
            }

            if (data.GetField(ref value, KEY_AD_INTERVAL_STATIC) && value != 0)
            {
                Game.AdManager.SetUpdatedAdIntervalStatic(value);
            }
            else
            {
                Game.AdManager.SetDefaultIntervalStatic();
            }

            int kongEarthAvailable = 0;
            int kongEarthMinVersion = 0;
            // The extra kong is shown only when the availability flag is non-zero and a non-zero
            // minimum version is met; for example, minimum version 120 with game version 118
            // leaves it hidden.
            if (data.GetField(ref kongEarthAvailable, KEY_EARTH_KONG_AVAILABLE) && kongEarthAvailable != 0)
            {
                if (data.GetField(ref kongEarthMinVersion, KEY_EARTH_KONG_MINVERSION) && kongEarthMinVersion != 0)
                {
                    if (Game.Instance.Version >= kongEarthMinVersion)
                    {
                        ShouldShowEarthKong = true;
                    }
                }
            }
        }

        // The live-ops section is passed on as whatever GetField returns for its key.
        Game.LiveOps.UpdateData(data.GetField(KEY_LIVEOPS));
    }
    #endregion

    #region FETCH STATS
    public Action OnFetchChallengeStatsCallback = () => { };

    public void FetchChallengeStats()
    {
        // Does nothing without a session; the callback fires only when the script returns a
        // "stats" string.
        if (IsConnected())
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
            {
                FunctionName = "FetchChallengeStats",
                RevisionSelection = GetCloudRevisionOption(),
                FunctionParameter = GetCloudscriptFunctionParams()
            }, OnFetchChallengeStats, OnApiCallError);
        }
    }

    private void OnFetchChallengeStats(ExecuteCloudScriptResult result)
    {
        if (result.FunctionResult != null)
        {
            JsonObject jsonResult = result.FunctionResult as JsonObject;
            string key = "stats";
            string val;
            if (ExtensionsPlayFab.TryGetValue(jsonResult, key, out val))
            {
                Game.DailyChallengeManager.ApplyChallengeStats(val);
                OnFetchChallengeStatsCallback();
            }
        }
    }

    #endregion

    #region API_CALLBACKS
    /// <summary>
    /// Last non-success PlayFab error; UpdateBackend checks it for Facebook token or API errors and
    /// then resets it to Success.
    /// </summary>
    private PlayFabErrorCode m_lastErrorGot;
    public void OnApiCallError(PlayFabError err)
    {
        if (err.Error != PlayFabErrorCode.Success)
        {
            m_lastErrorGot = err.Error;
        }
    }

    
    #region Inventory
    private void OnGetInventoryCallback(GetUserInventoryResult result)
    {
        // Merges the inventory without clearing existing local items.
        ProcessInventory(result.Inventory, false);
    }

    /// <summary>
    /// The latest cloud inventory, replaced wholesale on each ProcessInventory; FindItemById and
    /// GetPlayfabInventoryItem search it.
    /// </summary>
    private List<ItemInstance> m_inventory;

    private void ProcessInventory(List<ItemInstance> items, bool clearExisting)
    {
        m_inventory = items;
        // Both local syncs write into the same InventorySync, which is then handed to
        // SyncLocalInventory; that only calls the server when it holds items.
        BackendManager.InventorySync syncResult = new BackendManager.InventorySync();
        Game.Inventory.SyncInventoryFromCloud(items, syncResult, clearExisting);

        Game.CustomCharacters.SyncAccessoriesFromCloud(items, syncResult, clearExisting);
        SyncLocalInventory(syncResult);
    }

    private PlayFab.ClientModels.ItemInstance GetPlayfabInventoryItem(string itemId)
    {
        // Linear search returning the first item with that id, or null when nothing has been
        // loaded yet.
        if (m_inventory.NotNull())
        {
            for (int i = 0; i < m_inventory.Count; i++)
            {
                if (m_inventory[i].ItemId == itemId)
                {
                    return m_inventory[i];
                }
            }
        }
        return null;
    }
    #endregion
    #endregion

    #region UPDATES_COMMON


    
    public void UpdateBackend()
    {
        // Must run every frame: it advances picture downloads, handles a pending Facebook error
        // and counts down to a reconnect.
        UpdatePicDownloads();
        // An invalid token or Facebook API error logs the SDK out through LogoutFromFacebook,
        // which skips while connecting; the stored error is reset either way.
        if (m_lastErrorGot == PlayFabErrorCode.InvalidFacebookToken
            || m_lastErrorGot == PlayFabErrorCode.FacebookAPIError)
        {
            //force deauth of facebook
            if (IsFacebookSDKLoggedIn())
            {
                LogoutFromFacebook();
            }
            m_lastErrorGot = PlayFabErrorCode.Success;
        }

        // The timer grows only while an account exists and no session or attempt is active; after
        // more than 60 seconds, and only when online, it resets and reconnects.
        if (m_currentAccount.NotNull() && !IsConnected() && !m_connecting && !m_loggingIn)
        {
            m_reconnectTimer += Time.deltaTime;
            if (m_reconnectTimer > 60 && Game.IsOnline())
            {
                m_reconnectTimer = 0;
                ConnectToPlayfab();
            }
        }
    }
    #endregion

    #region PIC
    private float m_picDownloadRetryTime;

    private WWW m_picDownloadRequest;
    private string m_currentPicDownloadId;

    private void UpdatePicDownloads()
    {
        // Downloads advance only when heavy work is allowed and the game is in daily challenge
        // mode.
        if (m_allowHeavyWork && Game.State.DailyChallengeMode)
        {
            if (m_picDownloadRequest != null && m_picDownloadRequest.isDone)
            {
                if (String.IsNullOrEmpty(m_picDownloadRequest.error))
                {
                    // Replaces the null placeholder that LoadFacebookPic stored, then chains
                    // straight into the next missing picture.
                    m_friendPics[m_currentPicDownloadId] = m_picDownloadRequest.texture;
                    OnFriendPicLoaded(m_currentPicDownloadId, m_picDownloadRequest.texture);
                    ClearCurrentPicDownload();
                    FetchFriendPics();
                }
                else
                {
                    // On a download error the state is cleared and the 60-second countdown below
                    // starts a new attempt.
                    ClearCurrentPicDownload(); //will retry every min           
                    m_picDownloadRetryTime = 60; //second retry method
                }
            }
            else if (m_picDownloadRetryTime > 0)
            {
                // Counts down only while positive; once it drops below zero the fetch runs once
                // and the countdown stops until something sets it again.
                m_picDownloadRetryTime -= Time.deltaTime;

                if (m_picDownloadRetryTime < 0)
                {
                    FetchFriendPics();
                }
            }
        }
    }
    #endregion
    #region User_Login_Status

    public bool IsConnected()
    {
        // Reflects PlayFab's client session only, not m_connecting.
        return PlayFabClientAPI.IsClientLoggedIn();
    }
    public bool IsConnectedOrConnecting()
    {
        return IsConnected() || IsConnecting();
    }
    public bool IsLoggingIn()
    {
        return m_loggingIn;
    }
    public bool IsConnecting()
    {
        return m_connecting;
    }
    public bool ShouldShowUIBlocker()
    {
        return m_shouldBlockUI;
    }

    public bool IsLoggedInAndOnFacebook()
    {
        return IsConnected() && IsFacebookSDKLoggedIn();
    }

    private bool IsFacebookSDKLoggedIn()
    {
        return FB.IsLoggedIn;
    }

    public string UserId
    {
        // Empty unless there is a live session and a stored account.
        get { if (IsConnected() && m_currentAccount.NotNull()) { return m_currentAccount.GetPlayfabId(); } return String.Empty; }
    }
    #endregion

    internal void FacebookAppInvite()
    {
        // Sends the invite only while the Facebook SDK has a logged-in user, using the app link
        // and banner constants.
        if (IsFacebookSDKLoggedIn())
            FB.Mobile.AppInvite(
                new Uri(FACEBOOK_APP_URI),
                new Uri(BANNER_URL),
                OnFacebookAppInvite);
    }

    private void OnFacebookAppInvite(IAppInviteResult result)
    {
    }

    public void TriggerFriendListRefresh()
    {
        // Skipped while a fetch is running or without a session.
        if (!m_isFetchingFriends && IsConnected())
        {
            FetchFriendsListFacebook();
        }
    }
    [NonSerialized]
    private bool m_isFetchingFriends;
    [NonSerialized]
    private float m_lastFriendRefreshTime = -60;
    private const float FRIEND_LIST_REFRESH_MIN_INTERVAL = 60f;

    public void FetchFriendsListFacebook()
    {
        // One fetch at a time, and at most one per 60 seconds of Time.time. The timestamp is
        // stored before the request, so a failure also waits out the interval; with the -60 start
        // value, any time after zero passes the check.
        if (m_isFetchingFriends)
        {
            return;
        }

        if (Time.time - m_lastFriendRefreshTime <= FRIEND_LIST_REFRESH_MIN_INTERVAL)
        {
            return;
        }
        m_lastFriendRefreshTime = Time.time;

        m_isFetchingFriends = true;
        var listFriendsRequest = new GetFriendsListRequest { IncludeFacebookFriends = true, IncludeSteamFriends = false };
        //Currently for Unity and mobile SDKs, FriendLists are considered user_friends data
        PlayFabClientAPI.GetFriendsList(listFriendsRequest,
            (result) => 
            { 
                // Replaces the shared friend list, maps challenge records to PlayFab ids, notifies
                // listeners, clears the busy flag and starts picture loading, in that order.
                m_friends = result.Friends;
                m_facebookChallengesNew.UpdatePlayfabIds(m_friends);
                OnFriendListLoaded(); 
                m_isFetchingFriends = false;
                FetchFriendPics();
            },
            (result) =>
            {
                m_isFetchingFriends = false;
            });
    }

    private void FetchMyPicFacebook()
    {
        // Needs a stored PlayFab id and a current Facebook token. Any tracked download is dropped
        // first, and the player's own picture is stored under their PlayFab id.
        if (m_currentAccount.NotNull() && m_currentAccount.GetPlayfabId().NotNullOrEmpty() && AccessToken.CurrentAccessToken.NotNull())
        {
            ClearCurrentPicDownload();
            LoadFacebookPic(AccessToken.CurrentAccessToken.UserId, m_currentAccount.GetPlayfabId());
        }
    }

    public void FetchFriendPics()
    {
        // Only one picture loads at a time. While idle, the player's own picture is fetched if
        // GetFriendPic(null) gives null; otherwise the first friend whose picture entry is missing
        // or still null is loaded. While busy, a retry is set 10 seconds away.
        if (!IsLoadingFacebookPic())
        {
            if (UserId.NotNullOrEmpty() && GetFriendPic(null) == null)
            {
                FetchMyPicFacebook();
            }
            else
            {
                for (int i = 0; i < m_friends.Count; i++)
                {
                    if (GetFriendPicInternal(m_friends[i].FriendPlayFabId) == null)
                    {
                        LoadFacebookPic(m_friends[i].FacebookInfo.FacebookId, m_friends[i].FriendPlayFabId);
                        break;
                    }
                }
            }
        }
        else
        {
            //retry after 10 seconds
            m_picDownloadRetryTime = 10;
        }
    }

    private bool IsLoadingFacebookPic()
    {
        // True from the moment LoadFacebookPic records the id until ClearCurrentPicDownload,
        // covering both the Graph lookup and the image download.
        return m_picDownloadRequest.NotNull() || m_currentPicDownloadId.NotNullOrEmpty();
    }

    private void ClearCurrentPicDownload()
    {
        m_picDownloadRequest = null;
        m_currentPicDownloadId = null;
    }

    /// <summary>
    /// Pictures keyed by PlayFab id; a null value is a placeholder for a download in progress or
    /// one that failed.
    /// </summary>
    public Dictionary<string, Texture2D> m_friendPics = new Dictionary<string, Texture2D>();
    public void LoadFacebookPic(string facebookId, string playfabId)
    {
        // Works in two steps: a Graph call returns the image URL (redirect=false asks for JSON
        // instead of the image), then a WWW download starts that UpdatePicDownloads polls. A
        // failed Graph call clears the state so FetchFriendPics can start again.
        m_currentPicDownloadId = playfabId;
        FB.API(GetFacebookPictureURL(facebookId, 64, 64, null), HttpMethod.GET, (result) =>
        {
            if (result.Error == null)
            {
                string url = FacebookHelperClass.DeserializePictureURLString(result.RawResult);
                m_friendPics[playfabId] = null; //prevents insta spam 
                m_picDownloadRequest = new WWW(url);
            }
            else
            {
                ClearCurrentPicDownload();
            }
        });
    }
    
    public static string GetFacebookPictureURL(string facebookID, int width, int height, string type = null)
    {
        // Example: ("123", 64, 64) gives
        // "/123/picture?g&width=64&height=64&type=small&redirect=false"; a null type becomes
        // "small".
        string url = string.Format("/{0}/picture?g&width={1}&height={2}&type={3}&redirect=false",
                                 facebookID,
                                 width.ToString(),
                                 height.ToString(),
                                 type == null ? "small" : type);
        return url;
    }

    #region Get_Names 
    public string GetPlayerNameByPlayFabId(string playfabId)
    {
        // UserId is empty without a session, so an empty argument then also matches the player.
        // Friends are matched by PlayFab id and need Facebook info; anyone else gets an empty
        // string.
        if (playfabId == UserId)
        {
            return PlayerDisplayName;
        }
        for (int i = 0; i < m_friends.Count; i++)
        {
            if (m_friends[i].FriendPlayFabId == playfabId && m_friends[i].FacebookInfo != null)
            {
                return m_friends[i].FacebookInfo.FullName;
            }
        }
        return string.Empty;
    }
    internal Texture2D GetFriendPic(string playfabId)
    {
        // A null or empty id means the player; a missing or null picture falls back to the game's
        // default player picture.
        if (playfabId.IsNullOrEmpty())
        {
            playfabId = UserId; //use self
        }
        Texture2D pic = GetFriendPicInternal(playfabId);
        if (pic.IsNull())
        {
            pic = Game.UI.DefaultPlayerPic;
        }
        return pic;
    }

    private Texture2D GetFriendPicInternal(string playfabId)
    {
        Texture2D friendPic;
        // The null check matters because Dictionary.TryGetValue throws on a null key.
        if (playfabId.NotNull() && m_friendPics.TryGetValue(playfabId, out friendPic))
        {
            return friendPic;
        }

        return null;

    }

    public string PlayerDisplayName
    {
        get
        {
            // The Facebook full name from the last login payload, or the localised "GAME/ME"
            // string.
            if (m_userAccountInfo.NotNull() && m_userAccountInfo.FacebookInfo.NotNull())
            {
                return m_userAccountInfo.FacebookInfo.FullName;
            }
            return StringTable.Localise("GAME/ME");
        }
    }


    #endregion

    #region Get_FriendList

    /// <summary>
    /// Static, so all instances share it; each friend list fetch replaces it and FacebookSDKLogout
    /// clears it.
    /// </summary>
    public static List<FriendInfo> m_friends = new List<FriendInfo>();
    /// Adds all of the friends that aren't in the leaderboard anywhere.
    public void GetNonScoredFriends(GameServices.LeaderboardBase scored, List<FriendInfo> nonScored)
    {
        // Appends to nonScored without clearing it, checking each friend against every leaderboard
        // row; with a null board every friend is added.
        for (int i = 0; i < m_friends.Count; i++)
        {
            bool isScored = false;
            if (scored.NotNull())
            {
                for (int j = 0; j < scored.GetNumRows(); j++)
                {
                    if (scored.GetRow(j).PlayerId == m_friends[i].FriendPlayFabId)
                    {
                        isScored = true;
                    }
                }
            }

            if (!isScored)
            {
                nonScored.Add(m_friends[i]);
            }
        }
    }
    #endregion

    #region Send_App_Request
    /// <summary>
    /// Serialised with JsonUtility into the data of a Facebook app request; requestType tells
    /// receivers which subclass the payload is.
    /// </summary>
    public class FacebookRequestBase
    {
        public const string REQUEST_CHALLENGE = "challenge";
        public const string REQUEST_KONG_SEND = "kongSend";

        public string requestType = REQUEST_CHALLENGE;
    }


    public class FacebookChallengeData : FacebookRequestBase
    {
        public long score;
        public int challengeSeed;
        public string sendTime;
        public FacebookChallengeData()
        {
            requestType = REQUEST_CHALLENGE;
            // A new challenge starts with a score of -1.
            score = -1;
        }
    }

    public class FacebookRequestKongSend : FacebookRequestBase
    {
        public string kongId;
        public FacebookRequestKongSend()
        {
            requestType = REQUEST_KONG_SEND;
        }
    }

    internal void FacebookSendRequest(string playfabId, string msg, FacebookRequestBase datuz, Action<bool> callback)
    {
        Debug.Log("BackendManager: SendFacebookChallenge " + playfabId);
        // The callback runs once: false when the SDK is logged out or the PlayFab id is not a
        // friend with Facebook info, otherwise false on an error or cancel and true when the
        // request went through.
        if (IsFacebookSDKLoggedIn())
        {
            UserFacebookInfo fbInfo = FacebookGetFriendByPlayerId(playfabId);
            if (fbInfo != null)
            {
                string json = JsonUtility.ToJson(datuz);
                FB.AppRequest(msg, new List<string> { fbInfo.FacebookId }, null, null, null, json, "Sling Kong", delegate (IAppRequestResult result)
                {
                    if (result.Error == null && !result.Cancelled)
                    {
                        Debug.Log("BackendManager: Sending App Request Complete \n" + result.RawResult);
                        JSONObjectTorlavan data = JSONObjectTorlavan.Create(result.RawResult);
                        if (data != null)
                        {
                            string requestId = null;
                            // The recipient's Facebook id is used, matching the facebookId key of
                            // challenge records; a CHALLENGING record is made only for challenge
                            // requests whose raw result parses.
                            requestId = fbInfo.FacebookId;
                            if (requestId.NotNullOrEmpty() && datuz.requestType == FacebookRequestBase.REQUEST_CHALLENGE)
                            {
                                Debug.Log("BackendManager: Added Sent Challenge to " + requestId + " playfab " + playfabId);
                                m_facebookChallengesNew.RegisterChallengeSent(requestId, playfabId);
                            }
                        }
                        callback(true);
                    }
                    else
                    {
                        callback(false);
                    }
                });
                return;
            }
        }
        callback(false);
    }

    private UserFacebookInfo FacebookGetFriendByPlayerId(string playfabId)
    {
        // First friend with that PlayFab id; null when absent or when that friend has no Facebook
        // info.
        for (int i = 0; i < m_friends.Count; i++)
        {
            if (m_friends[i].FriendPlayFabId == playfabId)
            {
                return m_friends[i].FacebookInfo;
            }
        }
        return null;
    }
    #endregion

    /* CHALLENGES */
    public enum FacebookRequestState
    {
        NONE,
        ACKNOWLEDGED,
        COMPLETED
    }

    [Serializable]
    public class FacebookChallengesNew
    {
        [Serializable]
        public class ChallengeRecord
        {
            public string facebookId;
            public ChallengeState state;
            public string playfabId;
            public long score;

            internal void Acknowledge()
            {
                // Moves an unacknowledged state to its acknowledged form; every other state is
                // left unchanged.
                if (state == ChallengeState.CHALLENGED_BY_UNACKED)
                {
                    state = ChallengeState.CHALLENGED_BY;
                }
                else if (state == ChallengeState.BEATEN_UNACKED)
                {
                    state = ChallengeState.BEATEN;
                }
            }
        }

        public enum ChallengeState
        {
            NONE,
            CHALLENGED_BY_UNACKED, //someone has challenged us
            CHALLENGED_BY, //we've acknowledged
            BEATEN_UNACKED, //we've beaten someone challenging us
            BEATEN, //we've acknowledged beating someone
            CHALLENGING, //we've challenged someone, they have not beaten us/acknowledged
        }

        [SerializeField]
        private List<ChallengeRecord> m_data = new List<ChallengeRecord>();

        /// <summary>
        /// Not serialised, so it is false after loading from the save; SaveFriendChallenges writes
        /// only after a fetch in this session has set it.
        /// </summary>
        private bool m_hasFetched;

        public bool HasFetched { get { return m_hasFetched; } }

        public void AddFetchedRequests(FacebookChallengesReceived requests)
        {
            m_hasFetched = true;
            // Each incoming request marks its sender's record CHALLENGED_BY_UNACKED unless the
            // record is already CHALLENGED_BY; for example a BEATEN record becomes unacknowledged
            // again. Unknown senders get a new record with no PlayFab id.
            for (int i = 0; i < requests.data.Count; i++)
            {
                bool found = false;
                for (int j = 0; j < m_data.Count; j++)
                {
                    if (m_data[j].facebookId == requests.data[i].from.id)
                    {
                        if (m_data[j].state != ChallengeState.CHALLENGED_BY)
                        {
                            m_data[j].state = ChallengeState.CHALLENGED_BY_UNACKED;
                        }
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    m_data.Add(new ChallengeRecord() { facebookId = requests.data[i].from.id, state = ChallengeState.CHALLENGED_BY_UNACKED });
                }
            }
        }

        private ChallengeRecord GetRecordByFacebookId(string fbId)
        {
            // These lookups return the first match by id, or null or NONE when no record matches.
            for (int j = 0; j < m_data.Count; j++)
            {
                if (m_data[j].facebookId == fbId)
                {
                    return m_data[j];
                }
            }
            return null;
        }

        public ChallengeRecord GetRecordByPlayfabId(string playfabId)
        {
            for (int j = 0; j < m_data.Count; j++)
            {
                if (m_data[j].playfabId == playfabId)
                {
                    return m_data[j];
                }
            }
            return null;
        }

        internal ChallengeState GetStateByFacebookId(string facebookId)
        {
            for (int j = 0; j < m_data.Count; j++)
            {
                if (m_data[j].facebookId == facebookId)
                {
                    return m_data[j].state;
                }
            }
            return ChallengeState.NONE;
        }
        internal ChallengeState GetStateByPlayfabId(string playfabId)
        {
            for (int j = 0; j < m_data.Count; j++)
            {
                if (m_data[j].playfabId == playfabId)
                {
                    return m_data[j].state;
                }
            }
            return ChallengeState.NONE;
        }

        internal void SetStateByPlayerId(string fbId, string playfabId, ChallengeState pState)
        {
            // Updates the record with this Facebook id, setting both the PlayFab id and the state,
            // or appends a new record when none exists.
            for (int j = 0; j < m_data.Count; j++)
            {
                if (m_data[j].facebookId == fbId)
                {
                    Debug.Log("BackendManager: Setting Chal state of " + playfabId + " to " + pState.ToString());
                    m_data[j].playfabId = playfabId;
                    m_data[j].state = pState;
                    return;
                }
            }
            Debug.Log("BackendManager: Setting Chal state of " + playfabId + " to " + pState.ToString() + " New Entry");
            m_data.Add(new ChallengeRecord()
            {
                playfabId = playfabId,
                facebookId = fbId,
                state = pState
            });
        }

        internal void RegisterChallengeSent(string fbId, string playfabId)
        {
            SetStateByPlayerId(fbId, playfabId, ChallengeState.CHALLENGING);
        }
        internal void Clear()
        {
            m_data.Clear();
        }

        internal int GetNumRequests()
        {
            return m_data.Count;
        }

        internal ChallengeRecord GetRequest(int i)
        {
            return m_data[i];
        }

        internal void UpdatePlayfabIds(List<FriendInfo> m_friends)
        {
            // Fills each record's PlayFab id from the friend with the same Facebook id; the
            // parameter hides the static field of the same name.
            for (int i = 0; i < m_data.Count; i++)
            {
                for (int j = 0; j < m_friends.Count; j++)
                {
                    if (m_friends[j].FacebookInfo != null && m_friends[j].FacebookInfo.FacebookId == m_data[i].facebookId)
                    {
                        m_data[i].playfabId = m_friends[j].FriendPlayFabId;
                    }
                }
            }
        }
    }

    /// <summary>
    /// An IGraphResult whose values come from plain public fields, so a result can be built by
    /// hand.
    /// </summary>
    public class HaxIGraphResult : IGraphResult
    {
        public List<object> m_list = new List<object>();
        private Texture2D m_tex;
        public bool m_cancelled;
        public string m_error;
        public string m_rawResult;
        public IDictionary<string, object> m_resultDic;

        public IList<object> ResultList
        {
            get
            {
                return m_list;
            }
        }

        public Texture2D Texture
        {
            get
            {
                return m_tex;
            }
        }

        public bool Cancelled
        {
            get
            {
                return m_cancelled;
            }
        }

        public string Error
        {
            get
            {
                return m_error;
            }
        }

        public string RawResult
        {
            get
            {
                return m_rawResult;
            }
        }

        public IDictionary<string, object> ResultDictionary
        {
            get
            {
                return m_resultDic;
            }
        }
    }
    [Serializable]
    public class FacebookChallengesReceived
    {
        [Serializable]
        public class Request
        {
            [Serializable]
            public class Application
            {
                public string id;
            }
            public Application application;
            public string data;

            [Serializable]
            public class Person
            {
                public string name;
                public string id;
            }

            public Person from;
            public string message;
            public Person to;
            public string id;
            public DateTime created_time;

            [NonSerialized]
            public bool m_deleted;
        }

        public List<Request> data = new List<Request>();

        internal void RegisterDeleted(string m_currentDeletingRequest)
        {
            // Marks every request with that id, not just the first.
            for (int i = 0; i < data.Count; i++)
            {
                if (data[i].id == m_currentDeletingRequest)
                {
                    data[i].m_deleted = true;
                }
            }
        }

        public Request GetNextUndeleted()
        {
            for (int i = 0; i < data.Count; i++)
            {
                if (!data[i].m_deleted)
                {
                    return data[i];
                }
            }
            return null;
        }

        public void StartDeletingRequests()
        {
            // Deletes the requests one at a time: a deletion starts only when none is in flight,
            // and each successful callback marks the request and starts the next, so the chain
            // walks data in list order.
            Request request = GetNextUndeleted();
            if (request.NotNull() && m_currentDeletingRequest.IsNull())
            {
                string tmpurl = string.Format("https://graph.facebook.com/{0}?access_token={1}", request.id, AccessToken.CurrentAccessToken.TokenString);
                FB.API(tmpurl, HttpMethod.DELETE, OnDeleteRequest);
                m_currentDeletingRequest = request.id;
            }
        }

        private string m_currentDeletingRequest;
        private void OnDeleteRequest(IGraphResult result)
        {
            if (result.Error == null && !result.Cancelled)
            {
                if (m_currentDeletingRequest != null)
                {
                    RegisterDeleted(m_currentDeletingRequest);
                    m_currentDeletingRequest = null;
                    StartDeletingRequests();
                }
            }
        }
    }

    public Action OnGotNewFacebookRequestsCallback = () => { };

    [Serializable]
    public class InventorySync
    {
        [Serializable]
        public class Item
        {
            public string id;
            public Dictionary<string, string> customData;
        }
        public List<Item> newItems = new List<Item>();

        internal bool HasItems()
        {
            return newItems != null && newItems.Count > 0;
        }
    }

    [Serializable]
    public class CloudGiftInfo
    {
        public string description;
        public string[] items;
        private const string DESCRIPTION_FORMAT = "{0} \n {1}";
        public Dictionary<string, int> balances = new Dictionary<string, int>();

        internal string GetDescription()
        {
            // Joins the description and the item summary with a newline.
            return string.Format(DESCRIPTION_FORMAT, description, GetItemsDescription());
        }

        private string GetItemsDescription()
        {
            // Balances come first as "<display name> x <amount>", skipping zero amounts and codes
            // with no display name; item names follow on a new line when any balance was listed.
            // From the sixth item on, "..." is appended after each name.
            string itemsDescription = string.Empty;
            bool hasBalances = false;
            if (balances != null && balances.Keys.Count > 0)
            {
                int index = 0;
                foreach (var balance in balances)
                {
                    if (index > 0)
                    {
                        itemsDescription += ", ";
                    }
                    if (balance.Value > 0)
                    {
                        string displayName = CurrencyCodes.GetDisplayString(balance.Key);
                        if (displayName.NotNullOrEmpty())
                        {
                            hasBalances = true;
                            itemsDescription += string.Format("{0} x {1}", displayName, balance.Value);
                        }
                    }
                    index++;
                }
            }
            if (items != null && items.Length > 0)
            {
                if (hasBalances)
                {
                    itemsDescription += "\n";
                }
                for (int i = 0; i < items.Length; i++)
                {
                    if (i > 0)
                    {
                        itemsDescription += ", ";
                    }
                    // Names come from the cloud inventory cached in this class, so items the
                    // player does not own are left out.
                    ItemInstance item = Game.Backend.FindItemById(items[i]);
                    if (item.NotNull())
                    {
                        itemsDescription += StringTable.Localise(item.DisplayName);
                    }
                    if (i >= 5)
                    {
                        itemsDescription += "...";
                    }
                }
            }
            return itemsDescription;
        }
    }

    [NonSerialized]
    private FacebookChallengesReceived m_facebookChallengesIncoming;
    public FacebookChallengesNew FacebookChallenges { get { return m_facebookChallengesNew; } }
    private FacebookChallengesNew m_facebookChallengesNew = new FacebookChallengesNew();

    /// <summary>
    /// Seconds spent disconnected, counted up in UpdateBackend.
    /// </summary>
    private float m_reconnectTimer;

    private const string FACEBOOK_APP_URI = "https://fb.me/YOUR_APP_LINK_ID";
    private const string BANNER_URL = "https://news.example/images/FacebookInviteBanner.jpg";

    private string m_deepLink;

    #region Facebook_Request_Fetch_API
    internal void FetchFacebookRequests()
    {
        // Needs both a PlayFab session and a logged-in Facebook SDK user.
        if (IsLoggedInAndOnFacebook())
        {
            Debug.Log("BackendManager: FetchFacebookRequests");
            string tmpurl = string.Format("https://graph.facebook.com/me/apprequests?access_token={0}", AccessToken.CurrentAccessToken.TokenString);
            FB.API(tmpurl, HttpMethod.GET, OnFetchRequests);
        }
    }

    internal void FacebookFetchRequest(string requestId, FacebookDelegate<IGraphResult> callback)
    {
        // The caller's callback receives the raw Graph result for the single request.
        string tmpurl = string.Format("https://graph.facebook.com/{0}?access_token={1}", requestId, AccessToken.CurrentAccessToken.TokenString);
        FB.API(tmpurl, HttpMethod.GET, callback);
    }

    private void OnFetchRequests(IGraphResult result)
    {
        // On success the response is merged into the challenge records, mapped to PlayFab ids with
        // the current friend list and announced, and then the fetched requests are deleted one by
        // one.
        if (result.Error == null && !result.Cancelled)
        {
            try
            {
                m_facebookChallengesIncoming = JsonUtility.FromJson<FacebookChallengesReceived>(result.RawResult);
            }
            catch
            {
            }
            if (m_facebookChallengesIncoming.NotNull())
            {
                m_facebookChallengesNew.AddFetchedRequests(m_facebookChallengesIncoming);
                m_facebookChallengesNew.UpdatePlayfabIds(m_friends);
                OnGotNewFacebookRequestsCallback();

                m_facebookChallengesIncoming.StartDeletingRequests();
            }
        }
    }
    #endregion

    private void OnFacebookDeepLinkCallback(IAppLinkResult result)
    {
        // The raw app link result is stored, and DelayedDeepLinkLog is scheduled 3 seconds later.
        m_deepLink = result.RawResult;
        LeanTween.delayedCall(3.0f, DelayedDeepLinkLog);
    }
    private void DelayedDeepLinkLog()
    {
    }

    internal string GetFriendIdFromFacebookId(string fbId)
    {
        // First friend with that Facebook id, or null.
        for (int i = 0; i < m_friends.Count; i++)
        {
            if (m_friends[i].FacebookInfo != null && m_friends[i].FacebookInfo.FacebookId == fbId)
            {
                return m_friends[i].FriendPlayFabId;
            }
        }
        return null;
    }

    internal void FacebookClearChallenges()
    {
        m_facebookChallengesNew.Clear();
    }

    /// <summary>
    /// In Unity on app return, unlike iOS, Update is not called for ~3 seconds if user is restoring app from bg (turning back on after pausing game)
    /// </summary>
    internal void OnReturnToApp()
    {
        // Without a stored fetch time the last fetch counts as now, so no refresh is triggered.
        DateTime now = GetNow();
        DateTime lastTitleDataFetch = now;
        string ts = Game.Save.GetStringValue(GameSave.KeyString.LAST_TITLE_DATA_FETCH);
        if (ts.NotNullOrEmpty())
        {
            lastTitleDataFetch = DateTime.Parse(ts);
        }

        // More than 20 hours after the last login a new login runs, which fetches title data
        // itself, and the method returns. Otherwise title data is refreshed when the last fetch is
        // over 60 minutes old; for example, a return after 90 minutes with a login 3 hours earlier
        // refreshes only.
        if (HasLoggedInBefore() && IsConnected() && !IsConnecting() && m_lastLoginTime != null)
        {
            DateTime now2 = GetNow();
            TimeSpan timeSinceLastLogin = now2.ToUniversalTime() - m_lastLoginTime.Value;
            if (timeSinceLastLogin.TotalHours > 20)
            {
                ConnectToPlayfab(); //approaching 24 hours since
                return;
            }
        }
        if (!m_fetchingTitleData)
        {
            if ((GetNow() - lastTitleDataFetch).TotalMinutes > 60)
            {
                TriggerTitleDataRefresh();
            }
        }
    }

    internal Texture2D PlayerPic()
    {
        return GetFriendPic(UserId);
    }

    public void SaveFriendChallenges()
    {
        // Written only after a fetch in this session, so a reloaded but unfetched set is not
        // written back.
        if (m_facebookChallengesNew.HasFetched)
        {
            string json = JsonUtility.ToJson(m_facebookChallengesNew);
            Game.Save.SetStringValue(GameSave.KeyString.DAILY_FRIEND_CHALLENGES, json);
        }
    }

    internal void WinItem(string itemId, Dictionary<string, string> customData)
    {
        // Sent only with a session; otherwise nothing is sent and nothing is queued. The shared
        // parameter object is overwritten before each request.
        if (IsConnected())
        {
            m_winItemcloudscriptFunctionParams.itemId = itemId;
            m_winItemcloudscriptFunctionParams.customData = customData;
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
            {
                FunctionName = "WinItem",
                RevisionSelection = GetCloudRevisionOption(),
                FunctionParameter = m_winItemcloudscriptFunctionParams
            }, OnUnlockItemCallback, OnApiCallError);
        }
    }

    private void OnUnlockItemCallback(ExecuteCloudScriptResult result)
    {
        Debug.Log("BackendManager: OnUnlockItemCallback \n" + JsonWrapper.SerializeObject(result));
    }

    private void SyncLocalInventory(InventorySync inventoryDelta)
    {
        // Sends only when connected and the delta holds items; the InventorySync object itself is
        // the script parameter.
        if (IsConnected() && inventoryDelta.NotNull() && inventoryDelta.HasItems())
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
            {
                FunctionName = "SyncInventory",
                RevisionSelection = GetCloudRevisionOption(),
                FunctionParameter = inventoryDelta
            }, OnSyncLocalInventory, OnApiCallError);
        }
    }

    private void OnSyncLocalInventory(ExecuteCloudScriptResult result)
    {
        Debug.Log("BackendManager: OnSyncLocalInventory \n" + JsonWrapper.SerializeObject(result));
    }
    #region RESTORE

    public bool HasHadRestorePrompt()
    {
        // Any stored value above zero counts as having been prompted.
        return Game.Save.GetIntValue(GameSave.KeyInt.HAS_HAD_RESTORE_PROMPT) > 0;
    }

    internal void DoFirstLoginWithFacebook()
    {
        // BUTTON_0 starts the Facebook login and BUTTON_1 creates a new custom-id account; the
        // message includes the number of unlocked characters.
        Game.UI.Dialog.ShowDialog("GAME/CLOUD_ACCOUNT_LOGIN_TITLE", StringTable.LocaliseWithInsertions("GAME/CLOUD_ACCOUNT_FB_LOGIN_MSG", Game.Inventory.NumUnlockedCharacters()),
            delegate (UIDialog.ButtonPressed button)
            {
                if (button == UIDialog.ButtonPressed.BUTTON_0)
                {
                    InternalFacebookLogin();
                }
                else if (button == UIDialog.ButtonPressed.BUTTON_1)
                {
                    PlayfabLoginCustom(null);
                }
            }, "GAME/FACEBOOK_LINK", "GAME/CLOUD_ACCOUNT_LOGIN_NO", null, UIDialog.LocaliseFlags.TITLE | UIDialog.LocaliseFlags.BUTTONS, false, UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyFriendly));
    }

    internal void DoFirstLoginWithoutFacebook()
    {
        PlayfabLoginCustom(null);
    }
    
    internal void DoFirstLogin()
    {
        // The first login always goes through the Facebook prompt.
        DoFirstLoginWithFacebook();
    }    
    
    internal bool TriggerAutomaticRestore()
    {
        // Runs only when never prompted, cloud records exist, no account is stored and no
        // connection is up or starting. The prompt flag is set at once, so only one automatic
        // attempt is made, and true is returned even if DoRestore found nothing to show.
        if (!HasHadRestorePrompt() && m_cloudAccountRecords.NotNull() && m_cloudAccountRecords.HasAccounts() && !HasLoggedInBefore() && !IsConnectedOrConnecting())
        {
            DoRestore(0);
            Game.Save.SetIntValue(GameSave.KeyInt.HAS_HAD_RESTORE_PROMPT, 1);
            return true;
        }
        return false;
    }


    private bool DoRestore(int offset)
    {
        CloudAccountRecords.AccountRecord selected = null;
        bool canOfferMore = false;
        // Picks the first record from offset whose PlayFab id differs from the current account,
        // and sets canOfferMore if another such record follows. Example: records [current, B, C]
        // at offset 0 select B at index 1 with "More" shown; More calls DoRestore(2), which
        // selects C.
        if (m_cloudAccountRecords.NotNull() && m_cloudAccountRecords.HasAccounts() && offset < m_cloudAccountRecords.records.Count)
        {
            for (int i = offset; i < m_cloudAccountRecords.records.Count; i++)
            {
                CloudAccountRecords.AccountRecord record = m_cloudAccountRecords.records[i];
                if (m_currentAccount.IsNull() || m_currentAccount.GetPlayfabId() != (record.GetPlayfabId()))
                {
                    if (selected.IsNull())
                    {
                        selected = record;
                        offset = i;
                    }
                    else
                    {
                        canOfferMore = true;
                    }
                }
            }
        }
        if (selected.NotNull() && selected.IsValidForRestore())
        {
            Game.UI.Dialog.ShowDialog("GAME/CLOUD_ACCOUNT_RESTORE_TITLE", StringTable.LocaliseWithInsertions("GAME/CLOUD_ACCOUNT_RESTORE_MSG", selected.GetKongs(), selected.GetCoins()),
                delegate (UIDialog.ButtonPressed button)
                {
                    if (button == UIDialog.ButtonPressed.BUTTON_0)
                    {
                        // The link is removed so InternalConnectToPlayfab takes the custom-id
                        // route for the chosen record; the UI stays blocked until Connecting ends.
                        selected.UnLinkFacebook();
                        m_shouldBlockUI = true;
                        InternalConnectToPlayfab(selected);
                        Game.Save.SetIntValue(GameSave.KeyInt.HAS_HAD_RESTORE_PROMPT, 1);
                    }
                    else if (button == UIDialog.ButtonPressed.BUTTON_2)
                    {
                        DoRestore(offset + 1);
                    }
                }, "GAME/CLOUD_ACCOUNT_LOGIN_RESTORE", "GAME/CANCEL", canOfferMore ? "GAME/MORE" : null, UIDialog.LocaliseFlags.TITLE | UIDialog.LocaliseFlags.BUTTONS, false, UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyCurious));
            // Returns whether a restore dialog was shown.
            return true;
        }

        return false;
    }


    private void OnCloudAccountsLoaded(CloudAccountRecords updatedAccounts)
    {
        // Merges the cloud list with the local one, passing the current account, uploads when the
        // merge says so, then tries the automatic restore.
        m_cloudAccountRecords.Merge(updatedAccounts, m_currentAccount);
        if (m_cloudAccountRecords.NeedsUpload())
        {
            UpdateCloudAccounts();
        }
        TriggerAutomaticRestore();
    }

    internal bool HasLoggedInBefore()
    {
        // Also true for the temporary record made when migrating old saved ids.
        return m_currentAccount != null;
    }

    internal bool IsTimeForFirstLoginPrompt()
    {
        // The first-login prompt needs no open dialog, no stored account, no connection or
        // attempt, at least four unlocked non-premium characters, and a network connection.
        if (!Game.UI.Dialog.IsShowingDialog() && !HasLoggedInBefore() && !IsConnected() && !IsConnecting() && HasPassedNoLoginPeriod() && Game.IsOnline())
        {
            return true;
        }
        return false;
    }

    private bool HasPassedNoLoginPeriod()
    {
        // Four or more non-premium unlocked characters.
        return Game.Inventory.GetNumUnlockedNonPremium() >= 4;
    }

    internal void TriggerManualRestore()
    {
        // Ignored while connecting; offline, or with no record to offer, the player sees a "none
        // found" dialog.
        if (!IsConnecting())
        {
            if (!Game.IsOnline() || !DoRestore(0))
            {
                Game.UI.Dialog.ShowDialogOk("GAME/SORRY", "GAME/CLOUD_ACCOUNT_NONE_FOUND", null, UIDialog.LocaliseFlags.ALL, UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyHurt));
            }
        }
    }

    #endregion

    /// <summary>
    /// Returns localised string at req index
    /// "eng", "Engl", "ita", "Ita"
    /// </summary>
    public static string LocaliseFromArray(string[] localised, bool ignoreRTLFix = false)
    {
        // Reads the array as code/text pairs. Example: ["eng", "Hello", "ita", "Ciao"] with
        // language code "ita" gives "Ciao". With no match the first text, localised[1], is
        // returned; a trailing odd element is ignored, and fewer than two elements give an empty
        // string.
        if (localised != null && localised.Length >= 2)
        {
            string currentLoc = StringTable.GetLanguageCode();
            for (int i = 0; i + 1 < localised.Length; i += 2)
            {
                if (currentLoc.CompareCaseInsensitive(localised[i])) //e.g. Eng, Jpn, Ita
                {
                    // The right-to-left check comes first, so the Persian branch runs only when
                    // that flag is false or ignoreRTLFix is set; Persian text then goes through
                    // Fa.faConvert unless ignoreRTLFix is set.
                    if (LocalizationManager.IsRight2Left && !ignoreRTLFix)
                    {
                        return LocalizationManager.ApplyRTLfix(NativeUtils.ReplaceNewLineInString(localised[i + 1]));
                    }
                    else if (currentLoc == "fa" || LocalizationManager.CurrentLanguage == "Persian")
                    {
                        if (!ignoreRTLFix)
                        {
                            return Fa.faConvert(NativeUtils.ReplaceNewLineInString(localised[i + 1]));
                        }
                        else
                        {
                            return localised[i + 1];
                        }
                    }
                    else
                    {
                        return localised[i + 1];
                    }
                }
            }
            return localised[1];
        }
        return String.Empty;
    }

    internal void ReportPurchaseTier(int tier)
    {
        if (IsConnected())
        {
            // Sent only with a session; the payload is the common parameters plus the tier.
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
            {
                FunctionName = "ReportPurchaseTier",
                RevisionSelection = GetCloudRevisionOption(),
                FunctionParameter = new { language = Game.Backend.GetCloudscriptFunctionParams().language, sku = Game.Backend.GetCloudscriptFunctionParams().sku,
                                          staging = Game.Backend.GetCloudscriptFunctionParams().staging, version = Game.Backend.GetCloudscriptFunctionParams().version,
                                          tier = tier }
            }, OnReportPurchaseTier, OnApiCallError);
        }
    }

    private void OnReportPurchaseTier(ExecuteCloudScriptResult result)
    {
    }

    [Serializable]
    public class TransactionResult
    {            
        public string VirtualCurrency; //VC code
        public int BalanceChange; //incr/decr
        public int Balance; //total aftewards
    }

    [Serializable]
    public class SyncTransactionsResult
    {
        public TransactionResult[] transactions;
    }
    internal void SyncTransactions(Dictionary<string, ServerCurrency> currencies, Action<SyncTransactionsResult> OnComplete)
    {
        // OnComplete runs once on every path: null when offline, when a sync is already running,
        // on a request error or when the reply cannot be parsed.
        if (!IsConnected())
        {
            OnComplete(null);
            return;
        }

        if (ServerCurrency.IsSyncing)
        {
            Debug.LogError("Check IsSyncingTransactions before calling SyncTransactions");
            OnComplete(null);
            return;
        }

        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
        request.FunctionName = CLOUDFUNCTION_SYNC_TRANSACTIONS;
        request.RevisionSelection = GetCloudRevisionOption();

        Dictionary<string, int> data = new Dictionary<string, int>();

        // Only currencies with unsynced changes are included, keyed by code, with the value
        // returned by OnBalanceSyncRequest, which is called before the request is sent.
        foreach (var currency in currencies.Values)
        {
            if (currency.HasUnsynced())
            {
                data[currency.Code] = currency.OnBalanceSyncRequest();
            }
        }
        var scriptParams = Game.Backend.GetCloudscriptFunctionParams();
        request.FunctionParameter = new { language = scriptParams.language, sku = scriptParams.sku, staging = scriptParams.staging, version = scriptParams.version, transactions = data };

        // Stays true until the reply or the error arrives, and every later call is refused until
        // then.
        ServerCurrency.IsSyncing = true;

        PlayFabClientAPI.ExecuteCloudScript(request,
            delegate (ExecuteCloudScriptResult result)
            {
                Debug.Log(result.ToString());
                SyncTransactionsResult syncResult = null;
                try
                {
                    JsonObject jsonResult = result.FunctionResult as JsonObject;
                    string val;
                    // The script's reply holds a JSON string under "result" that is parsed into
                    // SyncTransactionsResult; any failure leaves syncResult null.
                    if (ExtensionsPlayFab.TryGetValue(jsonResult, KEY_RESULT, out val))
                    {
                        syncResult = JsonUtility.FromJson<BackendManager.SyncTransactionsResult>(val);
                    }
                }
                catch
                {
                }

                ServerCurrency.IsSyncing = false;
                OnComplete(syncResult);

            },
            delegate (PlayFabError error)
            {
                ServerCurrency.IsSyncing = false;
                OnComplete(null);
            });
    }

    private const string CLOUDFUNCTION_SYNC_TRANSACTIONS = "SyncTransactions";
    private const string KEY_RESULT = "result";

    internal PlayFab.ClientModels.ItemInstance FindItemById(string itemId)
    {
        // Linear search of the cached cloud inventory for the first matching item id; null before
        // any inventory has loaded.
        if (m_inventory != null)
        {
            for (int i = 0; i < m_inventory.Count; i++)
            {
                if (m_inventory[i].ItemId == itemId)
                {
                    return m_inventory[i];
                }
            }
        }
        return null;
    }

    internal void ReportLuckySling(int totalSlings)
    {
        // Sent only with a session, with the total under the "lsl" parameter.
        if (IsConnected())
        {
            PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
            request.FunctionName = "ReportLuckySling";
            request.RevisionSelection = GetCloudRevisionOption();

            var scriptParams = Game.Backend.GetCloudscriptFunctionParams();
            request.FunctionParameter = new { language = scriptParams.language, sku = scriptParams.sku, staging = scriptParams.staging, version = scriptParams.version, lsl = totalSlings };

            PlayFabClientAPI.ExecuteCloudScript(request,
                delegate (ExecuteCloudScriptResult result)
                {
                },
                OnApiCallError);
        }
    }

    internal void DebugPrintCloudAccounts()
    {
        if (m_cloudAccountRecords.NotNull())
        {
            Debug.Log(JsonUtility.ToJson(m_cloudAccountRecords));
        }
        if (m_currentAccount.NotNull())
        {
            Debug.Log(JsonUtility.ToJson(m_currentAccount));
        }
    }

    internal void WinItemsMultiple(InventorySync syncItems)
    {
        // Goes through SyncLocalInventory, so nothing is sent offline or for an empty set.
        SyncLocalInventory(syncItems);
    }

    internal void SyncNetworkTime(DateTime networkTime)
    {
        Game.Offers.SyncNetworkTime(networkTime);

        DateTime localTime = DateTime.Now.ToUniversalTime();
        {
            // Offset = server UTC minus device UTC, truncated to whole seconds; for example,
            // server 12:00:30 against device 12:00:00 gives 30. It is saved so the next Init
            // starts with it.
            TimeSpan diff = networkTime - localTime;
            m_networkTimeOffset = (int)diff.TotalSeconds;
            Game.Save.SetIntValue(GameSave.KeyInt.BACKEND_TIME_OFFSET, m_networkTimeOffset);
        }
    }

    public DateTime GetNow()
    {
        // Still device-local time, shifted by the offset; callers convert to UTC before comparing
        // with PlayFab times.
        return DateTime.Now.AddSeconds(m_networkTimeOffset);
    }

    private static bool m_debugLog = false;
}
