// Stand-in for the IronSource ads SDK's callbacks (IronSourceEvents): the events an ad raises when it closes or
// rewards the player, or when it fails to show. The stand-in never shows an ad, so none of them is ever raised.
using System;

public class IronSourceError
{
}

public static class IronSourceEvents
{
#pragma warning disable CS0067 // never raised: the stand-in has no ad to show
	public static event Action onInterstitialAdClosedEvent;
	public static event Action onRewardedVideoAdClosedEvent;
	public static event Action<string> onRewardedVideoAdRewardedEvent;
	public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
	public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
#pragma warning restore CS0067
}
