// Stands in for UnityEngine.ParticleSystem: settings held, no particles. A played system counts as alive
// for its duration on the game clock (for ever when it loops), so effects that wait for it end.
namespace UnityEngine
{
	public partial class ParticleSystem : Component
	{
		private bool m_Playing;
		private float m_PlayStart;

		public bool loop { get; set; } = true;
		public float duration { get; set; } = 5f;
		public Color startColor { get; set; } = Color.white;
		public float startRotation { get; set; }
		public float emissionRate { get; set; } = 10f;
		public bool enableEmission { get; set; } = true;
		public MainModule main { get { return new MainModule(this); } }

		public bool isPlaying { get { return m_Playing && (loop || Time.time - m_PlayStart < duration); } }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			m_Playing = true;
			m_PlayStart = Time.time;
		}

		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { m_Playing = false; }
		public void Clear() { }
		public bool IsAlive() { return isPlaying; }

		// A view of the system's settings, like Unity's: setting through a copy changes the system.
		public partial struct MainModule
		{
			private readonly ParticleSystem m_System;

			internal MainModule(ParticleSystem system) { m_System = system; }

			public bool loop { get { return m_System.loop; } set { m_System.loop = value; } }
			public Color startColor { get { return m_System.startColor; } set { m_System.startColor = value; } }
		}
	}
}
