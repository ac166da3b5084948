/*
 * Shows one leaderboard row. SetInfo fills in the name, the decoded time, the avatar, the name
 * colour and a prize icon from a GameServices row, and keeps the row and the parent UILeaderboard.
 * The press handlers route back to that parent, choosing the player's own profile or a friend
 * profile mode from the challenge state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using P31RestKit;

public class UILeaderboardEntry : MonoBehaviour
{
	[SerializeField] private GameObject m_backing;
	/// <summary>
	/// Set by SetParent or SetInfo; the press handlers need it set before they are used.
	/// </summary>
	[NonSerialized] private UILeaderboard m_parent;
	[SerializeField] private RawImage m_profilePic;
	[SerializeField] private Image m_prizePic;
	[SerializeField] private Text m_playerName;
	[SerializeField] private Text m_score;

	private GameServices.LeaderboardBase.GameServicesLeaderboardRow m_currentEntry;
	private bool m_isPlayer;

	public void SetParent(UILeaderboard parent)
	{
		m_parent = parent;
	}

	public GameObject Backing { get { return m_backing; } }
	public bool HasProfilePic { get { return m_profilePic.texture != null; } }
	public Image PrizePic { get { return m_prizePic; } }
	public Text PlayerName { get { return m_playerName; } }

	public void OnPressProfileInfo()
	{
		if(m_isPlayer)
		{
			m_parent.ToPlayerProfile();
		}
		else
		{
			// The challenge state is looked up by PlayFab id. States other than the three listed
			// do nothing, and the score is truncated to int for the profile.
			switch(Game.Backend.FacebookChallenges.GetStateByPlayfabId(m_currentEntry.PlayerId))
			{
				case BackendManager.FacebookChallengesNew.ChallengeState.NONE:
				case BackendManager.FacebookChallengesNew.ChallengeState.BEATEN:
					m_parent.ShowFriendProfile(m_currentEntry.PlayerId, (int)m_currentEntry.Score, UIFriendProfile.ModeType.NORMAL);
					break;
				case BackendManager.FacebookChallengesNew.ChallengeState.CHALLENGED_BY:
					m_parent.ShowFriendProfile(m_currentEntry.PlayerId, (int)m_currentEntry.Score, UIFriendProfile.ModeType.CHALLENGED);
					break;
			}
		}
	}

	public void OnPressWorldAverageInfo()
	{
		m_parent.ToWorldInfo();
	}

	internal void SetInfo(UILeaderboard uILeaderboard, GameServices.LeaderboardBase.GameServicesLeaderboardRow row, bool isPlayer, bool isWorld = false)
	{
		m_currentEntry = row;
		m_parent = uILeaderboard;

		PlayerName.text = row.PlayerName;
		// An empty name triggers a friend list refresh; the row keeps showing the empty name for
		// now.
		if(row.PlayerName.IsNullOrEmpty())
		{
			Game.Backend.TriggerFriendListRefresh();
		}
		// A score of -1 means unset. Any other score packs a time offset, a break count and a hat,
		// and only the time is displayed.
		if(row.Score != -1)
		{
			int timeOffset;
			int breakCount;
			HatDefines.HatId hat;
			CharacterDefines.DecodeScore(row.Score, out timeOffset, out breakCount, out hat);
			m_score.text = UILeaderboard.FormatTime(timeOffset);
		}
		else
		{
			if(isWorld)
			{
				m_score.text = StringTable.Localise("GAME/CALCULATING");
			}
			else
			{
				m_score.text = StringTable.Localise("GAME/SCORE_UNSET");
			}
		}

		// profile pic
		if(m_profilePic != null)
		{
			if(row.Avatar != null)
			{
				m_profilePic.texture = row.Avatar;
			}
			else
			{
				m_profilePic.texture = Game.UI.DefaultPlayerPic;
			}
		}

		// name text
		if(isPlayer)
		{
			// World rows that aren't the player keep whatever colour the Text already had.
			PlayerName.color = Color.yellow;
		}
		else if(!isWorld)
		{
			PlayerName.color = Game.Level.ChallengeColors.GetLightTextColor();
		}

		m_isPlayer = isPlayer;

		// prize pic
		if(m_prizePic != null)
		{
			// The first matching condition wins: world beaten, random character, crown missing,
			// then world-average prize. If none match, the sprite is left unchanged.
			if(Game.DailyChallengeManager.HasBeatenWorldScore)
			{
				m_prizePic.sprite = uILeaderboard.WorldBeatenIcon;
			}
			else if(Game.Instance.HasRandomCharacterSelected())
			{
				m_prizePic.sprite = Game.UI.ChallengeTitle.Leaderboard.UnknownIcon;
			}
			else if(!Game.Inventory.HasCurrentCharacterGotHat(HatDefines.HatId.CROWN))
			{
				m_prizePic.sprite = Game.UI.ChallengeTitle.Leaderboard.CrownIcon;
			}
			else if(Game.Offers.CurrentWorldAveragePrize != null)
			{
				m_prizePic.sprite = Game.Offers.CurrentWorldAveragePrize.m_icon;
			}
		}
	}

	internal void UpdateProfilePic(Texture2D pic)
	{
		m_profilePic.texture = pic;
	}

	public string PlayerId { get { return m_currentEntry.PlayerId; } }
}
