using UnityEngine;

/// <summary>
/// Coin tally hander component
///
/// current use: Level Complete
/// </summary>
[System.Serializable]
public class CoinTallyProps
{
	// how fast does the coin counter count when animating, normalised by the coin tally score
	// default the count takes 1 second to go from 0 to actual score
	[SerializeField] public RangeNormaliser m_coinTallyTiming;
	[SerializeField] public string m_soundComplete;
	[SerializeField] public string m_soundTick;
	/// <summary>
	/// Serialized default of 5; an inspector value on an existing asset overrides it.
	/// </summary>
	[SerializeField] public float m_endingDelay = 5;
}
