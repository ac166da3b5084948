using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The daily challenge's info panel: today's challenge name, the time till the next one and the world's figures for it
/// (players, average and top time); opened as "new challenge" the first time a challenge is seen.
/// </summary>
public class UIGeneralInfo : MonoBehaviour
{
	[SerializeField] private Text m_challengeName;
	[SerializeField] private Text m_timeTillNext;
	[SerializeField] private Text m_entries;
	[SerializeField] private Text m_average;
	[SerializeField] private Text m_top;
	[SerializeField] private GameObject m_newChallengeHeading;
	[SerializeField] private GameObject m_infoHeading;

	private StringBuilder m_textBuild = new StringBuilder(16);

	private void OnEnable()
	{
		SetUpPanel();
	}

	public void SetUpPanel()
	{
		m_challengeName.text = Game.DailyChallengeManager.CurrentChallengeName;
		m_textBuild.FormatTimer(Game.DailyChallengeManager.GetTimeTillRollover(), ExtensionsStringBuilder.TimerComponent.SECONDS, ExtensionsStringBuilder.TimerComponent.HOURS);
		m_timeTillNext.text = m_textBuild.ToString();
		UpdateStats();
	}

	public void SetFirstTime(bool newChallenge)
	{
		m_newChallengeHeading.SetActive(newChallenge);
		m_infoHeading.SetActive(!newChallenge);
	}

	public void UpdateStats()
	{
		DailyChallengeManager.DailyChallengeStats stats = Game.DailyChallengeManager.GetCurrentChallengeStats();
		bool hasStats = stats.NotNull() && stats.entries > 0;
		m_entries.text = hasStats ? stats.entries.ToString() : "-";
		m_average.text = hasStats && stats.avg >= 0 ? UILeaderboard.FormatTime(stats.avg) : "-";
		m_top.text = hasStats && stats.top >= 0 ? UILeaderboard.FormatTime(stats.top) : "-";
	}
}
