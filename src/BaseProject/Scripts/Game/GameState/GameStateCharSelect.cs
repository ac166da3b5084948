using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Game State Char Select.
/// The state where the player picks a character.
/// </summary>
//-------------------------------------------------------------------------
public class GameStateCharSelect : GameStateBase
{
	public const string ID = "CHAR_SELECT";
	/// <summary>
	/// Set once the prize wheel session has been built during this visit, so it is built at most
	/// once per entry.
	/// </summary>
	private bool m_updatedPrizeWheel = false;
	public GameStateCharSelect()
	{
	}

	public override string GetId()
	{
		return ID;
	}

	/// <summary>
	/// Init with a reference to the state stack
	/// </summary>
	/// <param name="parent">Parent.</param>
	public override void Init(GameStateMachine parent)
	{
		base.Init(parent);
	}

	public override void OnEnter()
	{
		base.OnEnter();

		// release particles
		int releaseCount = Game.Entities.ReleaseResourceParticles();

		InitSessionCommon();

		m_updatedPrizeWheel = false;

		// Only a return from customize clears and rebuilds the level; otherwise the existing
		// character pages are reused.
		if (Game.State.PrevStateID == GameStateCustomize.ID)
		{
			Game.Level.ClearLevel ();
			if (Game.Offers.IsPrizeWheelTime () 
				&& (m_parent.PrevStateID == "IN_GAME" || m_parent.PrevStateID == GameStateCustomize.ID))
			{
				Game.Level.InitSessionPrizeWheel ();
				m_updatedPrizeWheel = true;
			}
			else
			{
				Game.Level.InitSession ();
			}

			Game.Level.GetStartNode ().gameObject.SetActive (false);
		}
		else
		{
			CharacterPages charPages = Game.Level.CharSelect;

			Game.Level.PrizeRack.Hide ();

			charPages.InitSession();
		}

		Game.Camera.SetTarget( Game.Level.CamTargetCharSelect );
		m_state = SessionState.READY;

		Game.Camera.SetupPassageOffset(GameCamera.OffsetType.NORMAL, false);
	}

	public override void OnExit()
	{
		base.OnExit();
		Game.Level.CharSelect.ReleaseScreenShot ();

		// Characters are collected first and killed after the walk, so the active-entity list is
		// not changed while its enumerator is in use.
		var nonAttachedChars = new List< CharacterBase >();
		List<EntityBase>.Enumerator charEnum;
		if (Game.Entities.GetActiveEntities("character", out charEnum))
		{
			while (charEnum.MoveNext())
			{
				CharacterBase cb = charEnum.Current as CharacterBase;
				// The player and any attached character survive; only loose extra characters are
				// removed.
				if(!cb.IsAttached && !cb.IsPlayer)
				{
					nonAttachedChars.Add(cb);
				}
			}
		}

		foreach (CharacterBase cb in nonAttachedChars)
		{
			cb.ForceKill(true);
		}
	
		GrabNode gn = Game.Level.GetStartNode();
		if (gn != null)
		{
			Game.Camera.SetTarget(gn.transform);
		}

		Game.Camera.SetupPassageOffset(GameCamera.OffsetType.RIGHT, false);

		// Hide the photo dialog
		Game.UI.PhotoDialog.Hide(true);
	}

	public override void UpdateState()
	{
		base.UpdateState();

		// Covers the prize wheel becoming due after OnEnter. Without the flag the level would be
		// cleared and rebuilt every frame.
		if (!m_updatedPrizeWheel
			&& Game.Offers.IsPrizeWheelTime ()
			&& (m_parent.PrevStateID == "IN_GAME" || m_parent.PrevStateID == GameStateCustomize.ID))
		{
			Game.Level.ClearLevel ();
			Game.Level.InitSessionPrizeWheel ();
			m_updatedPrizeWheel = true;
		}
	}

	// performed on fixed time
	public override void UpdateStateFixed()
	{
		base.UpdateStateFixed();
	}

	#region Event Listeners
	/// <summary>
	/// Handler when the hook will respond to grabber approaching
	/// </summary>
	/// <param name="grabber">Grabber.</param>
	/// <param name="node">Node.</param>
	internal override bool OnNodeAttach(CharacterBase grabber, GrabNode node)
	{
		// The start node selects the grabber as player. Other nodes refuse only when already
		// grabbed.
		if(node.Template.Id == "tplStart")
		{
			// Only after customize was the level rebuilt in OnEnter, so filling and title buttons
			// are started here.
			if(Game.State.PrevStateID == GameStateCustomize.ID)
			{
				Game.Level.CommenceLevelFill();
				Game.UI.EnableTitleButtons();
			}

			Game.Instance.SetPlayer(grabber);
			Game.Instance.SetSelectedCharacter(grabber.Template.Id);
			grabber.OnSelected();
			//Change UI to next state
			Game.UI.ToTitle();
		}
		else if(node.IsGrabbed)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Handler when the player dies
	/// </summary>
	internal override void OnPlayerDie(CharacterBase character, bool withEffects)
	{
		Game.Level.CharSelect.RespawnOnEmpty( character.Template );
	}


	#endregion // Event Listeners

	/// <summary>
	/// We are back at the base node is settled, so return true
	/// </summary>
	/// <returns></returns>
	public override bool SettleConditionMet ()
	{
		return true;
	}
}
