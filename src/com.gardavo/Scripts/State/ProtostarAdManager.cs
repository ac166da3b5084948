using System;
using UnityEngine;

/// <summary>
/// The game's ad manager (a component of the Game prefab): shows interstitials and rewarded videos through its
/// provider. The interval rule: an interstitial shows only once the static interval has passed since the last ad
/// closed (the start of the app counts as one), a rewarded video only once the rewarded interval has passed since the
/// last rewarded video closed. The intervals, in seconds, are the inspector defaults unless the backend's title data
/// sets others. Audio is suppressed while an ad shows.
/// </summary>
public class ProtostarAdManager : MonoBehaviour
{
	/// <summary>Seconds between tries to load an interstitial while none is ready.</summary>
	private const float LOAD_RETRY_INTERVAL = 30f;

	[SerializeField]
	private string m_appKey = string.Empty;
	[SerializeField]
	private int m_defaultIntervalStatic = 180;
	[SerializeField]
	private int m_defaultIntervalRewarded = 0;

	/// <summary>Raised when a rewarded video ends: true when it earned its reward, false when there was none or it was skipped.</summary>
	public Action<bool> OnRewardedVideoComplete = delegate { };

	private AdProviderIronSource m_provider;
	private int m_intervalStatic;
	private int m_intervalRewarded;
	private float m_lastAdCloseTime;
	/// <summary>
	/// Negative infinity lets the first rewarded video pass any interval: now minus it is infinite.
	/// </summary>
	private float m_lastRewardedCloseTime = float.NegativeInfinity;
	/// <summary>
	/// So the first UpdateAds while not playing asks for a load at once.
	/// </summary>
	private float m_lastLoadTime = float.NegativeInfinity;
	private bool m_showingInterstitial;
	private bool m_showingRewarded;

	public void RegisterAdProvider(AdProviderIronSource provider)
	{
		m_provider = provider;
	}

	public void Init()
	{
		SetDefaultIntervalStatic();
		SetDefaultIntervalRewarded();
		// The app's start counts as an ad close: with the default 180, the first interstitial
		// waits three minutes.
		m_lastAdCloseTime = Time.realtimeSinceStartup;
		if (m_provider != null)
		{
			m_provider.Init(this, m_appKey);
		}
	}

	private void OnDestroy()
	{
		if (m_provider != null)
		{
			m_provider.Destroy();
		}
	}

	/// <summary>Keeps an interstitial loading while the player is not playing.</summary>
	public void UpdateAds(bool isPlaying)
	{
		if (m_provider != null && !isPlaying && !IsShowingAd() && !m_provider.IsInterstitialReady()
		    && Time.realtimeSinceStartup - m_lastLoadTime >= LOAD_RETRY_INTERVAL)
		{
			PrepareInterstitial();
		}
	}

	public void PrepareInterstitial()
	{
		if (m_provider != null)
		{
			// Stamped before the load is asked, so a load that fails is retried at most every 30
			// seconds.
			m_lastLoadTime = Time.realtimeSinceStartup;
			m_provider.LoadInterstitial();
		}
	}

	#region Intervals
	public void SetDefaultIntervalStatic() { m_intervalStatic = m_defaultIntervalStatic; }
	public void SetDefaultIntervalRewarded() { m_intervalRewarded = m_defaultIntervalRewarded; }
	/// <summary>
	/// Backend values are taken unchecked; zero or less means no wait.
	/// </summary>
	public void SetUpdatedAdIntervalStatic(int seconds) { m_intervalStatic = seconds; }
	public void SetUpdatedAdIntervalRewarded(int seconds) { m_intervalRewarded = seconds; }

	public TimeSpan GetTimeSinceLastAdClose()
	{
		return TimeSpan.FromSeconds(Time.realtimeSinceStartup - m_lastAdCloseTime);
	}
	#endregion

	public bool IsReadyToShowInterstitial(string placement)
	{
		return m_provider != null && !IsShowingAd()
		       && GetTimeSinceLastAdClose().TotalSeconds >= m_intervalStatic
		       && m_provider.IsInterstitialReady();
	}

	public bool IsReadyToShowRewardedVideo(string placement)
	{
		return m_provider != null && !IsShowingAd()
		       && Time.realtimeSinceStartup - m_lastRewardedCloseTime >= m_intervalRewarded
		       && m_provider.IsRewardedVideoReady();
	}

	public void ShowInterstitial(string placement)
	{
		if (IsReadyToShowInterstitial(placement))
		{
			m_showingInterstitial = true;
			m_provider.ShowInterstitial(placement);
		}
	}

	/// <summary>Shows a rewarded video; with none ready the watch ends at once unrewarded.</summary>
	public void ShowRewardedVideo(string placement)
	{
		if (IsReadyToShowRewardedVideo(placement))
		{
			m_showingRewarded = true;
			m_provider.ShowRewardedVideo(placement);
		}
		else
		{
			// Callers get one completion either way: false at once when the video cannot show.
			OnRewardedVideoComplete(false);
		}
	}

	/// <summary>The provider's call when an ad has closed.</summary>
	public void OnAdClosed(bool rewardedVideo, bool rewarded)
	{
		// Every close, rewarded or not, restarts the interstitial interval.
		m_lastAdCloseTime = Time.realtimeSinceStartup;
		m_showingInterstitial = false;
		if (rewardedVideo)
		{
			m_lastRewardedCloseTime = m_lastAdCloseTime;
			m_showingRewarded = false;
			// Raised after the flags are cleared, so its handler may already show another ad.
			OnRewardedVideoComplete(rewarded);
		}
	}

	public bool IsShowingRewardedVideo()
	{
		return m_showingRewarded;
	}

	private bool IsShowingAd()
	{
		return m_showingInterstitial || m_showingRewarded;
	}

	public bool ShouldSuppressAudio()
	{
		return IsShowingAd();
	}

	/// <summary>Nothing to hold: the SDK is paused by Game.OnApplicationPause.</summary>
	public void LeaveApp()
	{
	}

	/// <summary>An interstitial loaded before the app was left may have expired: load a fresh one.</summary>
	public void ReturnToApp()
	{
		if (m_provider != null && !IsShowingAd() && !m_provider.IsInterstitialReady())
		{
			PrepareInterstitial();
		}
	}
}
