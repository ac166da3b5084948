using UnityEngine;

/// <summary>
/// Serializable so these values can be edited in the Unity inspector.
/// </summary>
[System.Serializable]
/// <summary>Structure containing  variables used in rate dialog</summary>
public class RateMeSettings
{
	[SerializeField]
	public string		buttonOk	= "OK";			/// Postive button text
	[SerializeField]
	public string		buttonLater	= "NOT_NOW";	/// Neutral button text
	[SerializeField]
	public string		buttonNo	= "NEVER";		/// Negative button text
	
	[SerializeField]
	public int			requestInterval	= 40;			/// The request interval
	
	/// <summary>
	/// The market scheme opens the Play Store app directly.
	/// </summary>
	[SerializeField]
	public string androidRateUrl	= "market://details?id=com.example.sling";

	[SerializeField]
	public string title 			= "RATE_GAME_TITLE";
	[SerializeField]
	public string negativeTitle		= "RATE_GAME_NAGATIVE_TITLE";
	[SerializeField]
	public string message			= "RATE_GAME_MESSAGE";
	[SerializeField]
	public string message_nagative	= "RATE_GAME_MESSAGE_NEGATIVE";
	[SerializeField]
	public string message_feedback_button = "RATE_GAME_FEEDBACK_BUTTON";
	
};
