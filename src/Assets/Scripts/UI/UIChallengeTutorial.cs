/*
 * Drives a paged tutorial panel. OnEnable sizes the dot indicator, initialises both buttons and
 * draws the current page. OnNextPage and OnPreviousPage step the page index and clamp it, then
 * SetupPage redraws everything from that index. Each page before the last shows a sprite picked by
 * its index and localised text from m_tutorialStrings; the last page hides both and shows
 * m_finalImage instead. OnEnable does not reset m_currentPage, so re-enabling the panel resumes on
 * the page it left.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIChallengeTutorial : MonoBehaviour
{
	[SerializeField]
	private UIButton m_nextButton;

	[SerializeField]
	private UIButton m_previousButton;

	[SerializeField]
	private Image m_normalImage;
	
	[SerializeField]
	private Text m_normalText;

	[SerializeField]
	private GameObject m_finalImage;

	[SerializeField]
	private UIDotNavigation m_dots;

	/// <summary>
	/// Indexed by page number. It needs at least numPages - 1 entries, because SetupPage reads the
	/// entry for every page before the last. A null entry leaves the previous page's text in place.
	/// </summary>
	[SerializeField]
	private string[] m_tutorialStrings;
	private int m_currentPage;

	// Needs to include the final extra page
	private int numPages = 5;


	public void OnEnable()
	{
		m_dots.SetNumPages(numPages);		
		m_nextButton.Init();
		m_previousButton.Init();
		SetupPage();
	}

	public void OnNextPage()
	{
		m_currentPage++;
		// Clamps to the last index: with numPages = 5, pressing next on page 4 stays on 4.
		m_currentPage = Mathf.Min(numPages-1, m_currentPage);
		SetupPage();
	}

	public void OnPreviousPage()
	{
		m_currentPage--;
		m_currentPage = Mathf.Max(0, m_currentPage);
		SetupPage();
	}


	private void SetupPage()
	{
		m_dots.SetSelectedPage(m_currentPage);

		// Final page
		if(m_currentPage >= numPages - 1)
		{
			m_nextButton.DisableButton();
			Game.UI.ChallengeTitle.Leaderboard.PulseGeneralInfo();
			m_normalImage.gameObject.SetActive(false);
			m_normalText.gameObject.SetActive(false);
			m_finalImage.gameObject.SetActive(true);			
		}
		else
		{
			m_nextButton.EnableButton();
			m_normalImage.gameObject.SetActive(true);
			m_normalText.gameObject.SetActive(true);
			m_finalImage.gameObject.SetActive(false);			

			// Only indices 0 to 3 have sprites, which with numPages = 5 covers every non-final
			// page. Raising numPages without adding cases leaves the prior sprite showing.
			switch(m_currentPage)
			{
				case 0:
				{
					m_normalImage.sprite = UIResourceTextures.GetResourceSprite(UIResourceTextures.Texture.dailyTutorials0);
					break;
				}

				case 1:
				{
					m_normalImage.sprite = UIResourceTextures.GetResourceSprite(UIResourceTextures.Texture.dailyTutorials1);
					break;
				}

				case 2:
				{
					m_normalImage.sprite = UIResourceTextures.GetResourceSprite(UIResourceTextures.Texture.dailyTutorials2);
					break;
				}

				case 3:
				{
					m_normalImage.sprite = UIResourceTextures.GetResourceSprite(UIResourceTextures.Texture.dailyTutorials3);
					break;
				}
			}

			if(m_tutorialStrings[m_currentPage] != null)
			{
				m_normalText.text = StringTable.Localise(m_tutorialStrings[m_currentPage], false);
			}

			if(m_currentPage <= 0)
			{
				m_previousButton.DisableButton();
			}
			else
			{
				m_previousButton.EnableButton();
			}
		}
	}
}
