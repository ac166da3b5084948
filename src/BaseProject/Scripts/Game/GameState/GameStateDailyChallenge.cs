/*
 * Runs the daily challenge as a loop that re-enters itself: each attempt ends in ModeComplete or
 * ModeFail, which after a delay call ReturnToStartNode, and that switches back to this same state
 * ID. OnEnter rebuilds the level and resets the timed score and finish data. Theme, camera offset
 * and the two flags are reset only when entering from a different state. m_needToReturnToBase and
 * m_allowImmidiatePlayerSpawn survive those self-re-entries and control InitForGame and whether
 * OnStateSettled spawns the player. The score is submitted only if the challenge seed has not
 * changed since the session started.
 */
using UnityEngine;
using System;

//-------------------------------------------------------------------------
public class GameStateDailyChallenge : GameStateBase
{
	public const string ID = "CHALLENGE";

	/// <summary>
	/// Height of the finish node, set by OnFinishNodeSpawned. While null, the over-height check in
	/// UpdateState cannot fire.
	/// </summary>
	private float? m_finishHeight = null;
	private GrabNode m_finishNode = null;
	public float? FinishHeight {get{ return m_finishHeight; } set{ m_finishHeight = value; } }
	public GrabNode FinishNode {get{ return m_finishNode; } set{ m_finishNode = value; } }

	/// <summary>
	/// Seed captured in OnStartSession; it stays -1 until a session starts, and ModeComplete
	/// compares it with the current seed.
	/// </summary>
	private int m_targetLeaderboardSeedOnStart = -1;

	private bool m_needToReturnToBase = true;
	private bool m_allowImmidiatePlayerSpawn = true;

	public override string GetId() { return ID; }

	private ScoringTimed m_score = new ScoringTimed();
	public ScoringTimed Score { get{ return m_score; } }

	public GameStateDailyChallenge()
	{

	}

	/// <summary>
	/// Init with a reference to the state stack
	/// </summary>
	/// <param name="parent">Parent.</param>
	public override void Init(GameStateMachine parent)
	{
		base.Init(parent);

		// Subscribed in Init rather than OnEnter, so a rollover is handled outside this state too.
		// The level is rebuilt only while DailyChallengeMode is set.
		Game.DailyChallengeManager.OnChallengeUpdated += OnChallengeRollover;
	}

	private void OnChallengeRollover()
	{
		Game.UI.ChallengeTitle.OnChallengeRollover();
		if (Game.State.DailyChallengeMode)
		{
			Game.Level.ClearLevel();
			Game.Level.InitSessionDaily();
		}
	}

	public override void OnEnter()
	{
		base.OnEnter();

		// Re-entry from ReturnToStartNode comes from this state's own ID and skips this block, so
		// flags set by ModeComplete or ModeFail carry over.
		if(Game.State.PrevStateID != GameStateDailyChallenge.ID)
		{
			Game.Inventory.SetTheme("themeChallenge", "songAmbient");
			Game.Camera.SetupPassageOffset(GameCamera.OffsetType.LEFT, true);
			m_needToReturnToBase = true;
			m_allowImmidiatePlayerSpawn = true;
		}

		Game.Level.ClearLevel();
		Game.Level.InitSessionDaily();
		InitForGame(m_needToReturnToBase);

		Game.Camera.ResetMinHeight();

		m_score.InitSession();
		m_finishNode = null;
		m_finishHeight = null;

		Game.Camera.SetCollisionChallengeTitle();
		Game.Camera.SetMaxHeight(0);	// the challenge title start node is at 0f so we don't have 
										// to worry about dealing higher then this.

		if (!Game.DailyChallengeManager.IsModeReady())
		{
			Game.Level.SetDefaultChallengeColors();
		}
		if(!Game.DailyChallengeManager.NeedToAwardStar)
		{
			Game.UI.ChallengeResults.Hide ();
		}

		Game.UI.Scoreboard.InitSessionDaily();

		Game.UI.ChallengeTitle.SetUpScreen();
		m_parent.FirstEntry = false;
	}

	public override void OnExit()
	{
		base.OnExit();
		if(Game.Player.NotNull())
		{
			Game.Player.DespawnPersistentParticles();
			Game.Player.DespawnPlayer();
		}
		Game.Level.ClearLevel();
	}

	#region Update / Tick
	public override void UpdateState()
	{
		base.UpdateState();

		if(Playing)
		{
			// Elapsed time is added only while Playing, and it becomes the submitted score.
			m_score.AddTime( Time.deltaTime );
			Game.Level.UpdateLevel();

			// check if we jumped too high - the perfect jump
			if(Game.Player != null
				&& Game.Player.BoostActive
				&& FinishHeight != null
				&& Game.Player.Position.y > FinishHeight)
			{
				// Example: with FinishHeight 50, a boosting player at y 50.4 has its boost
				// stopped. It is attached to FinishNode if one exists, and the mode completes.
				Game.Player.StopBoosting();

				if(FinishNode != null)
				{
					Game.Player.ForceAttach(FinishNode);
				}

				ModeComplete();
			}
		} 
		else if(Game.State.CurrentState.SettleConditionMet() && Game.Player != null && Game.Level.GetChallengeStartNode()!= null && Game.IsOnline() && Game.DailyChallengeManager.IsModeEnabled() 
			&& Game.DailyChallengeManager.IsModeReady() && Game.DailyChallengeManager.NumberOfLives > 0 && Game.Player.IsAttached)
		{
			// When not playing, the start node is extended each frame once the state is settled.
			// This also needs the player attached, the device online, the mode enabled and ready,
			// and at least one life left.
			Game.Level.GetChallengeStartNode ().ExtendNode(true);
		}
	}
	// performed on fixed time
	public override void UpdateStateFixed()
	{
		base.UpdateStateFixed();
	}
	#endregion

	#region Event Callbacks
	internal override bool OnNodeAttach(CharacterBase grabber, GrabNode node)
	{
		// An occupied node refuses every grabber.
		if(node.IsGrabbed)
		{
			return false;
		}

		if(grabber.IsPlayer)
		{
			if(node.Template.Id == "tplStart")
			{
				// Landing on the start node re-arms the mode: it fills the level, enables title
				// input and sets READY.
				Game.Level.CommenceLevelFill();

				Game.Camera.SetCollisionChallengeTitle();

				Game.UI.ChallengeTitle.EnableUIInput();
				Game.UI.ChallengeResults.Hide ();
				m_needToReturnToBase = true;
				m_state = SessionState.READY;
			}
			else if(node.Template.Id == "tplFinish")
			{
				ModeComplete();
			}
			else if(m_state == SessionState.READY)
			{
				// Attaching to any other node while READY starts the timed session and counts an
				// attempt.
				Game.MusicManager.PlayMusic("songMain");
				StartSession();
				Game.UI.InGameChallenge.Show();
				Game.UI.ChallengeTitle.DisableUIInput();
				Game.DailyChallengeManager.ChallengeAttempt();

				Game.UI.Scoreboard.StartDailyMode();
			}
			// For every node the player attaches to, the camera follows it and the level above the
			// start is cleared.
			Game.Camera.SetTarget(node.transform);
			Game.Level.ClearLevelAboveStart();
			m_parent.AllowBlur = false;
		}
		return true;
	}

	internal override void OnNodeDetach(CharacterBase player)
	{
		if(m_state == GameStateBase.SessionState.READY)
		{
			player.OnStartingSling();
		}
		else if(Game.State.IsPlaying)
		{
			Game.Camera.SetTarget(player.Transform);
		}
	}

	/// <summary>
	/// Handler for when the player is losing the mode because they died
	/// </summary>
	private void StopRecording()
	{
		Replays.StopRecording(false);
	}

	/// <summary>
	/// Marks the attempt DEAD, stops recording after 1.1 s and returns to the start node after 1.5
	/// s. It also blocks the automatic spawn on the next settle.
	/// </summary>
	void ModeFail(CharacterBase chara, bool delayResults)
	{
		m_state = SessionState.DEAD;
		m_allowImmidiatePlayerSpawn = false;

		Game.State.Transisioning = GameStateMachine.Transition.UP;

		Game.UI.ChallengeTitle.DisableUIInput();
		Game.Camera.SetTarget(null);
		LeanTween.delayedCall(1.1f, StopRecording);


		Game.UI.InGameChallenge.Hide ();

		Game.DailyChallengeManager.OnFail();

		LeanTween.delayedCall(1.5f, ReturnToStartNode);
		m_numPlays++;

		Game.State.Transisioning = GameStateMachine.Transition.UP;
		Game.MusicManager.PlayMusic("songAmbient");
		TeltaVanAnalytics.FailDailyStarMode ();
	}

	/// <summary>
	/// The finish height becomes both the trigger for the over-height finish and the camera's
	/// maximum height.
	/// </summary>
	public void OnFinishNodeSpawned(float height)
	{
		Game.UI.ShowChallengeResults (height);
		FinishHeight = height;
		Game.Camera.SetMaxHeight(height);

		Game.UI.Scoreboard.SetExactChallengeDistance (height);
	}

	/// <summary>
	/// Player has died. While playing, this fails the mode.
	/// </summary>
	internal override void OnPlayerDie (CharacterBase character, bool delayResults)
	{
		// Only the player's death while playing fails the mode; any other death is ignored.
		if(character.IsPlayer)
		{
			if(Game.State.IsPlaying)
			{
				ModeFail(character, delayResults);
				Sound.SetBusVolume ("Level",0.05f);
			}
		}
	}

	/// <summary>
	/// Settled once the camera is back near its start position.
	/// </summary>
	public override bool SettleConditionMet ()
	{
		// Example: a camera 0.6 above its start position counts as settled, but one 1.2 above it
		// does not.
		return Mathf.Abs(Game.Camera.Position.y - Game.Camera.StartPos) < 1f;
	}

	/// End the game completely.
	private void ModeComplete()
	{
		Game.UI.ChallengeTitle.EnableUIInput();
		Game.UI.ChallengeResults.PulseTimer();
		m_state = SessionState.SUCCESS;
		Sound.Play(SoundDefines.DAILY_STAR_FINISH);

		if(FinishNode != null)
		{
			Game.Camera.SetTarget(FinishNode.transform);
		}

		Replays.StopRecording (false);
		Game.UI.InGameChallenge.Hide ();

		Game.DailyChallengeManager.ChallengeCompleted();

		// An attempt that started under a different seed, or one that finishes with no time left
		// before rollover, is not submitted.
		bool canSubmitScore = m_targetLeaderboardSeedOnStart == Game.DailyChallengeManager.CurrentChallengeSeed && Game.DailyChallengeManager.GetTimeTillRollover() > TimeSpan.Zero;
		if(canSubmitScore)
		{
			long score = CharacterDefines.EncodeScore(m_score.Time, Game.Inventory.GetCharacterIndex(Game.Player.Template.Id), Game.Inventory.GetHatEquipped(Game.Player.Template));
			Game.DailyChallengeManager.SubmitScore(score, Game.Player.Template);
		}

		// A pending star award leaves the player away from base and skips the next automatic
		// spawn.
		if(Game.DailyChallengeManager.NeedToAwardStar)
		{
			LeanTween.delayedCall( 0.1f, Game.UI.ChallengeResults.DoStarCollect);
			m_needToReturnToBase = false;
			m_allowImmidiatePlayerSpawn = false;
		}
		else if(Game.DailyChallengeManager.NeedToAwardBeatWorldBest)
		{
			// delay the respawn till after previous challenge has finished
			if(canSubmitScore)
			{
				m_allowImmidiatePlayerSpawn = false;
			}
		}

		// Example: when the last submission was a new best, the player drops at 2.6 − 0.75 = 1.85
		// s and returns at 2.6 s. Otherwise the drop is at 1.25 s and the return at 2.0 s.
		float returnWaitTime = 2.0f;
		if(Game.DailyChallengeManager.WasLastSubmittedScoreNewBest)
		{
			LeanTween.delayedCall (0.4f, Game.UI.ChallengeResults.DoNewBest);
			returnWaitTime = 2.6f;
		}

		m_numPlays++;
		Game.MusicManager.PlayMusic("songAmbient");
		LeanTween.delayedCall(returnWaitTime - 0.75f, Game.Player.Drop);
		LeanTween.delayedCall(returnWaitTime, ReturnToStartNode);
		TeltaVanAnalytics.FinishDailyStarMode (Game.DailyChallengeManager.HasBeatenWorldScore);
	}

	/// <summary>
	/// Either finished or died. Reset back to main state for
	/// the mode.
	/// </summary>
	private void ReturnToStartNode()
	{
		// Switching to this same ID reruns OnEnter, but the first-entry setup is skipped.
		Game.State.AllowBlur = true;
		if(Game.UI.ChallengeTitle.isActiveAndEnabled)
		{
			Game.Camera.SetupPassageOffset(GameCamera.OffsetType.LEFT, false);
		}
		Game.State.Transisioning = GameStateMachine.Transition.UP;
		Game.UI.ChallengeTitle.Leaderboard.WorldScoreRefreshTicker += Game.State.SessionTime; // tick over the world score update as the leaderboard is being reset.
		Game.State.SwitchState(GameStateDailyChallenge.ID);
		Game.Level.OnReturnToBase();
	}

	protected override void OnStartSession()
	{
		// Recorded here so ModeComplete can tell whether the challenge rolled over during the
		// attempt.
		m_targetLeaderboardSeedOnStart = Game.DailyChallengeManager.CurrentChallengeSeed;
		Game.Level.FriendKongRender.Release();
		TeltaVanAnalytics.StartDailyStarMode ();
	}

	internal override void OnStateSettled ()
	{
		base.OnStateSettled ();
		Game.Level.GetChallengeStartNode().RetractNode(true);
		// The flag is consumed: a skipped spawn re-arms it for the next settle, and RespawnPlayer
		// spawns and re-arms it directly.
		if(m_allowImmidiatePlayerSpawn)
		{
			SpawnPlayer();
		}
		else
		{
			m_allowImmidiatePlayerSpawn = true;
		}

		Game.UI.ChallengeTitle.SetupLives();

		Game.DailyChallengeManager.OnChallengeModeSettle();
	}

	internal void RespawnPlayer()
	{
		SpawnPlayer();
		m_allowImmidiatePlayerSpawn = true;
	}

	#endregion // Event Callbacks
}
