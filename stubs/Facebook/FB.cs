// Stand-in for the Facebook SDK for Unity (Facebook.Unity): sign-in and Graph/App requests, no network.
// Starts initialised and signed out. A login answers cancelled unless a test's own call (FB.TestSignIn) has put
// a user's account on the device; then it signs that user in. Graph and App requests answer with an error result
// unless signed in; signed in, a Graph request answers what a test put in FB.TestGraphAnswers for that query (else
// an error result) and an App request answers sent. Every answer comes through the callback on a later frame.
using System;
using System.Collections.Generic;
using Stubs;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET,
		DELETE
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; internal set; }
		public string UserId { get; internal set; }
	}

	public static class FB
	{
		private static string s_user;
		private static Dictionary<string, string> s_names = new Dictionary<string, string>();

		/// Graph answers a test gives, by query (as the game writes it, e.g. "/me/apprequests?...").
		public static Dictionary<string, string> TestGraphAnswers = new Dictionary<string, string>();

		public static bool IsInitialized
		{
			get { return true; }
		}

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		/// A test's own call: puts the given Facebook user's account on the device; the next login answers with it.
		public static void TestSignIn(string userId, string fullName)
		{
			s_user = userId;
			s_names[userId] = fullName;
		}

		/// A test's own call: no user any more; logins answer cancelled again.
		public static void TestReset()
		{
			s_user = null;
			AccessToken.CurrentAccessToken = null;
			TestGraphAnswers.Clear();
		}

		public static void Init(InitDelegate onInitComplete)
		{
			if (onInitComplete != null)
			{
				Later.Call(() => onInitComplete());
			}
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			Later.Call(() =>
			{
				Result result = new Result();
				if (s_user == null)
				{
					result.Cancelled = true;
					result.RawResult = "{\"cancelled\":true}";
				}
				else
				{
					AccessToken.CurrentAccessToken = TokenFor(s_user);
					result.AccessToken = AccessToken.CurrentAccessToken;
					result.RawResult = "{\"user_id\":\"" + s_user + "\",\"access_token\":\"" + result.AccessToken.TokenString + "\"}";
				}
				if (callback != null)
				{
					callback(result);
				}
			});
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			Later.Call(() =>
			{
				Result result = new Result();
				string raw;
				if (!IsLoggedIn)
				{
					result.Error = "not logged in";
				}
				else if (TestGraphAnswers.TryGetValue(query, out raw))
				{
					result.RawResult = raw;
				}
				else
				{
					result.Error = "no Graph object for " + query;
				}
				if (callback != null)
				{
					callback(result);
				}
			});
		}

		public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
		{
			Later.Call(() =>
			{
				Result result = new Result();
				if (!IsLoggedIn)
				{
					result.Error = "not logged in";
				}
				else
				{
					result.RawResult = "{\"request\":\"" + Guid.NewGuid().ToString("N") + "\",\"to\":[\"" + string.Join("\",\"", to) + "\"]}";
				}
				if (callback != null)
				{
					callback(result);
				}
			});
		}

		public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
		{
			Later.Call(() => callback(new Result { RawResult = string.Empty }));
		}

		public static class Mobile
		{
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, FacebookDelegate<IAppInviteResult> callback)
			{
				Later.Call(() => callback(new Result { Cancelled = true, Error = IsLoggedIn ? null : "not logged in" }));
			}
		}

		/// For the PlayFab stand-in: the user a token belongs to, or null.
		internal static string UserOfToken(string token)
		{
			const string PREFIX = "stub-token-";
			return token != null && token.StartsWith(PREFIX) ? token.Substring(PREFIX.Length) : null;
		}

		internal static string NameOfUser(string userId)
		{
			string name;
			return s_names.TryGetValue(userId, out name) ? name : null;
		}

		private static AccessToken TokenFor(string userId)
		{
			return new AccessToken { UserId = userId, TokenString = "stub-token-" + userId };
		}

		private class Result : IGraphResult, ILoginResult, IAppRequestResult, IAppLinkResult, IAppInviteResult
		{
			public string Error { get; set; }
			public bool Cancelled { get; set; }
			public string RawResult { get; set; }
			public AccessToken AccessToken { get; set; }
		}
	}
}
