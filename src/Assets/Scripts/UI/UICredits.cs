/*
 * Credits screen. Show fills a version label and an id label from backend and build data. The
 * button handlers open social pages or return to the options screen. Each social button passes a
 * handle serialized on the component to NativeUtils, so handles can be changed in the inspector.
 */
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class UICredits : UIScreen
{
	[SerializeField]
	private CreditsRender m_characterRenderPrefab;

    [SerializeField] private Text m_version;
    [SerializeField] private Text m_id;
	private CreditsRender m_characterRender;

    [SerializeField] private string m_twitterDean = "studioDevOne";
    [SerializeField] private string m_twitterMatt = "studioDevTwo";
    [SerializeField] private string m_twitterZander = "studioDevThree";
    [SerializeField] private string m_twitterElle = "studioArtist";

    [SerializeField] private string m_facebookUser = "examplestudio";
    [SerializeField] private string m_instagramUser = "examplestudio";

    //---------------------------------
	public override void Show()
	{
		base.Show ();
        if (m_version.NotNull())
        {
            // Builds "<user id> v<app version> <game version>", then appends the SKU in upper
            // case; an SKU of "gp" ends the text with " GP".
            m_version.text = string.Format("{0} v{1} {2}", Game.Backend.UserId, Application.version, Game.Instance.Version.ToString());
            m_version.text += " " + Game.Instance.SKU.ToUpper();
        }

        if(m_id.NotNull())
        {  
            // The display name is appended only when the player is logged in and on Facebook;
            // otherwise the label is the user id followed by a trailing space.
            m_id.text = Game.Backend.UserId + " " + (!Game.Backend.IsLoggedInAndOnFacebook() ? string.Empty : Game.Backend.PlayerDisplayName);
        }
    }

	//---------------------------------
    public override void Hide()
	{
        base.Hide();
    }

	void Start () {
		
	}
	
	//---------------------------------
	public void FollowDean()
	{		
		NativeUtils.FollowTwitter(m_twitterDean);
	}

	//---------------------------------
	public void FollowMatt()
	{
		NativeUtils.FollowTwitter(m_twitterMatt);
	}

	//---------------------------------
	public void FollowZander()
	{
		NativeUtils.FollowTwitter(m_twitterZander);
	}

	//---------------------------------
	public void FollowElle()
	{
		NativeUtils.FollowTwitter(m_twitterElle);
	}

	//---------------------------------
	public void FacebookPage()
	{
		NativeUtils.FollowFacebook(m_facebookUser);
	}

	//---------------------------------
	public void InstagramPage()
	{
		NativeUtils.FollowInstagram(m_instagramUser);
	}


	//---------------------------------
	public void OnClickedBack()
	{		
		// Back always goes to the options screen, whichever screen opened the credits.
		Game.UI.SwitchScreen(this, Game.UI.Options);
	}
}
