using UnityEngine;

/// <summary>
/// Controls the front page prize wheel. If the player attaches to
/// the wheel and reaches the end of it they will trigger a prize.
/// </summary>
//-------------------------------------------------------------------------
public class GameStateLuckySling : GameStateBase
{
	public const string ID = "LUCKY_SLING";
	/// <summary>
	/// Once set, only the start node is answered, and UpdateState switches to IN_GAME when the
	/// camera is within 0.2 of its start.
	/// </summary>
	bool m_hasWonPrize = false;

	public GameStateLuckySling()
	{
	}

	/// <summary>
	/// Override this to return a unique ID for your state
	/// </summary>
	/// <returns></returns>
	public override string GetId()
	{
		return ID;
	}
	
	/// <summary>
	/// Init with a reference to the state stack
	/// </summary>
	public override void Init(GameStateMachine parent)
	{	
		base.Init(parent);
	}

	/// <summary>
	/// Called when we switch to new state
	/// </summary>
	public override void OnEnter()
	{
		base.OnEnter();
		m_parent.AllowBlur = true;
		m_hasWonPrize = false;

		// not coming from character select - set up the wheel
		if(m_parent.PrevStateID != GameStateCharSelect.ID)
		{
			Game.Level.InitSessionPrizeWheel();
			Sound.Play("luckySlingSpawn");

			if(m_parent.PrevStateID == GameStateDailyChallenge.ID)
			{
				SpawnPlayer();
			}
		}
		Game.UI.Title.SetupEventButtons();

		OnEnterTitleCommon(true);

		Game.UI.Title.Show();
		m_parent.FirstEntry = false;
		
		Game.UI.Scoreboard.InitSessionLuckySling();
	}
	
	/// <summary>
	/// Called when we switch to new state
	/// </summary>
	public override void OnExit()
	{
		base.OnExit();
		// The level is left in place when moving to character select.
		if(m_parent.CurrentStateID != GameStateCharSelect.ID)
		{
			Game.Level.ClearLevel ();
		}
	}

	internal override void OnStateSettled ()
	{
		base.OnStateSettled ();
		SpawnPlayer();
		Game.UI.Title.OnTitleSettled();
	}

	/// <summary>
	/// Settled once the camera is back near its start position
	/// and the level has been running for a moment
	/// </summary>
	public override bool SettleConditionMet ()
	{
		// Requires the camera within 1 unit of its start and more than 1.2 s since the level
		// loaded.
		return Mathf.Abs(Game.Camera.Position.y - Game.Camera.StartPos) < 1f && Time.timeSinceLevelLoad > 1.2f;
	}

	#region UPDATE
	public override void UpdateState()
	{
		base.UpdateState();

		if(m_hasWonPrize)
		{
			if(Mathf.Abs(Game.Camera.Position.y - Game.Camera.StartPos) < 0.2f)
			{
				Game.State.SwitchState("IN_GAME");
			}
		}
	}

	public override void UpdateStateFixed()
	{
		base.UpdateStateFixed();
	}
	#endregion // UPDATE
	#region EVENT LISTENERS

	internal override void OnNodeDetach (CharacterBase character)
	{
		if(m_state == SessionState.READY)
		{
		}
	}
	/// <summary>
	/// Handler for when the on prize wheel complete
	/// </summary>
	private void OnPrizeWheelComplete()
	{
		LeanTween.delayedCall(1f, PrizeWheelDropPlayer);

		Game.Level.PrizeSpinner.GivePrizeEffects();

		Game.Level.GetStartNode().ExtendNode(true);
		Game.UI.Title.SetPrizeWheelMode( false );
	}

	
	/// <summary>
	/// Handler for when the prize wheel complete moves the camera to the player
	/// and lets them drop
	/// </summary>
	private void PrizeWheelDropPlayer()
	{
		Game.Camera.SetTarget(Game.Level.GetStartNode().Transform);
		Game.Player.ForceDetach(true);
		Game.Player.SetFallTarget( Game.Level.GetStartNode().Position );
		Game.Player.TriggerExpressionStimulus( CharacterDisposition.StimulusType.EXTERNAL_CHEER );
	}

	/// <summary>
	/// Handler when the hook will respond to grabber approaching
	/// </summary>
	/// <param name="grabber">Grabber.</param>
	/// <param name="node">Node.</param>
	internal override bool OnNodeAttach(CharacterBase grabber, GrabNode node)
	{
		if(!m_hasWonPrize)
		{
			// The launch node reacts only while the spinner is idle. The spin starts 0.6 s after
			// the drumroll.
			if (node.Template.Id == "tplLuckySlingLaunch" 
				&& Game.Level.PrizeSpinner.IsIdle)
			{
				Game.Level.PrizeSpinner.StartDrumroll();
				Game.MusicManager.StopMusic();

				LeanTween.delayedCall(0.6f, Game.Level.PrizeSpinner.StartSpin);
				Game.UI.Title.PrizeWheelArrows.StartFlashing (1f, false);
				node.AllowGrab();
				Game.Camera.SetTarget(node.Transform);
				TeltaVanAnalytics.StartLuckySling ();
			}
			else if(node.Template.Id == "tplGamePrize")
			{
				// Set first so any later attach takes the won branch.
				m_hasWonPrize = true;
				Game.Level.PrizeSpinner.OnPlayerAttached(node);
				Game.Inventory.AddSessionCoins(Game.Level.PrizeSpinner.GetPrizeCoinsAmount());
				Game.Offers.RegisterPrizeWheelPlayed();
				Game.Stats.AdjustStat("luckySessions", 1f, true);
				Game.Backend.ReportLuckySling((int) Game.Stats.GetStatPersistent( "luckySessions" ));
				PlayEvents.SubmitEvent("PLAY_EVENT_ID_LUCKY_SLING", 1);
				TeltaVanAnalytics.EndLuckySling (Game.Level.PrizeSpinner.GetPrizeCoinsAmount ());

				// Coins are applied and counted up at once. Prize effects follow after 3 s, and
				// the player drop 1 s after that.
				Game.Inventory.ApplySessionCoins ();
				Game.UI.Title.SetCountUpCoins ();

				LeanTween.delayedCall(3f, OnPrizeWheelComplete);
			}
			else if(node.Template.Id == "tplStart")
			{
				Game.UI.EnableTitleButtons();
			}
			return true;
		}
		else
		{
			//once we've won, we don't need to bother checking the node - just activate anything back to title
			if(node.Template.Id == "tplStart")
			{
				Game.UI.ToTitle();
				// After a win, touching the start node returns to the title and refuses the
				// attach.
				return false;
			}
		}

		// After a win, every node other than start is refused.
		return false;
	}
	#endregion // EVENT LISTENERS
}
