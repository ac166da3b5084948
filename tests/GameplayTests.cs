/*
 * Boots a bare Game for the scoring, scoreboard, slow-motion and replay tests. Boot resets the
 * engine and points the save at a temporary folder. It then sets the Game as the static instance
 * by reflection, puts one FakeServices object into three of its service fields and adds a new
 * Scoreboard. FakeServices creates a FakeBoard whose rows the test loads directly, so friend
 * scores reach the Scoreboard with no platform behind them. A run is driven through Scoring's
 * InitSession, SetHeight and Submit, and its result is read back through Game.Scoreboard.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The run's score, the scoreboard, slow motion and replays, on a Game whose services are a friends' leaderboard
// held in the test.
[Collection("Engine")]
public class GameplayTests
{
	/// <summary>
	/// Rows live in a plain list. The player's row is the one whose PlayerId is "me", which matches
	/// FakeServices.PlayerId.
	/// </summary>
	class FakeBoard : GameServices.LeaderboardInternal
	{
		List<GameServices.LeaderboardBase.GameServicesLeaderboardRow> m_rows = new List<GameServices.LeaderboardBase.GameServicesLeaderboardRow>();
		public FakeBoard(GameServices parent) : base(parent) { }
		protected override GameServicesLeaderboardRow GetRowInternal(int index) { return m_rows[index]; }
		protected override int GetNumRowsInternal() { return m_rows.Count; }
		protected override int GetPlayerIndexInternal() { return m_rows.FindIndex(r => r.PlayerId == "me"); }

		/// <summary>
		/// Ranks are given by position from 1, and each display name is the id in upper case. The
		/// scoreboard test expects one Load to raise OnScoresUpdated exactly once.
		/// </summary>
		public void Load(params (string id, long score)[] rows)
		{
			m_rows.Clear();
			foreach (var r in rows)
				m_rows.Add(new GameServicesLeaderboardRow(m_rows.Count + 1, r.id, r.id.ToUpper(), r.score, null));
			BaseSetLoaded(false);
		}
	}

	class FakeServices : GameServices
	{
		public FakeBoard Board;
		public override Texture2D GetCurrentPlayerAvatar() { return null; }
		public override string Username { get { return "me"; } }
		public override string PlayerDisplayName { get { return "ME"; } }
		public override string PlayerId { get { return "me"; } }
		public override void LogIn() { }
		public override void LogOut() { }
		/// <summary>
		/// Logged out, and score submission returns false; the tests take scores only from
		/// FakeBoard rows.
		/// </summary>
		public override bool IsLoggedIn() { return false; }
		protected override bool SubmitScoreInternal(long score, string boardId, ulong playerData) { return false; }
		protected override void PlatformLoadScores(LeaderboardBase leaderboard) { }
		/// <summary>
		/// Keeps the board in Board, which the scoreboard test uses right after Boot to load rows.
		/// </summary>
		public override LeaderboardBase CreateLeaderboard() { return Board = new FakeBoard(this); }
	}

	/// <summary>
	/// Kept between calls so that Boot(keepSave: true) reopens the previous boot's folder.
	/// </summary>
	static string s_saveFolder;

	/// <summary>
	/// Writes a private instance field of Game. If the field is renamed, GetField gives null and
	/// SetValue throws a NullReferenceException.
	/// </summary>
	static void Set(object target, string field, object value)
	{
		typeof(Game).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
	}

	// A Game with its save (PlayerPrefs in a new folder), game services and scoreboard; a restart keeps the save.
	static (Game game, FakeServices services) Boot(bool keepSave = false)
	{
		Engine.Reset();
		if (!keepSave) s_saveFolder = Path.Combine(Path.GetTempPath(), "gameplay-tests-" + System.Guid.NewGuid());
		Application.persistentDataPath = s_saveFolder;
		Engine.BuildingPrefabs = true;
		GameObject go = new GameObject("game");
		Game game = go.AddComponent<Game>();
		Engine.BuildingPrefabs = false;
		// The tests read Game.Scoreboard, while the scoreboard is set only on this instance, so
		// s_instance has to point at it.
		typeof(Game).GetField("s_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, game);

		FakeServices services = new FakeServices();
		services.Init();
		Set(game, "m_gameServices", services);
		Set(game, "m_gameServicesPlayfab", services);
		Set(game, "m_gameServicesNative", services);
		Scoreboard scoreboard = go.AddComponent<Scoreboard>();
		Set(game, "m_scoreboard", scoreboard);
		scoreboard.Init();
		return (game, services);
	}

	/// <summary>
	/// One whole run: a fresh session, the heights in the given order, then a submit.
	/// </summary>
	static void Run(Scoring score, params float[] heights)
	{
		score.InitSession();
		foreach (float h in heights) score.SetHeight(h);
		score.Submit();
	}

	[Fact]
	public void RunDistanceIsTheHighestWholeHeightReached()
	{
		Scoring score = new Scoring();
		score.InitSession();
		score.SetHeight(-3f);
		// A negative height leaves the distance at 0.
		Assert.Equal(0, score.Distance);
		score.SetHeight(41.9f);
		score.SetHeight(12f);
		// 41.9 counts as 41, and the later, lower 12 does not lower the highest value.
		Assert.Equal(41, score.Distance);
		score.InitSession();
		Assert.Equal(0, score.Distance);
	}

	[Fact]
	public void NewBestAndItsBonusAreKeptAfterSaveAndReload()
	{
		Boot();
		Scoring score = new Scoring();
		Run(score, 120f);
		Assert.False(Game.Scoreboard.IsNewBest());	// the first best set beats nothing
		Run(score, 80f);
		Assert.False(Game.Scoreboard.IsNewBest());
		Assert.Equal(120, Game.Scoreboard.GetMyBest());

		// 250 beats the stored best of 120. The expected bonus grows with the margin: 130 over
		// gives 13 here, and 180 over gives 18 after the revive below.
		Run(score, 250f);
		Assert.True(Game.Scoreboard.IsNewBest());
		Assert.Equal(13, Game.Scoreboard.GetNewBestBonus());
		score.SetHeight(300f);	// revived: the same run goes on from the same previous best
		score.Submit();
		Assert.Equal(120, Game.Scoreboard.GetMyBestPrevious());
		Assert.Equal(18, Game.Scoreboard.GetNewBestBonus());

		PlayerPrefs.Save();
		// PlayerPrefs.Save comes first, so the best, the previous best, the new-best flag and the
		// bonus must all come back from the same folder.
		Boot(keepSave: true);
		Assert.Equal(300, Game.Scoreboard.GetMyBest());
		Assert.Equal(120, Game.Scoreboard.GetMyBestPrevious());
		Assert.True(Game.Scoreboard.IsNewBest());
		Assert.Equal(18, Game.Scoreboard.GetNewBestBonus());
	}

	[Fact]
	public void ScoreboardHandsOutFriendsLowestFirstAndKeepsTheTopOnePassed()
	{
		var (_, services) = Boot();
		int updates = 0;
		Game.Scoreboard.OnScoresUpdated += () => updates++;
		// The player's 200 sits between cat above and ann, bob and nil below.
		services.Board.Load(("cat", 300), ("me", 200), ("ann", 100), ("bob", 50), ("nil", 0));
		Assert.Equal(1, updates);

		var row = new GameServices.LeaderboardBase.GameServicesLeaderboardRow();
		var order = new List<string>();
		Game.Scoreboard.InitSession();
		while (Game.Scoreboard.GetNextScore(ref row)) order.Add(row.PlayerId);
		// Friends below the player come lowest first, then the single one above. Nil, whose score
		// is 0, is never handed out, and neither is the player's own row.
		Assert.Equal(new[] { "bob", "ann", "cat" }, order);

		Scoring score = new Scoring();
		score.InitSession();
		Game.Scoreboard.OnPassedFriend("ann", "ANN");
		Game.Scoreboard.OnPassedFriend("cat", "CAT");
		score.Submit();
		// Of the two friends passed in this session, cat, the higher and the later, is kept.
		Assert.Equal("cat", Game.Scoreboard.TopFriendBeatenId);
		Assert.Equal("CAT", Game.Scoreboard.TopFriendBeatenDisplay);

		Run(score, 10f);	// a run that passes nobody
		// A later run that passes nobody clears the top friend beaten back to null.
		Assert.Null(Game.Scoreboard.TopFriendBeatenId);
	}

	[Fact]
	public void SlowMotionReturnsTimeScaleToNormal()
	{
		Engine.Reset();
		SlowMoControl slowMo = new GameObject("slowMo").AddComponent<SlowMoControl>();
		slowMo.Init();
		slowMo.DoSloMo(SlowMoDefines.PRIZE);
		// DoSloMo changes the time scale at once, with no easing in.
		Assert.Equal(SlowMoDefines.PRIZE.m_timeScale, Time.timeScale);

		Engine.Frame();
		slowMo.UpdateTimeScale(true);
		Assert.Equal(0f, Time.timeScale);	// paused
		// Thirty unpaused frames later the scale has risen from PRIZE's value but is still under
		// 0.99. Sixty more bring it to exactly 1.
		for (int i = 0; i < 30; i++) { Engine.Frame(); slowMo.UpdateTimeScale(false); }
		Assert.InRange(Time.timeScale, SlowMoDefines.PRIZE.m_timeScale, 0.99f);
		for (int i = 0; i < 60; i++) { Engine.Frame(); slowMo.UpdateTimeScale(false); }
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void ReplayIsUnavailableUntilARecordingHasStopped()
	{
		Boot();
		ScreenRecorder.IsAvailable = true;
		// Replays is torn down before enabling, so nothing left by an earlier test is still
		// recording.
		Replays.Destroy();
		Replays.SetReplaysEnabled(true);

		var shownBefore = ScreenRecorder.LastPreviewed;
		Replays.ShowReplayUI();
		Replays.StartRecording();
		Replays.ShowReplayUI();
		// Asking for the replay UI before and during a recording previews nothing new.
		Assert.Same(shownBefore, ScreenRecorder.LastPreviewed);

		Replays.StopRecording();
		Replays.ShowReplayUI();
		Assert.NotNull(ScreenRecorder.LastRecording);
		// Once stopped, the preview shows exactly that recording.
		Assert.Same(ScreenRecorder.LastRecording, ScreenRecorder.LastPreviewed);

		Replays.DiscardRecording();
		Assert.Null(ScreenRecorder.LastRecording);
		// Torn down again, as at the start.
		Replays.Destroy();
	}
}
