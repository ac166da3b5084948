using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's own card in the daily challenge leaderboard: name, picture, best time today, total stars and the
/// days towards the multi-day prize. AwardStar banks the star won by completing today's challenge (and the multi-day
/// prize when that star completes the run of days).
/// </summary>
public class UIPlayerProfile : MonoBehaviour
{
	[SerializeField] private Text m_profileName;
	[SerializeField] private RawImage m_profilePic;
	[SerializeField] private Text m_profileScore;
	[SerializeField] private Text m_profileTotalStars;
	[SerializeField] private Image[] m_dayStars;
	[SerializeField] private GameObject m_starAwardEffect;

	public void Show()
	{
		gameObject.SetActive(true);

		m_profileName.text = Game.Backend.PlayerDisplayName;
		m_profilePic.texture = Game.Backend.PlayerPic();

		long best = Game.DailyChallengeManager.GetBestScore();
		if (best >= 0)
		{
			m_profileScore.text = UILeaderboard.FormatTime(CharacterDefines.DecodeScore(best));
		}
		else
		{
			m_profileScore.SetLocalisionTerm("GAME/SCORE_UNSET");
		}

		m_starAwardEffect.SetActive(false);
		UpdateStars();
	}

	public void AwardStar()
	{
		if (Game.DailyChallengeManager.NeedToAwardStar)
		{
			Game.DailyChallengeManager.FinalizeDailyPrize();
			if (Game.DailyChallengeManager.NeedToAwardMultidayPrize)
			{
				Game.Offers.RewardMultidayOffer();
				Game.DailyChallengeManager.FinalizeMultidayPrize();
			}
			m_starAwardEffect.SetActive(true);
			Sound.Play(SoundDefines.DAILY_STAR_STING_0);
			UpdateStars();
		}
	}

	private void UpdateStars()
	{
		m_profileTotalStars.text = Game.DailyChallengeManager.GetTotalStars().ToString();
		int days = Game.DailyChallengeManager.GetDaysCompleted();
		for (int i = 0; i < m_dayStars.Length; ++i)
		{
			m_dayStars[i].enabled = i < days;
		}
	}
}
