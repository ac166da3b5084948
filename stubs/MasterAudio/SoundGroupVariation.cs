// Stands in for Dark Tonic's Master Audio SoundGroupVariation: one variation of a sound group, with its AudioSource
// (nothing is heard; the AudioSource holds volume, pitch and whether it plays).
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public partial class SoundGroupVariation : MonoBehaviour
	{
		private float m_originalVolume = -1f;

		public AudioSource VarAudio { get { return GetComponent<AudioSource>(); } }

		internal void Play(float volumePercentage, float? pitch)
		{
			AudioSource source = VarAudio;
			if (source == null) return;
			if (m_originalVolume < 0f) m_originalVolume = source.volume;
			source.volume = m_originalVolume * volumePercentage;
			if (pitch.HasValue) source.pitch = pitch.Value;
			source.Play();
		}

		public void AdjustVolume(float volumePercentage)
		{
			AudioSource source = VarAudio;
			if (source != null) source.volume = (m_originalVolume < 0f ? 1f : m_originalVolume) * volumePercentage;
		}

		/// <summary>
		/// Flags ignored here; Master Audio uses them for linked groups.
		/// </summary>
		public void Stop(bool stopEndDetection = false, bool skipLinked = false)
		{
			AudioSource source = VarAudio;
			if (source != null) source.Stop();
		}
	}
}
