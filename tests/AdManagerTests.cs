using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The ad manager's rules: the interval between ads, and the "no ad" path the IronSource stand-in always takes.
[Collection("Engine")]
public class AdManagerTests
{
	// A provider with an ad always ready, that closes at once (the stand-in never has one).
	class ReadyProvider : AdProviderIronSource
	{
		public List<string> Shown = new List<string>();
		public override bool IsInterstitialReady() { return true; }
		public override bool IsRewardedVideoReady() { return true; }
		/// <summary>
		/// The close comes back before Show returns, so the ad has already closed when the test
		/// looks.
		/// </summary>
		public override void ShowInterstitial(string placement) { Shown.Add(placement); OnInterstitialClosed(); }
		public override void ShowRewardedVideo(string placement) { Shown.Add(placement); OnRewardedVideoClosed(); }
	}

	/// <summary>
	/// Engine state is static, so it is reset first and no time or objects carry over from another
	/// test.
	/// </summary>
	static ProtostarAdManager Make(AdProviderIronSource provider)
	{
		Engine.Reset();
		ProtostarAdManager ads = new GameObject("ads").AddComponent<ProtostarAdManager>();
		ads.RegisterAdProvider(provider);
		ads.Init();
		return ads;
	}

	/// <summary>
	/// Rounds up and adds one frame so at least s seconds pass. With a step of 0.5 s, 2 s would run
	/// 5 frames.
	/// </summary>
	static void Seconds(float s) { Engine.Run(Mathf.CeilToInt(s / Engine.FrameStep) + 1); }

	[Fact]
	public void InterstitialWaitsForTheIntervalSinceTheLastAdClosed()
	{
		ReadyProvider provider = new ReadyProvider();
		ProtostarAdManager ads = Make(provider);
		ads.SetUpdatedAdIntervalStatic(2);
		Assert.False(ads.IsReadyToShowInterstitial("Interstitial_MainMenu"));	// the start counts as an ad closing
		Seconds(2f);
		Assert.True(ads.IsReadyToShowInterstitial("Interstitial_MainMenu"));

		ads.ShowInterstitial("Interstitial_MainMenu");
		ads.ShowInterstitial("Interstitial_MainMenu");	// too soon: not shown
		Assert.Equal(new[] { "Interstitial_MainMenu" }, provider.Shown);
		// The shown ad has just closed, so the 2 s wait starts again from here.
		Assert.True(ads.GetTimeSinceLastAdClose().TotalSeconds < 1);
		Seconds(2f);
		Assert.True(ads.IsReadyToShowInterstitial("Interstitial_MainMenu"));

		ads.SetDefaultIntervalStatic();	// the backend sent none: back to the inspector's (longer) interval
		Assert.False(ads.IsReadyToShowInterstitial("Interstitial_MainMenu"));
	}

	[Fact]
	public void RewardedVideoIntervalCountsFromTheLastRewardedVideoOnly()
	{
		ReadyProvider provider = new ReadyProvider();
		ProtostarAdManager ads = Make(provider);
		ads.SetUpdatedAdIntervalRewarded(5);
		var results = new List<bool>();
		ads.OnRewardedVideoComplete += results.Add;
		// Ready at once, unlike the interstitial: the start does not count against the rewarded
		// interval.
		Assert.True(ads.IsReadyToShowRewardedVideo("RewardedVideo_DailyChallenge"));

		ads.ShowRewardedVideo("RewardedVideo_DailyChallenge");	// closed without the reward event
		Assert.False(ads.IsReadyToShowRewardedVideo("RewardedVideo_DailyChallenge"));
		ads.ShowRewardedVideo("RewardedVideo_DailyChallenge");	// too soon: ends at once, unrewarded
		// The first watch closed without the reward event and the second was refused, so both
		// report false.
		Assert.Equal(new[] { false, false }, results);
		// The refused watch never reached the provider.
		Assert.Single(provider.Shown);
		Seconds(5f);
		Assert.True(ads.IsReadyToShowRewardedVideo("RewardedVideo_DailyChallenge"));
	}

	[Fact]
	public void WithNoAdReadyAWatchEndsUnrewardedAndAudioIsNotSuppressed()
	{
		ProtostarAdManager ads = Make(new AdProviderIronSource());
		var results = new List<bool>();
		ads.OnRewardedVideoComplete += results.Add;
		Seconds(1f);
		Assert.False(ads.IsReadyToShowRewardedVideo("RewardedVideo_second"));
		ads.ShowRewardedVideo("RewardedVideo_second");
		Assert.Equal(new[] { false }, results);
		Assert.False(ads.IsShowingRewardedVideo());
		Assert.False(ads.ShouldSuppressAudio());
	}
}
