/*
 * Runs the pachinko prize mode: StartPachinko spawns the player above the start node in READY,
 * leaving that node starts the session, and each later grab is checked against the prize rack to
 * see if a slot was won. While playing, a player still attached after 0.4 s is forced off so the
 * run keeps moving. When the player dies the run is completed with analytics, stats and a win or
 * lose camera shot, and the state becomes SUCCESS. Entering or resetting the mode despawns the
 * player and all entities and rebuilds the pachinko level.
 */
using UnityEngine;

public class GameStatePachinko : GameStateBase
{
	public const string ID = "PACHINKO";

	private bool m_hasWonPrize;

	public override string GetId() { return ID; }

	public override void Init(GameStateMachine parent)
	{
		base.Init(parent);
	}

	internal override void OnStateSettled()
	{
		m_state = SessionState.MENUS;
		Game.State.AllowBlur = false;
	}

	/// <summary>
	/// Shared by OnEnter and ResetPachinko: clears the previous player, entities and recent prize,
	/// rebuilds the level and returns the mode to MENUS with no prize won.
	/// </summary>
	private void InitPachinko()
	{
		InitSessionCommon();
		Game.MusicManager.PlayMusic("songPachinko");
		if (Game.Player.NotNullOrDespawned())
		{
			Game.Player.DespawnPersistentParticles();
			Game.Player.DespawnPlayer();
		}
        Game.Offers.ClearRecentPrize();
		m_state = SessionState.MENUS;
        
        Game.UI.SingleKongRender.Hide(false);
		Game.Entities.DespawnAll();
		Game.Level.InitSessionPachinko();

		m_hasWonPrize = false;
    }

	internal void ResetPachinko()
	{
		InitPachinko();
        Game.Camera.SetTarget(Game.Level.CamTargetPachinkoStart);
	}

	public override void OnEnter()
	{
		base.OnEnter();
		InitPachinko();
        Game.Camera.SetCollisionGame();
		Game.Camera.SetTarget(Game.Level.CamTargetPachinkoStart, true);
	}

	public override void OnExit()
	{
		Game.Level.ClearLevel();
	}

	public override void UpdateState()
	{
		base.UpdateState();

		// m_sessionEndTimer is zeroed when a node is grabbed, so an attached player is forced to
		// detach once more than 0.4 s pass.
		if (Game.Player.NotNull() 
			&& Game.Player.IsAttached
			&& m_state == SessionState.PLAYING)
		{
			m_sessionEndTimer += Time.deltaTime;
			if (m_sessionEndTimer > 0.4f)
			{
				Game.Player.ForceDetach(true);
			}
		}
	}

	public override void UpdateStateFixed()
	{
		base.UpdateStateFixed();
	}
	
	public override bool SettleConditionMet()
	{
		return true;
	}

	/// <summary>
	/// Only the first detach from READY starts the session; every detach points the camera at the
	/// player.
	/// </summary>
	internal override void OnNodeDetach(CharacterBase player)
	{
		if (m_state == SessionState.READY)
		{
			player.OnStartingSling();
			StartSession();
			Game.Offers.OnPachinkoStart();
		}

		Game.Camera.SetTarget(player.Transform);
	}

	internal override bool OnNodeAttach(CharacterBase grabber, GrabNode node)
	{
		// Once a prize is won, only the prize-won node accepts a grab; every other node is refused
		// by returning false.
		if (m_hasWonPrize)
		{
			if (node.Template.Id == "tplPrizeWon")
			{
				grabber.OnWonInPachinko();

				if (Game.Offers.RecentPrizeIsHat)
				{
					node.TurnOffLight();
					node.SetNodeSortingLayer("Player");
				}
				else
				{
					node.TurnOnLight();
				}
				return true;
			}
			return false;
		}

		Game.Instance.SlowMoEffect.DoSloMo(SlowMoDefines.PRIZE);

		//prize wins
		int winSlot;
		// An empty or null machine name means the grabbed node won nothing, so later grabs are
		// still checked against the rack.
		string winPrizeMachine = Game.Level.PrizeRack.WinPrizeSlot(node, out winSlot);
		m_hasWonPrize = winPrizeMachine.NotNullOrEmpty();
        
        Game.Offers.WinPrize(winPrizeMachine, winSlot);
		
		// Any character already on the grabbed node is knocked off so the grabber can take it.
		CharacterBase otherPlayer = node.Grabber;
		if (otherPlayer.NotNull())
		{
			otherPlayer.ForceDetach(false);
		}
		
		Game.Camera.SetTarget(null);
		m_sessionEndTimer = 0;
		return true;
	}

	/// <summary>
	/// Marks the run as won with a special prize without going through the prize rack slots.
	/// </summary>
	internal void ForcePachinkoWin()
	{
		m_hasWonPrize = true;
		Game.Offers.WinSpecialPachinkoPrize();
		Game.Camera.SetTarget(null);
		m_sessionEndTimer = 0;
	}

	/// <summary>
	/// The win or lose branch depends on whether the offers side recorded a prize unlock; only a
	/// loss plays lose sounds and reports the lose achievement.
	/// </summary>
	private void PachinkoComplete()
	{
		Replays.StopRecording(false);

		//do analytics
		TeltaVanAnalytics.PachinkoComplete(Game.Inventory.SessionCoins, Game.Offers.RecentPrizeUnlock != null, Game.Offers.RecentPrizeType);

		//tell the scene to cut to the UI for session
		Game.UI.ShowPachinkoResults();

		//preview camera motion to make it a little cleaner
		if (Game.Offers.RecentPrizeUnlock != null)
		{
			Game.Camera.SetTarget(Game.Level.CamTargetPachinkoWin);
		}
		else
		{
			Game.Camera.SetTarget(Game.Level.CamTargetPachinkoLose);
			Game.UI.Pachinko.StopDrumroll();
			Game.UI.Pachinko.PlayLoseSounds();
			
			GameServices.ReportAchievementCombined("ACHIEVEMENT_ID_PACHINKO_LOSE");
		}

		Game.Stats.AdjustStat("pachinkoSessions", 1f, true);
		PlayEvents.SubmitEvent("EVENT_ID_PACHINKO_SESSION", 1);

		m_state = SessionState.SUCCESS;
	}
    	
	/// <summary>
	/// Only the player's death ends the run; other characters dying are ignored.
	/// </summary>
	internal override void OnPlayerDie(CharacterBase character, bool withEffects)
	{
		if (character.IsPlayer)
		{
			PachinkoComplete();
		}
	}

	protected override void OnStartSession()
	{
	    TeltaVanAnalytics.PachinkoStart(Game.Offers.PachinkoCost);
    }

	/// <summary>
	/// New prizes rebuild the board only between runs; during READY or PLAYING the current board is
	/// kept.
	/// </summary>
	internal override void OnNewPrizes()
	{
		if (m_state == SessionState.PLAYING || m_state == SessionState.READY)
		{
			return;
		}

		Game.Entities.DespawnAll();
		Game.Level.InitSessionPachinko();
	}

	public void StartPachinko()
	{
		Game.Level.PrizeRack.OnStartPachinko();

		//extracted to stop duplication, should probably run the standard session
		//starter
		Game.Level.StartSessionPachinko();
		Game.UI.Pachinko.StartDrumroll();

		GrabNode startNode = Game.Level.GetStartNode();
		// Subtracting (0, -1) places the character one unit above the start node.
		CharacterBase cb = Game.SpawnCharacter(Game.Instance.GetSelectedCharacter(), (Vector3)(startNode.Transform.position.ToVector2() - new Vector2(0.0f, -1.0f)));
		cb.SetUpHatForLocal();
		Game.Instance.SetPlayer(cb);

		Game.Player.InitSessionPlayer(startNode, CharacterDefines.SpawnLocations.NODE);
		if (Game.Player.NotNullOrDespawned())
		{
			Game.Entities.SpawnParticle(ParticleDefines.NEW_PRIZE_EFFECT, Game.Player.transform.position);
		}

		Sound.Play(SoundDefines.CHARACTER_ROLLOVER);
		// READY makes the next detach from the start node begin the session in OnNodeDetach.
		m_state = SessionState.READY;
	}
}
