/// <summary>
/// The ad manager's IronSource provider: asks the IronSource SDK whether an interstitial or a rewarded video is
/// ready, shows them, and tells the manager when an ad closes (and whether a rewarded video earned its reward).
/// </summary>
public class AdProviderIronSource
{
	private ProtostarAdManager m_manager;
	/// <summary>
	/// Cleared when a rewarded video starts or fails to show and set by the reward event, so the
	/// close reports only a reward earned during that showing.
	/// </summary>
	private bool m_rewarded;

	public virtual void Init(ProtostarAdManager manager, string appKey)
	{
		m_manager = manager;
		IronSourceEvents.onInterstitialAdClosedEvent += OnInterstitialClosed;
		IronSourceEvents.onRewardedVideoAdRewardedEvent += OnRewardedVideoRewarded;
		IronSourceEvents.onRewardedVideoAdClosedEvent += OnRewardedVideoClosed;
		IronSourceEvents.onInterstitialAdShowFailedEvent += OnInterstitialShowFailed;
		IronSourceEvents.onRewardedVideoAdShowFailedEvent += OnRewardedVideoShowFailed;
		IronSource.Agent.init(appKey);
	}

	/// <summary>
	/// Removes the five handlers Init added; the manager calls this from OnDestroy, so the static
	/// SDK events stop reaching a destroyed manager.
	/// </summary>
	public virtual void Destroy()
	{
		IronSourceEvents.onInterstitialAdClosedEvent -= OnInterstitialClosed;
		IronSourceEvents.onRewardedVideoAdRewardedEvent -= OnRewardedVideoRewarded;
		IronSourceEvents.onRewardedVideoAdClosedEvent -= OnRewardedVideoClosed;
		IronSourceEvents.onInterstitialAdShowFailedEvent -= OnInterstitialShowFailed;
		IronSourceEvents.onRewardedVideoAdShowFailedEvent -= OnRewardedVideoShowFailed;
	}

	public virtual bool IsInterstitialReady()
	{
		return IronSource.Agent.isInterstitialReady();
	}

	public virtual bool IsRewardedVideoReady()
	{
		return IronSource.Agent.isRewardedVideoAvailable();
	}

	public virtual void LoadInterstitial()
	{
		IronSource.Agent.loadInterstitial();
	}

	public virtual void ShowInterstitial(string placement)
	{
		IronSource.Agent.showInterstitial(placement);
	}

	public virtual void ShowRewardedVideo(string placement)
	{
		// Reset so an earlier video's reward cannot carry over into this one.
		m_rewarded = false;
		IronSource.Agent.showRewardedVideo(placement);
	}

	protected void OnInterstitialClosed()
	{
		m_manager.OnAdClosed(false, false);
	}

	/// <summary>
	/// A failed show is reported as a close, so the manager clears its showing flag and restarts
	/// the interval.
	/// </summary>
	private void OnInterstitialShowFailed(IronSourceError error)
	{
		OnInterstitialClosed();
	}

	private void OnRewardedVideoShowFailed(IronSourceError error)
	{
		m_rewarded = false;
		// The manager then raises OnRewardedVideoComplete(false).
		OnRewardedVideoClosed();
	}

	private void OnRewardedVideoRewarded(string placement)
	{
		m_rewarded = true;
	}

	protected void OnRewardedVideoClosed()
	{
		// Only a reward event received before this close counts.
		m_manager.OnAdClosed(true, m_rewarded);
	}
}
