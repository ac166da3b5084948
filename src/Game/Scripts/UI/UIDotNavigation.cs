/*
 * Drives a row of page-indicator dots. SetNumPages must run first: it allocates one state per dot,
 * resetting each to AVAILABLE, and shows only the first numDots dots. SetPageState then gives a
 * dot its state, which sets its sprite, scale and visibility. SetSelectedPage colours the dots.
 * Its page index skips UNAVAILABLE and HIDDEN dots. For example, with states AVAILABLE, HIDDEN,
 * AVAILABLE, page 1 raises page to 2 at the hidden dot, so the third dot is selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDotNavigation : MonoBehaviour 
{
	public enum DotStateType
	{
		AVAILABLE,
		AVAILABLE_COMPLETED,
		UNAVAILABLE,
		RARE,
		HIDDEN,
		CUSTOM,
		PREMIUM
	}

	[SerializeField]
	private Sprite 	m_dotComplete;

	[SerializeField]
    private Sprite 	m_dotInComplete;

	[SerializeField]
	private Image[]	m_dots;

	[SerializeField]
	private Color	m_colorSelected = Color.white;

	[SerializeField]
	private Color	m_colorUnselected = Color.white;

	[SerializeField]
	private Color	m_colorSelectedRare = Color.white;

	[SerializeField]
	private Color	m_colorUnselectedRare = Color.white;

	[SerializeField]
	private Color	m_colorSelectedSpecial = Color.white;

	[SerializeField]
	private Color	m_colorUnselectedSpecial = Color.white;

	/// <summary>
	/// Null until SetNumPages runs, and SetPageState reads its length, so SetNumPages must run
	/// first.
	/// </summary>
	private DotStateType[] m_states;

	public void SetNumPages(int numDots)
	{
		m_states = new DotStateType[m_dots.Length];
		for(int i = 0; i < m_dots.Length; ++i)
		{
			m_dots[i].gameObject.SetActive(i < numDots);
			m_dots[i].color = m_colorUnselected;
		}
	}

	public void SetSelectedPage(int page)
	{
		for(int i = 0; i < m_dots.Length; ++i)
		{
			if(m_states != null)
			{
				// Skipped dots keep their current colour; each one shifts the selected index by
				// one.
				if(m_states[i] == DotStateType.UNAVAILABLE || m_states[i] == DotStateType.HIDDEN)
				{
					page++;
					continue;
				}
			}
			if(page != i)
			{
				if(m_states[i] == DotStateType.RARE)
				{
					m_dots[i].color = m_colorUnselectedRare;					
				}
				else if(m_states[i] == DotStateType.CUSTOM || m_states[i] == DotStateType.PREMIUM)
				{
					m_dots[i].color = m_colorUnselectedSpecial;
				}
				else
				{
					m_dots[i].color = m_colorUnselected;
				}
			}
			else
			{
				if(m_states[i] == DotStateType.RARE)
				{
					m_dots[i].color = m_colorSelectedRare;					
				}
				else if(m_states[i] == DotStateType.CUSTOM || m_states[i] == DotStateType.PREMIUM)
				{
					m_dots[i].color = m_colorSelectedSpecial;
				}
				else
				{
					m_dots[i].color = m_colorSelected;
				}				
			}
		}
	}

	/// <summary>
	/// A page at or past the dot count only logs an error, using the first dot as context when one
	/// exists.
	/// </summary>
	public void SetPageState(int page, DotStateType state)
	{
		if(page < m_states.Length)
		{
			m_states[page] = state;
			if(state != DotStateType.HIDDEN)
			{
				m_dots[page].gameObject.SetActive(true);

				if(state == DotStateType.UNAVAILABLE)
				{
					// Unavailable dots shrink to 40% scale and use the complete sprite.
					m_dots[page].rectTransform.localScale = new Vector3(0.4f, 0.4f, 1.0f);
					m_dots[page].sprite = m_dotComplete;
				}
				else if(state == DotStateType.RARE)
				{
					m_dots[page].rectTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
					m_dots[page].sprite = m_dotComplete;
				}
				else if(state == DotStateType.CUSTOM)
				{
					m_dots[page].rectTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
					// Shows the incomplete sprite while any custom character is still locked.
					m_dots[page].sprite = Game.CustomCharacters.GetNumLockedCustoms() > 0 ? m_dotInComplete : m_dotComplete;
				}
				else if(state == DotStateType.PREMIUM)
				{
					m_dots[page].rectTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
					m_dots[page].sprite =  Game.Inventory.IsCharacterUnlocked("magicOrb", true) ? m_dotComplete : m_dotInComplete;
				}
				else
				{
					m_dots[page].rectTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
					// Among the remaining states, only AVAILABLE_COMPLETED gets the complete
					// sprite.
					m_dots[page].sprite =  state != DotStateType.AVAILABLE_COMPLETED ? m_dotInComplete : m_dotComplete;
				}
			}
			else
			{
				m_dots[page].gameObject.SetActive(false);
			}
		}
		else
		{
			Debug.LogError("UIDotNavigation Run out of dots", ((m_dots.Length > 0 ) ? m_dots[0] : null));
		}
	}
}
