// Stand-in for Prime31's Google Play Game Services plug-in (PlayGameServices, GPGManager and the GPG* records).
// Sign-in starts signed out and an authenticate fails (cancelled) unless a test's own call (TestSignIn) has
// put a player's account on the device; then the game's authenticate signs that player in. Scores and snapshots
// are kept in memory for the run; a snapshot load answers with what was saved; scores load from what was submitted.
// Answers come through GPGManager's events on a later frame. Achievements, events and native screens are accepted;
// nothing is shown.
using System;
using System.Collections.Generic;
using Stubs;

namespace Prime31
{
	public enum GPGLeaderboardTimeScope
	{
		Today = 1,
		Week = 2,
		AllTime = 3
	}

	public enum GPGSnapshotConflictPolicy
	{
		LAST_KNOWN_GOOD
	}

	public class GPGPlayerInfo
	{
		public string playerId;
		public string name;
	}

	public class GPGScore
	{
		public long rank;
		public string playerId;
		public string displayName;
		public long value;
	}

	public class GPGSnapshotMetadata
	{
		public string name;
		/// Milliseconds since 1970 (UTC) of the last save.
		public double lastModifiedTimestamp;
	}

	public class GPGSnapshot
	{
		public GPGSnapshotMetadata metadata;
		public byte[] snapshotData;
	}

	public static class GPGManager
	{
		public static event Action<string> authenticationSucceededEvent;
		public static event Action<string> authenticationFailedEvent;
		public static event Action<List<GPGScore>> loadScoresSucceededEvent;
		public static event Action<string, string> loadScoresFailedEvent;
		public static event Action<string, Dictionary<string, object>> submitScoreSucceededEvent;
		public static event Action<GPGSnapshot> loadSnapshotSucceededEvent;
		public static event Action<string> loadSnapshotFailedEvent;
		public static event Action saveSnapshotSucceededEvent;
		public static event Action<string> saveSnapshotFailedEvent;

		internal static void AuthenticationSucceeded(string playerId) { if (authenticationSucceededEvent != null) authenticationSucceededEvent(playerId); }
		internal static void AuthenticationFailed(string error) { if (authenticationFailedEvent != null) authenticationFailedEvent(error); }
		internal static void LoadScoresSucceeded(List<GPGScore> scores) { if (loadScoresSucceededEvent != null) loadScoresSucceededEvent(scores); }
		internal static void LoadScoresFailed(string leaderboardId, string error) { if (loadScoresFailedEvent != null) loadScoresFailedEvent(leaderboardId, error); }
		internal static void SubmitScoreSucceeded(string leaderboardId, Dictionary<string, object> report) { if (submitScoreSucceededEvent != null) submitScoreSucceededEvent(leaderboardId, report); }
		internal static void LoadSnapshotSucceeded(GPGSnapshot snapshot) { if (loadSnapshotSucceededEvent != null) loadSnapshotSucceededEvent(snapshot); }
		internal static void LoadSnapshotFailed(string error) { if (loadSnapshotFailedEvent != null) loadSnapshotFailedEvent(error); }
		internal static void SaveSnapshotSucceeded() { if (saveSnapshotSucceededEvent != null) saveSnapshotSucceededEvent(); }
		internal static void SaveSnapshotFailed(string error) { if (saveSnapshotFailedEvent != null) saveSnapshotFailedEvent(error); }
	}

	public static class PlayGameServices
	{
		/// The best score submitted to each leaderboard, by leaderboard id.
		public static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();
		/// Saved snapshots, by name.
		public static readonly Dictionary<string, GPGSnapshot> Snapshots = new Dictionary<string, GPGSnapshot>();

		private static GPGPlayerInfo s_account;
		private static bool s_signedIn;

		/// A test's own call: a Google account with this player is on the device; the game's next authenticate signs it in.
		public static void TestSignIn(string playerId, string name)
		{
			s_account = new GPGPlayerInfo { playerId = playerId, name = name };
		}

		/// Back to the start: no account, signed out, nothing recorded.
		public static void TestReset()
		{
			s_account = null;
			s_signedIn = false;
			Scores.Clear();
			Snapshots.Clear();
		}

		public static void authenticate()
		{
			Later.Call(() =>
			{
				if (s_account == null)
				{
					GPGManager.AuthenticationFailed("sign-in cancelled (activityResultCode:CANCELED)");
				}
				else
				{
					s_signedIn = true;
					GPGManager.AuthenticationSucceeded(s_account.playerId);
				}
			});
		}

		public static bool isSignedIn()
		{
			return s_signedIn;
		}

		public static void signOut()
		{
			s_signedIn = false;
		}

		public static GPGPlayerInfo getLocalPlayerInfo()
		{
			return s_signedIn ? s_account : null;
		}

		public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
		{
		}

		public static void incrementEvent(string eventId, int steps)
		{
		}

		public static void showAchievements()
		{
		}

		public static void showLeaderboards()
		{
		}

		public static void showLeaderboard(string leaderboardId)
		{
		}

		public static void showQuestList()
		{
		}

		public static void submitScore(string leaderboardId, long score, string scoreTag)
		{
			if (!s_signedIn)
			{
				return;
			}
			long best;
			if (!Scores.TryGetValue(leaderboardId, out best) || score > best)
			{
				Scores[leaderboardId] = score;
			}
			Dictionary<string, object> report = new Dictionary<string, object> { { "leaderboardId", leaderboardId }, { "score", score } };
			Later.Call(() => GPGManager.SubmitScoreSucceeded(leaderboardId, report));
		}

		public static void loadScoresForLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope, bool isSocial, bool personalWindow)
		{
			Later.Call(() =>
			{
				long best;
				if (!s_signedIn)
				{
					GPGManager.LoadScoresFailed(leaderboardId, "not signed in");
				}
				else if (Scores.TryGetValue(leaderboardId, out best))
				{
					GPGManager.LoadScoresSucceeded(new List<GPGScore> { new GPGScore { rank = 1, playerId = s_account.playerId, displayName = s_account.name, value = best } });
				}
				else
				{
					GPGManager.LoadScoresSucceeded(new List<GPGScore>());
				}
			});
		}

		public static void saveSnapshot(string snapshotName, bool createIfMissing, byte[] data, string description, GPGSnapshotConflictPolicy conflictPolicy, long playedTimeMillis, long progressValue)
		{
			Later.Call(() =>
			{
				if (!s_signedIn)
				{
					GPGManager.SaveSnapshotFailed("not signed in");
				}
				else if (!createIfMissing && !Snapshots.ContainsKey(snapshotName))
				{
					GPGManager.SaveSnapshotFailed("no snapshot named " + snapshotName);
				}
				else
				{
					GPGSnapshotMetadata metadata = new GPGSnapshotMetadata { name = snapshotName, lastModifiedTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
					Snapshots[snapshotName] = new GPGSnapshot { metadata = metadata, snapshotData = (byte[])data.Clone() };
					GPGManager.SaveSnapshotSucceeded();
				}
			});
		}

		public static void loadSnapshot(string snapshotName)
		{
			Later.Call(() =>
			{
				GPGSnapshot snapshot;
				if (!s_signedIn)
				{
					GPGManager.LoadSnapshotFailed("not signed in");
				}
				else if (Snapshots.TryGetValue(snapshotName, out snapshot))
				{
					GPGManager.LoadSnapshotSucceeded(snapshot);
				}
				else
				{
					GPGManager.LoadSnapshotFailed("no snapshot named " + snapshotName);
				}
			});
		}
	}
}
