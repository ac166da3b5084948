// Stand-in for the IronSource ads SDK: there is never an ad to show (nothing is ready, a show does nothing);
// the calls are accepted so that the game takes its own "no ad" paths.
public partial class IronSource
{
	private static readonly IronSource s_agent = new IronSource();

	public static IronSource Agent
	{
		get { return s_agent; }
	}

	public void init(string appKey)
	{
	}

	public void onApplicationPause(bool isPaused)
	{
	}

	public bool isRewardedVideoAvailable()
	{
		// Always false; the SDK reports true once one is loaded.
		return false;
	}

	public bool isInterstitialReady()
	{
		return false;
	}

	public void loadInterstitial()
	{
	}

	public void showRewardedVideo(string placementName)
	{
	}

	public void showInterstitial(string placementName)
	{
	}
}
