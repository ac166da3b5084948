/*
 * Plays the main endless mode: it prepares the title session on entry, starts a run when the
 * player leaves the start node or grabs another node while ready, drives music and level updates
 * during play, and on death submits score, stats and achievements before deciding between a revive
 * and the results screen. Revives are scheduled through two delayed calls and need a revive node,
 * which SetReviveNode finds at the position of death. A live-event respawn counter and frenzy
 * checks decide whether a death ends the run or the player comes back.
 */
using UnityEngine;

public class GameStateNormalGame : GameStateBase
{
	public const string ID = "IN_GAME";

	/// <summary>
	/// Default delay in seconds before the player reappears after a revive.
	/// </summary>
	const float REVIVE_TIME = 2.0f;

	private Scoring m_score = new Scoring();
	private GrabNode m_reviveNode;
	[System.NonSerialized]
	private int m_liveEventRespawnTracker = 0;
	private bool m_seenFrenzyIntro = false;
	private const string SOUND_SUCCESS = "uiNewBest";

	public override string GetId() { return ID; }
	public Scoring Score { get { return m_score; } }
	public bool SeenFrenzyIntro { get { return m_seenFrenzyIntro; } set { m_seenFrenzyIntro = value; } }

	public override void Init(GameStateMachine parent)
	{
		base.Init(parent);
        Game.LiveEvents.OnLiveEventUpdated += OnEventUpdated;
	}

	/// <summary>
	/// Because the machine switches states before calling OnExit, CurrentStateID here is already
	/// the destination; the level is kept when heading to character select so that state can show
	/// it.
	/// </summary>
	public override void OnExit()
	{
		base.OnExit();
		//clear the level unless we're going to character select.
		if (m_parent.CurrentStateID != "CHAR_SELECT")
		{
			Game.Level.ClearLevel();
		}
		Game.Level.HeadStartLevelEffect.StopEffectImmediately();
	}

	public override void OnEnter()
	{
		base.OnEnter();

		m_score.InitSession();

		if (Game.Inventory.IsBonusActive(GameBonus.HEAD_START))
		{
			Game.UI.Title.SetHeadStartMode();
		}

		// Paired with OnExit: when returning from character select the existing level is reused
		// instead of rebuilt.
		if (m_parent.PrevStateID != "CHAR_SELECT")
		{
			Game.Level.InitSession();
		}

		OnEnterTitleCommon(false);
		m_parent.FirstEntry = false;

		Game.UI.Scoreboard.InitSessionNormal();
	}

	public void OnEventUpdated(bool onStartUp)
	{
		if (Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.INFINITE_BOOST))
		{
			Game.UI.Title.SetHeadStartMode();
		}

		if (Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.REVIVE_AFTER_DEATH))
		{
			m_liveEventRespawnTracker = 0;
		}
	}

	/// <summary>
	/// True once the title start node has been grabbed (state READY), no menu is open and the
	/// player is attached.
	/// </summary>
	public bool IsSettledOnTitleScreen()
	{
		return (m_state == SessionState.READY && !Game.UI.InMenus 
			&& Game.Player.NotNull() && Game.Player.IsAttached);
	}

	internal override void OnLoggedIn()
	{
	}

	public override void UpdateState()
	{
		base.UpdateState();

		if (IsSettledOnTitleScreen())
		{
			// On the settled title screen, prize-wheel time sends the game back to the title flow
			// unless a frenzy or dialog is active; the return skips this frame's play updates.
			if (Game.Offers.IsPrizeWheelTime() 
			    && !Game.LiveEvents.IsFrenzyActive()
			    && !Game.UI.Dialog.IsShowingDialog())
			{
				Game.UI.ToTitle();
				return;
			}
		}

		if (m_state == SessionState.PLAYING)
		{
			// Integer division gives one music level per 75 distance; for example a distance of
			// 160 gives level 2.
			int musicLevel = Score.Distance / 75;
			Game.MusicManager.SwitchLevel(musicLevel);
			Game.Level.UpdateLevel();
		}
	}

	public override void UpdateStateFixed()
	{
		base.UpdateStateFixed();
	}

	/// <summary>
	/// In READY, leaving a node with the head-start bonus active starts the run at once and
	/// launches the bonus; without the bonus the run starts later, in OnNodeAttach.
	/// </summary>
	internal override void OnNodeDetach(CharacterBase player)
	{
		if (m_state == SessionState.READY)
		{
			player.OnStartingSling();

			if (Game.Inventory.IsBonusActive(GameBonus.HEAD_START) && player.ShouldTriggerStartGameActions())
			{
				StartSession();
				Game.Camera.SetTarget(player.Transform);
				Game.Camera.OverrideLerpFactor(0.2f);
				Game.Level.PauseLevelFill();
				Game.Level.HeadStartLevelEffect.StopEffect();
				player.DoBonusHeadStart();
				m_parent.AllowBlur = true;
			}
		}
		else if (Game.State.IsPlaying)
		{
			Game.Camera.SetTarget(player.Transform);
		}
	}

	/// <summary>
	/// Needs m_reviveNode set beforehand. The level revive runs one second before the player
	/// reappears, clamped at zero; with the default 2.0 s delay the level revives at 1.0 s and the
	/// player at 2.0 s, and with 2.75 s at 1.75 s and 2.75 s.
	/// </summary>
	public void DoRevive(float delay = REVIVE_TIME)
	{
		m_state = SessionState.PLAYING;

		Game.UI.ShowInGame();
		Game.UI.InGame.HidePauseButton();

		//initial pan is rough.
		Game.Camera.SetTarget(m_reviveNode.Transform);

		var eff = Game.Entities.SpawnParticle("reviveStartUI", m_reviveNode.transform.position);
		if (eff != null)
		{
			eff.transform.parent = m_reviveNode.transform;
		}

		LeanTween.delayedCall(Mathf.Max(0.0f, delay - 1.0f), ReviveLevel);
		LeanTween.delayedCall(delay, RevivePlayer);
		m_hasRevived = true;
	}

	void ReviveLevel()
	{
		Game.Level.OnPlayerRevivedStart(m_reviveNode);
	}

	/// <summary>
	/// Respawns the player on the revive node, restores the level bus volume lowered on death,
	/// restarts the main song and begins a new replay recording.
	/// </summary>
	void RevivePlayer()
	{
		Game.Entities.SpawnParticle("revive", m_reviveNode.Transform.position);
		SpawnPlayerForSession(m_reviveNode, CharacterDefines.SpawnLocations.NODE, true);
		Game.Camera.SetTarget(m_reviveNode.Transform);
		Game.UI.DoReviveFlash();
		Game.Level.OnPlayerRevivedAppear();

		// The pause button returns unless a frenzy is still running.
		if (!Game.LiveEvents.IsFrenzyActive() || Game.LiveEvents.IsFrenzyOver())
		{
			Game.UI.InGame.ShowPauseButton();
		}
		Sound.SetBusVolume("Level", 1);
		Game.MusicManager.PlayMusic("songMain");
   
		Replays.StartRecording(false);
	}

	internal bool HasReviveNode()
	{
		return m_reviveNode.NotNullOrDespawned();
	}

	/// <summary>
	/// Looks up the revive node nearest to the character's position and reports whether a usable
	/// one was found.
	/// </summary>
	public bool SetReviveNode(CharacterBase chara)
	{
		m_reviveNode = Game.Level.GetReviveNode(chara.Position);
		return m_reviveNode.NotNullOrDespawned();
	}

	public void BonusRevivePlayer()
	{
		Game.MusicManager.StopMusic();
		DoRevive(2.75f);
	}

	/// <summary>
	/// The start node resets the mode to READY; grabbing any other node except the credits node
	/// while READY starts the run.
	/// </summary>
	internal override bool OnNodeAttach(CharacterBase grabber, GrabNode node)
	{
		if (node.Template.Id == "tplStart")
		{
			Game.UI.EnableTitleButtons();
			m_state = SessionState.READY;
		}
		else if(node.Template.Id != "tplCredits" && m_state == SessionState.READY)
		{
			StartSession();
		}


		if (grabber.IsPlayer)
		{
			Game.Camera.SetTarget(node.transform);
		}

		Game.Level.ClearLevelAboveStart();
		m_parent.AllowBlur = false;

		if(node.Template.Id == "tplStart")
		{
			Game.Level.CommenceLevelFill();
			Game.UI.EnableTitleButtons();
		}
		return true;
	}

	protected override void OnStartSession()
	{
		Game.MusicManager.PlayMusic("songMain");
        TeltaVanAnalytics.StartNormalGame();
	}

	internal override void OnPlayerDie(CharacterBase character, bool delayResults)
	{
		ModeFail(character, delayResults);
		Sound.SetBusVolume("Level", 0.05f);
	}

	/// <summary>
	/// Settled once the camera is within one unit of its start height and more than 1.2 s have
	/// passed since the level loaded.
	/// </summary>
	public override bool SettleConditionMet()
	{
		return Mathf.Abs(Game.Camera.Position.y - Game.Camera.StartPos) < 1.0f && Time.timeSinceLevelLoad > 1.2f;
	}

	internal override void OnStateSettled()
	{
		base.OnStateSettled();
		SpawnPlayer();
		Game.UI.Title.OnTitleSettled();
	}

	/// <summary>
	/// Ends a run: the state becomes DEAD and the revive node is captured before score and stats
	/// are submitted, so a later revive has a place to appear.
	/// </summary>
	void ModeFail(CharacterBase chara, bool delayResults)
    {
        m_state = SessionState.DEAD;

		SetReviveNode(chara);
		Score.Submit();
		Game.Stats.AdjustStat("totalDist", Score.Distance, true);

		if (Game.Stats.GetStatPersistent("totalDist") > 20000f)
		{
			GameServices.ReportAchievementCombined("ACHIEVEMENT_ID_TOTAL_DISTANCE");
		}
		else
		{
			// Equivalent to totalDist / 20000 * 100; for example 5000 total distance reports 25
			// percent, and nothing is reported at zero.
			float progress = 100f - (20000f - Game.Stats.GetStatPersistent("totalDist")) / 20000f * 100f;
			if (progress > 0f)
			{
				GameServices.ReportAchievementProgressCombined("ACHIEVEMENT_ID_TOTAL_DISTANCE", progress);
			}
		}

		if (Score.Distance > 300)
		{
			GameServices.ReportAchievementCombined("ACHIEVEMENT_ID_SINGLE_RUN_DISTANCE");
		}

		PlayEvents.SubmitEvent("EVENT_ID_RUN_DISTANCE", Score.Distance);

		//put score then increase ticker
		Game.Scoreboard.RefreshScores();

		Game.Save.FirstTimeEvents.RegisterTutorialEvent("mainTutorial");

        Game.UI.Title.ShowTutorial(false);
		
		Game.Camera.SetTarget(null);

		m_numPlays++;
		Game.Stats.AdjustStat("sessions", 1f, true);
		Game.Stats.AdjustStat("sessionsContiguous", 1f, true);
		Game.Stats.AdjustStat("sessionsSincePurchaseOffer", 1f, true);
		if (Game.Save.GetIntValue(GameSave.KeyInt.HAS_SEEN_RARE_KONG_OFFER) >= 1)
		{
			Game.Stats.AdjustStat("sessionsSinceRareUnlockOffer", 1f, true);
		}
		if (Game.Inventory.HasUnlockedRares())
		{
			Game.Stats.AdjustStat("sessionsSinceRareUnlocked", 1f, true);
		}

		if (!Game.LiveEvents.IsFrenzyActive())
		{
			Game.MusicManager.PlayMusic("songAmbient");
		}

		// Stops the replay after 1.1 s so the death itself is still recorded.
		LeanTween.delayedCall(1.1f, StopRecording);

		float minToRevive = 0;
		//game over, but let's check live event revives and frenzy revive.
		if (Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.REVIVE_AFTER_DEATH, out minToRevive))
		{
			m_liveEventRespawnTracker++;
			if (m_liveEventRespawnTracker <= minToRevive)
			{
				EventRespawn(chara);
				Game.UI.InGame.DoFreeRevive();
				return;
			}
			else
			{
				m_liveEventRespawnTracker = 0;
			}
		}
		else if (Game.LiveEvents.IsFrenzyEvent() 
			&& Game.LiveEvents.IsFrenzyActive() 
			&& !Game.LiveEvents.IsFrenzyOver())
		{
			// During an unfinished frenzy a death always returns before the results screen.
			FrenzyEventRespawn(chara);
			return;
		}
		Game.UI.ShowResults();
    }

	/// <summary>
	/// The revive only happens when more than 2 s of frenzy remain; otherwise the player is
	/// despawned and nothing else is scheduled here.
	/// </summary>
	void FrenzyEventRespawn(CharacterBase chara)
	{
		chara.DespawnPlayer();
		if (Game.LiveEvents.GetTimeTillFrenzyEnds().TotalSeconds > 2f)
		{
			DoRevive();
			Sound.Play("uiRevive");
		}
	}

	void EventRespawn(CharacterBase chara)
	{
		chara.DespawnPlayer();
		DoRevive();
		Sound.Play("uiRevive");
	}

	void StopRecording()
	{
		Replays.StopRecording(false);
	}
}
