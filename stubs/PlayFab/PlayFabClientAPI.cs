// Stand-in for the PlayFab client SDK (PlayFabClientAPI): the game's server and sign-in, kept in memory for the run.
// No network. Each request answers through its callbacks on a later frame. Logins answer with an id made from
// the request; statistics and leaderboards hold what was submitted; user data, inventory, currencies, friends
// and title data hold what the host or a test put in PlayFabServer. Cloud scripts: "PostScore" records the
// score when it betters the kept one (the lowest where PlayFabServer.LowestIsBest says so, else the highest),
// "FetchTitleData" answers with PlayFabServer.TitleData when the host put some there; every other call
// (and FetchTitleData with no title data) answers with an error, which the game handles.
using System;
using System.Collections.Generic;
using System.Text.Json;
using PlayFab.ClientModels;
using PlayFab.Json;
using Stubs;

namespace PlayFab
{
	public static class PlayFabSettings
	{
		public static string TitleId;
	}

	public static class PlayFabClientAPI
	{
		public static bool IsClientLoggedIn()
		{
			return PlayFabServer.s_session != null;
		}

		/// <summary>
		/// The request's TitleId is ignored, and PlayFabSettings.TitleId is never read. The PlayFab
		/// SDK fills TitleId from the settings and throws when neither one is set.
		/// </summary>
		public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
		{
			Answer(resultCallback, errorCallback, customData, () =>
			{
				if (string.IsNullOrEmpty(request.CustomId))
				{
					throw new PlayFabException(PlayFabErrorCode.InvalidParams, "CustomId missing");
				}
				PlayFabServer.Account account = PlayFabServer.FindAccount(a => a.CustomId == request.CustomId);
				bool created = false;
				if (account == null)
				{
					if (!request.CreateAccount)
					{
						throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "no account for this custom id");
					}
					account = PlayFabServer.CreateAccount("custom:" + request.CustomId);
					account.CustomId = request.CustomId;
					created = true;
				}
				return Login(account, created, request.InfoRequestParameters);
			});
		}

		public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
		{
			Answer(resultCallback, errorCallback, customData, () =>
			{
				string facebookId = FacebookUser(request.AccessToken);
				PlayFabServer.Account account = PlayFabServer.FindAccount(a => a.FacebookId == facebookId);
				bool created = false;
				if (account == null)
				{
					if (!request.CreateAccount)
					{
						throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "no account linked to this Facebook user");
					}
					account = PlayFabServer.CreateAccount("facebook:" + facebookId);
					account.FacebookId = facebookId;
					created = true;
				}
				account.FacebookName = Facebook.Unity.FB.NameOfUser(facebookId);
				return Login(account, created, request.InfoRequestParameters);
			});
		}

		public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
		{
			Answer(resultCallback, errorCallback, customData, () =>
			{
				PlayFabServer.Account account = Session();
				string facebookId = FacebookUser(request.AccessToken);
				PlayFabServer.Account owner = PlayFabServer.FindAccount(a => a.FacebookId == facebookId);
				if (owner != null && owner != account)
				{
					throw new PlayFabException(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "this Facebook user is linked to another account");
				}
				if (account.FacebookId != null && account.FacebookId != facebookId)
				{
					throw new PlayFabException(PlayFabErrorCode.AccountAlreadyLinked, "this account is linked to another Facebook user");
				}
				account.FacebookId = facebookId;
				account.FacebookName = Facebook.Unity.FB.NameOfUser(facebookId);
				return new LinkFacebookAccountResult();
			});
		}

		public static void LinkCustomID(LinkCustomIDRequest request, Action<LinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
		{
			Answer(resultCallback, errorCallback, customData, () =>
			{
				PlayFabServer.Account account = Session();
				PlayFabServer.Account owner = PlayFabServer.FindAccount(a => a.CustomId == request.CustomId);
				if (owner != null && owner != account)
				{
					throw new PlayFabException(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "this custom id is linked to another account");
				}
				if (account.CustomId != null && account.CustomId != request.CustomId)
				{
					throw new PlayFabException(PlayFabErrorCode.AccountAlreadyLinked, "this account is linked to another custom id");
				}
				account.CustomId = request.CustomId;
				return new LinkCustomIDResult();
			});
		}

		/// <summary>
		/// IncludeSteamFriends is ignored. No account here holds a Steam link, so no Steam friends
		/// are ever returned, unlike the PlayFab SDK.
		/// </summary>
		public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
		{
			Answer(resultCallback, errorCallback, customData, () =>
			{
				GetFriendsListResult result = new GetFriendsListResult { Friends = new List<FriendInfo>() };
				foreach (string id in Session().Friends)
				{
					PlayFabServer.Account friend = PlayFabServer.GetAccount(id);
					if (friend != null && (friend.FacebookId == null || request.IncludeFacebookFriends))
					{
						result.Friends.Add(new FriendInfo { FriendPlayFabId = friend.PlayFabId, FacebookInfo = FacebookInfo(friend) });
					}
				}
				return result;
			});
		}

		public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
		{
			Answer(resultCallback, errorCallback, customData, () =>
			{
				Session();
				return Board(PlayFabServer.s_accounts, request.StatisticName, request.MaxResultsCount);
			});
		}

		public static void GetFriendLeaderboard(GetFriendLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
		{
			Answer(resultCallback, errorCallback, customData, () =>
			{
				PlayFabServer.Account me = Session();
				List<PlayFabServer.Account> players = new List<PlayFabServer.Account> { me };
				foreach (string id in me.Friends)
				{
					PlayFabServer.Account friend = PlayFabServer.GetAccount(id);
					if (friend != null)
					{
						players.Add(friend);
					}
				}
				return Board(players, request.StatisticName, request.MaxResultsCount);
			});
		}

		public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
		{
			Answer(resultCallback, errorCallback, customData, () =>
			{
				PlayFabServer.Account account = Session();
				if (request.FunctionName == "PostScore")
				{
					return new ExecuteCloudScriptResult { FunctionResult = PostScore(account, request.FunctionParameter) };
				}
				if (request.FunctionName == "FetchTitleData" && PlayFabServer.TitleData.Count > 0)
				{
					JsonObject data = new JsonObject();
					foreach (KeyValuePair<string, object> pair in PlayFabServer.TitleData)
					{
						data[pair.Key] = pair.Value;
					}
					return new ExecuteCloudScriptResult { FunctionResult = data };
				}
				throw new PlayFabException(PlayFabErrorCode.ServiceUnavailable, "cloud script '" + request.FunctionName + "' is not served by the stand-in");
			});
		}

		#region Server side of the stand-in

		private static JsonObject PostScore(PlayFabServer.Account account, object parameters)
		{
			JsonElement args = JsonSerializer.SerializeToElement(parameters, parameters.GetType(), JsonWrapper.Options);
			string board = args.GetProperty("leaderboard").GetString();
			long score = args.GetProperty("score").GetInt64();
			int old;
			bool lowest = PlayFabServer.LowestIsBest != null && PlayFabServer.LowestIsBest(board);
			bool updated = !account.Statistics.TryGetValue(board, out old) || (lowest ? score < old : score > old);
			if (updated)
			{
				account.Statistics[board] = (int)score;
			}
			JsonObject result = new JsonObject();
			result["score"] = (long)account.Statistics[board];
			result["leaderboard"] = board;
			result["updated"] = updated;
			return result;
		}

		private static GetLeaderboardResult Board(List<PlayFabServer.Account> players, string statistic, int maxResults)
		{
			List<PlayerLeaderboardEntry> entries = new List<PlayerLeaderboardEntry>();
			foreach (PlayFabServer.Account player in players)
			{
				int value;
				if (player.Statistics.TryGetValue(statistic, out value))
				{
					entries.Add(new PlayerLeaderboardEntry { PlayFabId = player.PlayFabId, StatValue = value });
				}
			}
			entries.Sort((a, b) => b.StatValue.CompareTo(a.StatValue));
			if (maxResults > 0 && entries.Count > maxResults)
			{
				entries.RemoveRange(maxResults, entries.Count - maxResults);
			}
			return new GetLeaderboardResult { Leaderboard = entries };
		}

		private static LoginResult Login(PlayFabServer.Account account, bool created, GetPlayerCombinedInfoRequestParams info)
		{
			LoginResult result = new LoginResult { PlayFabId = account.PlayFabId, NewlyCreated = created, LastLoginTime = account.LastLogin };
			account.LastLogin = DateTime.UtcNow;
			PlayFabServer.s_session = account;
			if (info != null)
			{
				GetPlayerCombinedInfoResultPayload payload = new GetPlayerCombinedInfoResultPayload();
				if (info.GetUserAccountInfo)
				{
					payload.AccountInfo = new UserAccountInfo
					{
						PlayFabId = account.PlayFabId,
						CustomIdInfo = account.CustomId == null ? null : new UserCustomIdInfo { CustomId = account.CustomId },
						FacebookInfo = FacebookInfo(account)
					};
				}
				if (info.GetUserInventory)
				{
					payload.UserInventory = new List<ItemInstance>(account.Inventory);
				}
				if (info.GetUserVirtualCurrency)
				{
					payload.UserVirtualCurrency = new Dictionary<string, int>(account.VirtualCurrency);
				}
				if (info.GetUserData)
				{
					payload.UserData = new Dictionary<string, UserDataRecord>();
					foreach (KeyValuePair<string, string> pair in account.UserData)
					{
						if (info.UserDataKeys == null || info.UserDataKeys.Contains(pair.Key))
						{
							payload.UserData[pair.Key] = new UserDataRecord { Value = pair.Value };
						}
					}
				}
				if (info.GetPlayerStatistics)
				{
					payload.PlayerStatistics = new List<StatisticValue>();
					foreach (KeyValuePair<string, int> pair in account.Statistics)
					{
						if (info.PlayerStatisticNames == null || info.PlayerStatisticNames.Contains(pair.Key))
						{
							payload.PlayerStatistics.Add(new StatisticValue { StatisticName = pair.Key, Value = pair.Value });
						}
					}
				}
				result.InfoResultPayload = payload;
			}
			return result;
		}

		private static UserFacebookInfo FacebookInfo(PlayFabServer.Account account)
		{
			return account.FacebookId == null ? null : new UserFacebookInfo { FacebookId = account.FacebookId, FullName = account.FacebookName };
		}

		private static string FacebookUser(string accessToken)
		{
			string facebookId = Facebook.Unity.FB.UserOfToken(accessToken);
			if (facebookId == null)
			{
				throw new PlayFabException(PlayFabErrorCode.InvalidFacebookToken, "the Facebook access token is not valid");
			}
			return facebookId;
		}

		/// <summary>
		/// Without a login, a call answers NotAuthenticated through its error callback on a later
		/// frame. The PlayFab SDK instead throws a PlayFabException (NotLoggedIn) at once, before
		/// any request is sent.
		/// </summary>
		private static PlayFabServer.Account Session()
		{
			if (PlayFabServer.s_session == null)
			{
				throw new PlayFabException(PlayFabErrorCode.NotAuthenticated, "not logged in");
			}
			return PlayFabServer.s_session;
		}

		/// Works the request out and answers through a callback, on a later frame.
		private static void Answer<T>(Action<T> resultCallback, Action<PlayFabError> errorCallback, object customData, Func<T> work) where T : PlayFabResultCommon
		{
			// Every call ignores extraHeaders, which the PlayFab SDK sends as headers of the HTTP
			// request.
			Later.Call(() =>
			{
				T result = null;
				PlayFabError error = null;
				try
				{
					result = work();
					result.CustomData = customData;
				}
				catch (PlayFabException e)
				{
					error = new PlayFabError { Error = e.Code, ErrorMessage = e.Message, CustomData = customData };
				}
				if (error == null)
				{
					if (resultCallback != null)
					{
						resultCallback(result);
					}
				}
				else if (errorCallback != null)
				{
					errorCallback(error);
				}
			});
		}

		private class PlayFabException : Exception
		{
			public PlayFabErrorCode Code;
			public PlayFabException(PlayFabErrorCode code, string message) : base(message)
			{
				Code = code;
			}
		}
		#endregion
	}
}
