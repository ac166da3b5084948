/*
 * Fills a friend's profile panel for one of four modes. It sets the name, picture, score text and
 * friend character render, and chooses which of the back, send-challenge and continue buttons
 * appear. A raw score of -1 means no score; any other value is decoded into a time, character
 * index and hat. OnChallengeFriend sends a request and disables its button.
 * OnChallengeFriendComplete then shows the sent label on success or re-enables the button on
 * failure. OnDisable releases the render unless the game is quitting.
 */
using UnityEngine;
using UnityEngine.UI;
using Valteren.KongRender;

public class UIFriendProfile : MonoBehaviour 
{
    public enum ModeType
    {
        NORMAL,
        NEW_CHALLENGE,
        CHALLENGED,
		NEW_CHALLENGE_BEATEN
    }

	[SerializeField]
    private GameObject m_todayInfo;

	[SerializeField]
    private GameObject m_challengeInfo;

    [SerializeField]
    private Text m_profileName;

    [SerializeField]
    private Text m_profileScore;

    [SerializeField]
    private Text m_profileScoreChallenge;

    [SerializeField]
    private Text m_profileStatusChallenge;

    [SerializeField]
    private Text m_profileTotalStars;

    [SerializeField]
    private Text m_profileStatus;

    [SerializeField]
    private RawImage m_profilePic;

    [SerializeField]
    private UIButton m_sendChallengeButton;

    [SerializeField]
    private Text m_sendChallengeButtonText;

    [SerializeField]
    private UIButton m_continueButton;

    [SerializeField]
    private UIButton m_backButton;

    /// <summary>
    /// Kept from Show so OnChallengeFriend knows whom to send the request to.
    /// </summary>
    private string m_playerId;

    private long m_rawScore;

    /// <summary>
    /// Localisation keys shown on the send-challenge button.
    /// </summary>
    private const string CHALLENGE_STRING_DEFAULT = "GAME/SEND_CHALLENGE";
    private const string CHALLENGE_STRING_SENT = "GAME/CHALLENGE_SENT";
    
    private ModeType m_currentMode = ModeType.NORMAL;

    internal void Show(string playfabId, long rawScore, ModeType mode)
    {
        // Initialises the buttons on every Show.
        m_backButton.Init();
        m_sendChallengeButton.Init();
        m_continueButton.Init();

        m_currentMode = mode;

        gameObject.SetActive(true);

        m_rawScore = rawScore;
        m_playerId = playfabId;

        string playerName = Game.Backend.GetPlayerNameByPlayFabId(playfabId);

        m_profileName.text = playerName;
        m_profilePic.texture = Game.Backend.GetFriendPic(playfabId);
        
        // Both challenge modes use the challenge panel. NEW_CHALLENGE shows only Continue and
        // makes the kong cheer. CHALLENGED shows Back and a disabled send button.
        if (mode == ModeType.NEW_CHALLENGE || mode == ModeType.CHALLENGED)
        {
			m_todayInfo.SetActive(false);
			m_challengeInfo.SetActive(true);

            // -1 marks a friend with no score; the render is then left unchanged.
            if (rawScore != -1)
            {
                int outScore;
                int inCharacter;
                HatDefines.HatId inHat;

                CharacterDefines.DecodeScore(rawScore, out outScore, out inCharacter, out inHat);

                m_profileScoreChallenge.text = UILeaderboard.FormatTime(outScore);

                Game.Level.FriendKongRender.Show(Game.Inventory.GetCharacterByIndex(inCharacter), inHat);
                if (mode == ModeType.NEW_CHALLENGE)
                {
                    Game.Level.FriendKongRender.CheerKong();
                }
            }
            else
            {
                m_profileScoreChallenge.text = StringTable.Localise("GAME/SCORE_UNSET");
            }

            string challengeText = StringTable.Localise(TermDefines.CHALLENGE_RECEIVED);
            // Formatting is skipped when localisation returns empty; the player name is the first
            // format argument.
            if ( challengeText.NotNullOrEmpty() ) 
            {
                m_profileStatusChallenge.text = string.Format( challengeText , playerName );  
            }

            if (mode == ModeType.NEW_CHALLENGE)
            {
                m_backButton.transform.parent.gameObject.SetActive(false);
                m_sendChallengeButton.transform.parent.gameObject.SetActive(false);
                m_continueButton.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                m_backButton.transform.parent.gameObject.SetActive(true);
                m_sendChallengeButton.transform.parent.gameObject.SetActive(true);
                m_sendChallengeButton.DisableButton();
                m_continueButton.transform.parent.gameObject.SetActive(false);
            }
        }
        else if(mode == ModeType.NEW_CHALLENGE_BEATEN)
        {
			// The beaten mode plays the star sting, explodes the friend render, hides Back and
			// enables sending a counter-challenge.
			m_todayInfo.SetActive(true);
			m_challengeInfo.SetActive(false);

			if (rawScore != -1)
            {
                int outScore;
                int inCharacter;
                HatDefines.HatId inHat;

                CharacterDefines.DecodeScore(rawScore, out outScore, out inCharacter, out inHat);

                m_profileScore.text = UILeaderboard.FormatTime(outScore);

                Game.Level.FriendKongRender.Show(Game.Inventory.GetCharacterByIndex(inCharacter), inHat);
                Sound.Play(SoundDefines.DAILY_STAR_STING_0);
    			Game.Level.FriendKongRender.ExplodeKong();

            }
            else
            {
                m_profileScore.text = StringTable.Localise("GAME/SCORE_UNSET");
            }

            m_profileStatus.text = string.Format(StringTable.Localise( TermDefines.DAILY_FB_CHALLENGE_BEATEN_MSG) , playerName );

            m_backButton.transform.parent.gameObject.SetActive(false);
            m_sendChallengeButton.transform.parent.gameObject.SetActive(true);
            m_continueButton.transform.parent.gameObject.SetActive(true);

            m_sendChallengeButton.EnableButton();
            m_sendChallengeButtonText.SetLocalisionTerm(CHALLENGE_STRING_DEFAULT);
        }
        else
        {
			m_todayInfo.SetActive(true);
			m_challengeInfo.SetActive(false);

            m_backButton.transform.parent.gameObject.SetActive(true);
            m_sendChallengeButton.transform.parent.gameObject.SetActive(true);
            m_continueButton.transform.parent.gameObject.SetActive(false);

            int totalStars = Game.DailyChallengeManager.GetFriendStars(playfabId);
            // A negative star count is shown as "???".
            if (totalStars >= 0)
            {
			    m_profileTotalStars.text = totalStars.ToString();
            }
            else
            {
                m_profileTotalStars.text = "???";
            }

            if (rawScore != -1)
            {
                int outScore;
                int inCharacter;
                HatDefines.HatId inHat;

                CharacterDefines.DecodeScore(rawScore, out outScore, out inCharacter, out inHat);

                m_profileScore.text = UILeaderboard.FormatTime(outScore);

                Game.Level.FriendKongRender.Show(Game.Inventory.GetCharacterByIndex(inCharacter), inHat);
            }
            else
            {
                m_profileScore.text = StringTable.Localise("GAME/SCORE_UNSET");
            }

            // Compares the player's best score with the friend's raw encoded value. It is true
            // when the friend has no score or the best is lower.
            bool hasNotBeenBeatenBefore = rawScore == -1 || Game.DailyChallengeManager.GetBestScore() < rawScore;

            // Sending is possible only after today's challenge is completed and this test passes;
            // otherwise the button stays disabled.
            if (Game.DailyChallengeManager.IsCompleted() && hasNotBeenBeatenBefore)
            {
                string challengeText = StringTable.Localise("GAME/CHALLENGE_WINNING");
                if (challengeText.NotNullOrEmpty())
                {
                    m_profileStatus.text = string.Format(challengeText, playerName);
                }

                Debug.Log("Challenge State " + Game.Backend.FacebookChallenges.GetStateByPlayfabId(playfabId));

                // A challenge already in CHALLENGING state keeps the button disabled with the sent
                // label.
                if (Game.Backend.FacebookChallenges.GetStateByPlayfabId(playfabId) == BackendManager.FacebookChallengesNew.ChallengeState.CHALLENGING)
                {
                    m_sendChallengeButtonText.SetLocalisionTerm(CHALLENGE_STRING_SENT);
                    m_sendChallengeButton.DisableButton();
                }
                else
                {
                    m_sendChallengeButton.EnableButton();
                    m_sendChallengeButtonText.SetLocalisionTerm(CHALLENGE_STRING_DEFAULT);
                }
            }
            else
            {
                string challengeText = StringTable.Localise("GAME/TRY_BEAT_FRIEND");
                if (challengeText.NotNullOrEmpty())
                {
                    m_profileStatus.text = string.Format(challengeText, playerName);
                }

                m_sendChallengeButtonText.SetLocalisionTerm(CHALLENGE_STRING_DEFAULT);
                m_sendChallengeButton.DisableButton();
            }
        }
    }
    
    public void OnChallengeFriend()
    {
        // The request carries the player's best score and the current seed.
        int seed = Game.DailyChallengeManager.CurrentChallengeSeed;

        BackendManager.FacebookChallengeData challengeData = new BackendManager.FacebookChallengeData();
        challengeData.score = Game.DailyChallengeManager.GetBestScore();
        challengeData.challengeSeed = seed;
		// The send time is stored as a UTC string.
		challengeData.sendTime = System.DateTime.Now.ToUniversalTime().ToString();

        string message = string.Format(StringTable.Localise(TermDefines.DAILY_FB_CHALLENGE_MSG) , Game.DailyChallengeManager.CurrentChallengeName );

        Debug.Log("Sending Challenge to " + m_playerId);

        Game.Backend.FacebookSendRequest(m_playerId, message, challengeData, OnChallengeFriendComplete);

        // Disabled at once so more taps do nothing until OnChallengeFriendComplete decides its
        // state.
        m_sendChallengeButton.DisableButton();
    }

    private void OnChallengeFriendComplete(bool result)
    {
        Debug.Log("OnChallengeFriendComplete \n" + result);

        if (result)
        {
            m_sendChallengeButtonText.SetLocalisionTerm(CHALLENGE_STRING_SENT);
            m_sendChallengeButton.DisableButton();
        }
        else
        {
            m_sendChallengeButton.EnableButton();
            m_sendChallengeButtonText.SetLocalisionTerm(CHALLENGE_STRING_DEFAULT);
        }
    }

	public void OnDisable()
	{
        // The release is skipped while the game is quitting.
        if (!Game.Instance.IsQuitting)
        {
            Game.Level.FriendKongRender.Release();
        }
	}
}
