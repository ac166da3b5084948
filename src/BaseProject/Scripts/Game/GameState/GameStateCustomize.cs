/*
 * Runs the character-editing screen. On entry it rebuilds the level for customizing, hides the
 * passage and subscribes to the customize UI's colour, name, accessory and clear events. OnExit
 * removes the same four handlers, so entry and exit must stay paired. The character being edited
 * is held in m_currentCharacter: it is set when a custom character attaches to the tplCustomize
 * node, and it is cleared when that character detaches or is replaced, or when the state exits.
 * While a character is edited it is enlarged and given a gravity override, and each edit is
 * written into its custom definition.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Game State Customize.
/// The state for editing custom characters.
/// </summary>
//-------------------------------------------------------------------------
public class GameStateCustomize : GameStateBase
{
	public const string ID = "CUSTOMIZE";

	/// <summary>
	/// The custom character sitting on the customize node, or null when none is being edited; every
	/// UI edit handler does nothing while this is null.
	/// </summary>
	private CharacterCustom m_currentCharacter = null;

	/// <summary>
	/// Height threshold used by UpdateState; above it, custom characters lose any upward velocity.
	/// </summary>
	private const float CUSTOMIZE_CEILING = 8f;

	public GameStateCustomize()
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

		Game.Level.ClearLevel ();
		Game.Level.InitSessionCustomize ();
		Game.Level.ShowPassage(false);

		m_state = SessionState.READY;

		// Cleared on entry so a character left from an earlier visit is not treated as the one
		// being edited.
		m_currentCharacter = null;

		Game.UI.Customize.RegisterOnColourChanged (OnColorChanged);
		Game.UI.Customize.OnNameUpdated += OnNameUpdated;
		Game.UI.Customize.OnAccessoryUpdated += OnAccessoryUpdated;
		Game.UI.Customize.OnClearCustom += OnClearCustom;
	}

	public override void OnExit()
	{
		base.OnExit();
		// Runs before UpdateCustomCount, so the edited character has already been saved and sent
		// back to its landing spot.
		RemoveCharacterFromEditing ();
		Game.Level.CharSelect.UpdateCustomCount ();
		Game.Level.ShowPassage(true);
		Game.UI.Customize.UnRegisterOnColourChanged (OnColorChanged);
		Game.UI.Customize.OnNameUpdated -= OnNameUpdated;
		Game.UI.Customize.OnClearCustom -= OnClearCustom;
		Game.UI.Customize.OnAccessoryUpdated -= OnAccessoryUpdated;
	}

	/// <summary>
	/// Finishes editing, which saves and restores normal scale. It then detaches the character,
	/// sends it to its char-select landing spot and drops the reference. Does nothing when no
	/// character is being edited.
	/// </summary>
	public void RemoveCharacterFromEditing()
	{
		if(m_currentCharacter != null)
		{
			FinishEditingCharacter(m_currentCharacter);

			m_currentCharacter.ForceDetach(false);
			Game.Level.CharSelect.SetCharacterLanding (m_currentCharacter);
			m_currentCharacter = null;
		}
	}

	/// <summary>
	/// Resets the edited character's definition. For slot indices 0 to 2 it removes the accessory
	/// from both the character and the definition, clears its assets and name, triggers a cheer
	/// expression and saves.
	/// </summary>
	private void OnClearCustom(CharacterCustom character)
	{
		if(m_currentCharacter.NotNull())
		{
			CustomCharacterManager.CharacterDefinition customDef = m_currentCharacter.GetCustomDefinition ();
			for (int i = 0; i < 3; ++i)
			{
				var slotIndex = (CustomCharacterManager.CustomAccessorySlot)i;
				m_currentCharacter.SetAccessory (slotIndex, null);
				customDef.SetAccessoryBySlot (slotIndex, null);
				customDef.ClearAndDeleteAssets();
				customDef.name = string.Empty;
				m_currentCharacter.TriggerExpressionStimulus (CharacterDisposition.StimulusType.EXTERNAL_CHEER);
				customDef.Save ();
			}
		}
	}
		
	/// <summary>
	/// Steps the slot's accessory forward or back from the one currently stored in the definition.
	/// It writes the accessory's name, or an empty string when none is returned, and puts it on the
	/// character. Scale and gravity are then reapplied.
	/// </summary>
	private void OnAccessoryUpdated(CustomCharacterManager.CustomAccessorySlot slot, bool forward)
	{
		if(m_currentCharacter.NotNull())
		{
			CustomCharacterManager.CharacterDefinition customDef = m_currentCharacter.GetCustomDefinition ();
			CustomAccessory newAcc = Game.CustomCharacters.GetAccessoryNext (slot, customDef.GetAccessoryBySlot (slot), forward);
			customDef.SetAccessoryBySlot (slot, newAcc.NotNull () ? newAcc.name : string.Empty);

			m_currentCharacter.SetAccessory (slot, newAcc);
				
			EnlargePlayer(m_currentCharacter);
			Game.Save.FirstTimeEvents.RegisterTutorialEvent(HintDefines.CUSTOMIZE_GENERAL_TUTORIAL);
			Game.UI.Customize.ShowTutorials ();
			if (Utils.IsLowMemoryDevice())
			{
				Resources.UnloadUnusedAssets();
			}
		}
	}

	/// <summary>
	/// The name is saved at once; a colour change is only saved when editing finishes.
	/// </summary>
	private void OnNameUpdated(string name)
	{
		if(m_currentCharacter.NotNull())
		{
			m_currentCharacter.GetCustomDefinition ().name = name;
			m_currentCharacter.GetCustomDefinition ().Save ();
			Game.Save.FirstTimeEvents.RegisterTutorialEvent(HintDefines.CUSTOMIZE_NAME_TUTORIAL);
			Game.UI.Customize.ShowTutorials ();
		}
	}

	public override void UpdateState()
	{
		base.UpdateState();

		List<EntityBase>.Enumerator charEnum;
		Game.Entities.GetActiveEntities("characterCustom", out charEnum);
		while(charEnum.MoveNext())
		{
			CharacterCustom cb = charEnum.Current as CharacterCustom;
			Vector2 pos = cb.Position;
			// Example: a character at y = 9 is 1 above the ceiling of 8, so if it is rising its
			// whole velocity, x included, is set to zero. Falling characters are left alone.
			if(pos.y - CUSTOMIZE_CEILING > 0f)
			{
				// if we are moving up faster then kill the velocity
				if(cb.Velocity.y > 0f)
				{
					cb.SetVelocity(new Vector2(0f, 0f));
				}
			}
		}
	}

	// performed on fixed time
	public override void UpdateStateFixed()
	{
		base.UpdateStateFixed();
	}

	#region Event Listeners

	/// <summary>
	/// Detaching the edited character ends its editing. The blocker is shown whichever character
	/// detaches and is hidden again on the next attach.
	/// </summary>
	internal override void OnNodeDetach(CharacterBase grabber)
	{
		if(grabber == m_currentCharacter)
		{
			Debug.Log("exit velocity " + grabber.Velocity.y);
			FinishEditingCharacter(m_currentCharacter);
			m_currentCharacter = null;
		}

		Game.UI.Customize.ShowBlocker(true);
	}

	/// <summary>
	/// Shared by exit, detach and replacement on the node: it undoes the enlargement, saves the
	/// definition and sets the face back to normal.
	/// </summary>
	private void FinishEditingCharacter(CharacterCustom cha)
	{
		ReturnToNormalScale(cha);
		cha.GetCustomDefinition().Save();
		cha.SetFaceMode(CharacterFaceCustom.FaceMode.NORMAL);
	}

	internal override bool OnNodeAttach(CharacterBase grabber, GrabNode node)
	{
		Game.UI.Customize.ShowBlocker(false);

		if (node.Template.Id == "tplCustomize")
		{
			CharacterCustom c = grabber as CharacterCustom;
			if(c)
			{
				//remove current edited character and re-init
				CharacterBase currentGrabberOnNode = node.Grabber;
				// If the edited character already occupies the node, it is finished and sent to
				// its landing spot before the newcomer becomes current.
				if(currentGrabberOnNode.NotNull())
				{
					if(currentGrabberOnNode == m_currentCharacter)
					{
						FinishEditingCharacter(m_currentCharacter);
						m_currentCharacter.ForceDetach(false);
						Game.Level.CharSelect.SetCharacterLanding(m_currentCharacter);
					}
					else
					{
						Debug.LogError("Unrecognised current grabber!");
					}
				}
				grabber.OnSelected();

				Game.UI.Customize.OnCharacterAttached(c);
				Game.UI.SingleKongRender.Character = (CharacterCustom)c;
				c.UISetLiveCameraTex(Game.UI.Customize.CameraTex);
				EnlargePlayer(c);

				m_currentCharacter = c;

				return true;
			}
			else
			{
				Debug.LogError("Character is not a Custom Character");
				return false;
			}
		}
		else if (node.Template.Id == "tplCharSelect"
			|| node.Template.Id == "tplProgress")
		{
			if (!node.IsGrabbed
				&& Game.Level.CharSelect.GetNodeNumber(node) == (int) grabber.Template.GetCustomDefinition().Slot)
			{
				if(m_currentCharacter == null)
				{
					Game.UI.Customize.ShowNoPanels();
				}
			}
			else
			{
				return false;
			}
		}

		// Nodes with any other template are accepted without further checks.
		return true;
	}

	/// <summary>
	/// Editing size: scale 1.6 with a gravity override of 12. ReturnToNormalScale passes null to
	/// clear the override.
	/// </summary>
	private static void EnlargePlayer(CharacterCustom character)
	{
		character.SetScale(1.6f);
		character.OverrideGravity(12f);
	}

	private static void ReturnToNormalScale(CharacterCustom character)
	{
		character.SetScale(1f);
		character.OverrideGravity(null);
	}

	/// <summary>
	/// Handler when the player dies
	/// </summary>
	internal override void OnPlayerDie(CharacterBase character, bool withEffects)
	{
		// If the edited character dies, the panels are hidden and its definition is saved. The
		// dead character is then sent from below to the free node for its slot. If no such node is
		// free, the player is despawned and the template is respawned on an empty spot.
		if(character.NotNullOrDespawned())
		{
			if(m_currentCharacter.NotNullOrDespawned() && character == m_currentCharacter)
			{
				Game.UI.Customize.ShowNoPanels();
				character.Template.GetCustomDefinition().Save();
			}

			GrabNode node = Game.Level.CharSelect.GetSpecificFreeNode( (int) character.Template.GetCustomDefinition().Slot );
			if(node.NotNullOrDespawned())
			{
				character.JumpToNode( node, CharacterDefines.SpawnLocations.BELOW );
			}
			else if( Game.Player.NotNull() )
			{
				// return character to origional spot - return the player character to the pool.
				Game.Player.DespawnPlayer();
				Game.Level.CharSelect.RespawnOnEmpty( character.Template );
			}
		}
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

    /// <summary>
    /// Stores the HSV vector in the definition and applies it to the character; the save happens in
    /// FinishEditingCharacter.
    /// </summary>
    private void OnColorChanged(Vector3 hsv)
    {
        if(m_currentCharacter.NotNull())
        {
			m_currentCharacter.GetCustomDefinition().colour = hsv;
            m_currentCharacter.SetCustomColors(hsv);
        }
    }
}
