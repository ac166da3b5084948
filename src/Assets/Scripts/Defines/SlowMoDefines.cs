/// <summary>
/// The game's slow motion moments, handed to SlowMoControl.DoSloMo.
/// </summary>
public class SlowMoDefines
{
	/// <summary>A slow motion moment: the time scale it drops to and how long (real seconds) it lasts.</summary>
	public class SlowMo
	{
		public readonly float m_timeScale;
		public readonly float m_duration;

		public SlowMo(float timeScale, float duration)
		{
			m_timeScale = timeScale;
			m_duration = duration;
		}
	}

	/// <summary>A prize won in pachinko.</summary>
	public static readonly SlowMo PRIZE = new SlowMo(0.25f, 1.0f);
	/// <summary>A hat collected in a run.</summary>
	public static readonly SlowMo GET_HAT = new SlowMo(0.3f, 0.75f);
	/// <summary>A character transforming into its seasonal form.</summary>
	public static readonly SlowMo SEASONAL_TRANSFORM = new SlowMo(0.2f, 1.25f);
}
