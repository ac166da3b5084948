using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The daily challenge panel for beating the world's average time: the world time, the player's best, and the prize
/// (the crown put on the kong when the score was submitted, else the world-average coin prize, given when shown).
/// </summary>
public class UIWorldInfo : MonoBehaviour
{
	[SerializeField] private Text m_worldScore;
	[SerializeField] private Text m_playerScore;
	[SerializeField] private GameObject m_crownPrize;
	[SerializeField] private GameObject m_coinPrize;

	private void OnEnable()
	{
		if (Game.DailyChallengeManager.NeedToAwardBeatWorldBest)
		{
			bool crown = Game.DailyChallengeManager.NeedToAwardWorldBestCrown;
			m_crownPrize.SetActive(crown);
			m_coinPrize.SetActive(!crown);
			if (!crown)
			{
				Game.Offers.RewardWorldAveragePrize();
			}
			Game.DailyChallengeManager.OnDidBeatWorldBestFanfare();
		}
		SetUpPanel();
	}

	public void SetUpPanel()
	{
		int world = Game.DailyChallengeManager.GetCurrentWorldScore();
		if (world > 0)
		{
			m_worldScore.text = UILeaderboard.FormatTime(world);
		}
		else
		{
			m_worldScore.SetLocalisionTerm("GAME/SCORE_UNSET");
		}

		long best = Game.DailyChallengeManager.GetBestScore();
		if (best >= 0)
		{
			m_playerScore.text = UILeaderboard.FormatTime(CharacterDefines.DecodeScore(best));
		}
		else
		{
			m_playerScore.SetLocalisionTerm("GAME/SCORE_UNSET");
		}
	}
}
