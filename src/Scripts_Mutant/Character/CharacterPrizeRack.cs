/*
 * Shows up to five prize characters from Game.Offers on a row of grab nodes. Awake calls Init,
 * which hides the rack and subscribes UpdatePrizes to OnNewPrizes. InitSession then shows the
 * rack, spawns the nodes and fills them. Hide despawns characters and nodes and nulls the slots
 * again. UpdatePrizes always despawns and respawns every character. It keeps each slot's last
 * prize string, so a changed slot gets a particle, and one sound plays per update. Slots are null
 * before InitSession and after Hide, so the slot loops in EnableRenderMode, StartSession and
 * OnStartPachinko need InitSession to have run.
 */
using UnityEngine;

public class CharacterPrizeRack : MonoBehaviour 
{
	#region INSPECTOR

	[SerializeField]
	private Camera m_renderCam;

	#endregion

	#region PRIVATE

	private const float				DISTANCE_TO_SIDE = 100f;
	/// <summary>
	/// Added to a slot's position, so a prize spawns one unit below its node.
	/// </summary>
	private static Vector3			PRIZE_SPAWN_POS = new Vector3(0, -1, 0);

	[SerializeField]
	private float					SPACING = 2f;	// default, but can be overridden

	/// <summary>
	/// Parallel arrays indexed by slot; m_prizes holds the prize string shown at the last update so
	/// the next update can spot changes.
	/// </summary>
	private GrabNode[]				m_slots = new GrabNode[5];
	private string[]				m_prizes = new string[5];

	[SerializeField]
	private string					m_particleAppear = "newPrizeEffect";
	[SerializeField]
	private string					m_appearSound = "characterRollover";

	/// <summary>
	/// Starts true, so no appear particles play until render mode is switched off.
	/// </summary>
	private bool					m_renderMode = true;

	#endregion

	#region MONOBEHAVIOUR

	void Awake()
	{
		Init();
	}
	#endregion

	#region PUBLIC

	public void EnableRenderMode(bool enable, bool force = false)
	{
		// The render camera and the live nodes are mutually exclusive: enabling render mode turns
		// the camera on and deactivates every node, and disabling does the reverse.
		m_renderCam.gameObject.SetActive(enable);
		m_renderMode = enable;
		for(int i=0 ; i < m_slots.Length; ++i)
		{
			m_slots[i].SetRenderMode(enable);
			m_slots[i].gameObject.SetActive(!enable);
			if(m_slots[i].Grabber != null)
			{
				m_slots[i].Grabber.SetPrizeRenderMode(enable);
			}
		}
	}

	public void UpdatePrizes()
	{
		// Don't allow any tampering with offers if form isn't visible
		if (gameObject.activeSelf && Game.State.CanChangePrizes())
		{
			int i;
            // Clears the rack first, so the loop below always builds the characters from scratch
            // rather than reusing any.
            for (i = 0; i < m_slots.Length; ++i)
			{
				if(m_slots[i].Grabber != null)
				{
					m_slots[i].Grabber.Despawn();
					m_slots[i].Detach();
				}
            }

			bool empty = Game.Offers.NumPrizesAvailable == 0;
			bool newDetected = false;	// whether we've found a new prize for any slot
			Game.Offers.ValidatePrizes();	// in case needs to grab prizes from editor inspector
			for(i=0 ; i < m_slots.Length; ++i)
			{
				if(!empty)
				{
                    // With prizes available, slots 0, 2 and 4 start lit and slots 1 and 3 unlit,
                    // all flashing every 0.4 seconds. With none, every slot is dark and still.
                    if (i % 2 == 0)
                    {
						m_slots[i].IsLit = true;
                    }
                    else
                    {
						m_slots[i].IsLit = false;
                    }
					m_slots[i].FlashInterval = 0.4f;
				}
				else
				{
					m_slots[i].FlashInterval = 0f;
					m_slots[i].IsLit = false;
				}


				string prize = Game.Offers.GetPrize(i);
				// On the first update every stored entry is null, so any non-empty prize counts as
				// new.
				bool isNewPrize = (m_prizes[i] != prize);
				if(prize.NotNullOrEmpty())
				{
					CharacterBase character = CharacterBase.SpawnCharacterFromPrizeString(prize, m_slots[i].Transform.position + PRIZE_SPAWN_POS);
					if(character)
					{
						character.ForceAttach(m_slots[i]);
						character.SetPrizeRenderMode(m_renderMode);

						// Appear particles only play when the live nodes are visible, not in
						// render mode.
						if (!m_renderMode)
						{
							if(isNewPrize)
							{
								Game.Entities.SpawnParticle(m_particleAppear, character.Position);
								newDetected = true;
							}
						}

						// Parents the character to the rack, so it moves and deactivates with it.
						character.Transform.SetParent(transform);
					}
				}

				// Stored even when empty, so a slot that empties and refills later is seen as new
				// again.
				m_prizes[i] = prize;
			}

			// Play new prize effect if needed
			if(newDetected)
			{
				// Plays once per update, however many slots changed.
				Sound.Play(m_appearSound);
			}

			
			Game.Offers.NotifyPrizesUpdated();
		}
	}

	public bool IsActive()
	{
		return gameObject.activeSelf;
	}

	public void InitSession()
	{
		gameObject.SetActive(true);

		// Spawn grab nodes to hold prizes
		float slot_offset = SPACING * (m_slots.Length - 1);
		Vector2 sp = transform.position;
		for(int i = 0 ; i < m_slots.Length; ++i)
		{
			// Centres the row on the rack. For example, with SPACING 2 and five slots the offset
			// is 8, so the x positions are sp.x - 4, -2, 0, 2 and 4.
			m_slots[i] = Game.Entities.Spawn("grabNode", "tplPrize", new Vector2(sp.x - slot_offset * 0.5f + (i * SPACING), sp.y)) as GrabNode;
			m_slots[i].transform.SetParent(transform);
			m_slots[i].IsLit = false;			
			m_slots[i].SetSorting(i.IsOdd() ? GrabNode.SetSortingType.ODD : GrabNode.SetSortingType.EVEN);
		}

		// Fills the freshly spawned nodes right away. The rack is already active here, so the
		// activeSelf guard in UpdatePrizes passes.
		UpdatePrizes();
	}

	public void Hide()
	{
		// Does nothing if already hidden. m_prizes is not cleared, so after a new InitSession a
		// prize equal to the last one shown does not trigger the appear effect.
		if(gameObject.activeSelf)
		{
			gameObject.SetActive(false);

			// despawn current prizes
			for(int i=0; i < m_slots.Length; ++i)
			{
				if(m_slots[i].Grabber)
				{
					m_slots[i].Grabber.Despawn();
				}
				m_slots[i].Despawn();
				m_slots[i] = null;
			}
		}
	}

	public void Init()
	{
		gameObject.SetActive(false);

		Game.Offers.OnNewPrizes += UpdatePrizes;
	}

	/// <summary>
	/// Finds the slot by reference. It reports the win to the other slots, then returns that slot's
	/// prize string and index. It returns null with slot -1 when the node is not in this rack.
	/// </summary>
	internal string WinPrizeSlot(GrabNode node, out int slot)
	{
		slot = -1;
		for (int i = 0; i < m_slots.Length; i++)
		{
			if (m_slots[i] == node)
			{
				OnPrizeWon(i);
				slot = i;
				return m_prizes[i];
			}
		}
		return null;
	}

	#endregion

	#region PRIVATE

	private void OnPrizeWon(int prizeSlot)
	{
		for (int i = 0; i < m_slots.Length; i++)
		{
			// Every occupied slot except the winner gets the not-won stimulus.
			if (m_slots[i].NotNull() && m_slots[i].Grabber != null && prizeSlot != i)
			{
				m_slots[i].Grabber.TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_NOT_WON_IN_PACHINKO);
			}
		}
	}


	internal void StartSession()
	{
		// Stops flashing. Empty nodes are handed to UseNode and occupied ones get TurnOnLight.
		for (int i = 0; i < m_slots.Length; i++)
		{
			m_slots[i].FlashInterval = 0f;
			if (m_slots[i].Grabber == null)
			{
				m_slots[i].UseNode();
			}
			else
			{
				m_slots[i].TurnOnLight();
			}
		}
	}

	#endregion

	internal void OnStartPachinko()
	{
		for (int i = 0; i < m_slots.Length; i++)
		{
			if (m_slots[i].Grabber.NotNull())
			{
				m_slots[i].Grabber.TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_PACHINKO_EVENT, 12f);
			}
		}
	}

	private void OnApplicationQuit()
	{
		// Turns the camera off and detaches its target texture when the application quits.
		m_renderCam.gameObject.SetActive(false);
		m_renderCam.targetTexture = null;

	}
}
