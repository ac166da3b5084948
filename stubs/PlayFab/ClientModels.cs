// Stand-in for the PlayFab SDK's client request and result records (PlayFab.ClientModels): plain data, only the
// fields the game and the stand-in use.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
	/// <summary>
	/// Only Live is defined here; the PlayFab SDK's CloudScriptRevisionOption also offers Latest
	/// and Specific.
	/// </summary>
	public enum CloudScriptRevisionOption
	{
		Live
	}

	public class GetPlayerCombinedInfoRequestParams
	{
		public bool GetUserAccountInfo;
		public bool GetUserInventory;
		public bool GetUserVirtualCurrency;
		public bool GetUserData;
		public List<string> UserDataKeys;
		public bool GetPlayerStatistics;
		public List<string> PlayerStatisticNames;
	}

	public class GetPlayerCombinedInfoResultPayload
	{
		public UserAccountInfo AccountInfo;
		public List<ItemInstance> UserInventory;
		public Dictionary<string, int> UserVirtualCurrency;
		public Dictionary<string, UserDataRecord> UserData;
		public List<StatisticValue> PlayerStatistics;
	}

	public class UserAccountInfo
	{
		public string PlayFabId;
		public UserCustomIdInfo CustomIdInfo;
		public UserFacebookInfo FacebookInfo;
	}

	public class UserCustomIdInfo
	{
		public string CustomId;
	}

	public class UserFacebookInfo
	{
		public string FacebookId;
		public string FullName;
	}

	public class UserDataRecord
	{
		public string Value;
	}

	public class StatisticValue
	{
		public string StatisticName;
		public int Value;
	}

	public class ItemInstance
	{
		public string ItemId;
		public string ItemClass;
		public string DisplayName;
		public Dictionary<string, string> CustomData;
	}

	public class FriendInfo
	{
		public string FriendPlayFabId;
		public UserFacebookInfo FacebookInfo;
	}

	public class PlayerLeaderboardEntry
	{
		public string PlayFabId;
		public int StatValue;
	}

	public class LoginWithCustomIDRequest
	{
		public string TitleId;
		public string CustomId;
		public bool CreateAccount;
		public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
	}

	public class LoginWithFacebookRequest
	{
		public string AccessToken;
		public bool CreateAccount;
		public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
	}

	public class LoginResult : PlayFabResultCommon
	{
		public string PlayFabId;
		public bool NewlyCreated;
		public DateTime? LastLoginTime;
		public GetPlayerCombinedInfoResultPayload InfoResultPayload;
	}

	public class LinkFacebookAccountRequest
	{
		public string AccessToken;
	}

	public class LinkFacebookAccountResult : PlayFabResultCommon
	{
	}

	public class LinkCustomIDRequest
	{
		public string CustomId;
	}

	public class LinkCustomIDResult : PlayFabResultCommon
	{
	}

	public class UnlinkCustomIDResult : PlayFabResultCommon
	{
	}

	public class GetFriendsListRequest
	{
		public bool IncludeFacebookFriends;
		public bool IncludeSteamFriends;
	}

	public class GetFriendsListResult : PlayFabResultCommon
	{
		public List<FriendInfo> Friends;
	}

	public class GetLeaderboardRequest
	{
		public string StatisticName;
		public int MaxResultsCount;
	}

	public class GetFriendLeaderboardRequest
	{
		public string StatisticName;
		public int MaxResultsCount;
	}

	public class GetLeaderboardResult : PlayFabResultCommon
	{
		public List<PlayerLeaderboardEntry> Leaderboard;
	}

	public class GetUserInventoryResult : PlayFabResultCommon
	{
		public List<ItemInstance> Inventory;
	}

	public class ExecuteCloudScriptRequest
	{
		public string FunctionName;
		public object FunctionParameter;
		public CloudScriptRevisionOption RevisionSelection;
	}

	public class ExecuteCloudScriptResult : PlayFabResultCommon
	{
		public object FunctionResult;
	}
}
