/*
 * Both handlers mark the Facebook incentive as seen and reset the leaderboard screen; the login
 * handler also starts the Facebook connect.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILoginIncentive : MonoBehaviour
{
	public void OnLogin()
	{
		Game.Save.FirstTimeEvents.RegisterTutorialEvent(HintDefines.FACEBOOK_INCENTIVE);
		Game.UI.ChallengeTitle.Leaderboard.SetUpScreen(false);
		Game.UI.ChallengeTitle.Leaderboard.OnPressFacebookConnect();
	}

	public void OnBack()
	{
		Game.Save.FirstTimeEvents.RegisterTutorialEvent(HintDefines.FACEBOOK_INCENTIVE);
		Game.UI.ChallengeTitle.Leaderboard.SetUpScreen(false);
	}

	void Start()
	{
	
	}

	void Update()
	{
	
	}
}
