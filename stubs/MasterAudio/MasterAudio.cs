// Stands in for Dark Tonic's Master Audio (namespace DarkTonic.MasterAudio). Nothing is heard: the MasterAudio
// object (a prefab the host registers as "MasterAudio") holds one child per sound group, named after the sound,
// whose SoundGroupVariation children carry an AudioSource. Playing a sound records it in PlayedSounds and answers
// like the real one: a result with the variation that played for a group that exists, null (and a warning) for
// one that doesn't or when no MasterAudio is alive. Mute, pause and bus volumes are kept and readable.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public partial class MasterAudio : MonoBehaviour
	{
		/// <summary>One sound the game played.</summary>
		public struct PlayedSound
		{
			public string SoundGroup;
			public float Volume;
			public float? Pitch;
			public float Delay;
			public string Variation;
			public float Time;
		}

		private static MasterAudio s_instance;
		private static readonly List<PlayedSound> s_played = new List<PlayedSound>();
		private static readonly Dictionary<string, float> s_busVolumes = new Dictionary<string, float>();

		static MasterAudio()
		{
			Engine.Resetting += () => { s_played.Clear(); s_busVolumes.Clear(); MixerMuted = false; IsPaused = false; };
		}

		/// <summary>Every sound played during the run, in order.</summary>
		public static List<PlayedSound> PlayedSounds { get { return s_played; } }

		public static bool MixerMuted { get; private set; }

		public static bool IsPaused { get; private set; }

		public static float GetBusVolume(string busName)
		{
			float volume;
			return s_busVolumes.TryGetValue(busName, out volume) ? volume : 1f;
		}

		private void Awake()
		{
			s_instance = this;
		}

		private void OnDestroy()
		{
			if (s_instance == this) s_instance = null;
		}

		public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, bool isChaining = false, bool isSingleSubscribedPlay = false)
		{
			SoundGroupVariation variation = FindVariation(sType, variationName);
			if (variation == null) return null;
			s_played.Add(new PlayedSound { SoundGroup = sType, Volume = volumePercentage, Pitch = pitch, Delay = delaySoundTime, Variation = variation.name, Time = UnityEngine.Time.time });
			variation.Play(volumePercentage, pitch);
			return new PlaySoundResult { SoundPlayed = delaySoundTime <= 0f, SoundScheduled = delaySoundTime > 0f, ActingVariation = variation };
		}

		public static bool PlaySoundAndForget(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
		{
			return PlaySound(sType, volumePercentage, pitch, delaySoundTime, variationName) != null;
		}

		public static void MuteEverything() { MixerMuted = true; }

		public static void UnmuteEverything() { MixerMuted = false; }

		public static void PauseEverything() { IsPaused = true; }

		public static void UnpauseEverything() { IsPaused = false; }

		public static void SetBusVolumeByName(string busName, float newVolume)
		{
			s_busVolumes[busName] = newVolume;
		}

		private static SoundGroupVariation FindVariation(string sType, string variationName)
		{
			if (s_instance == null)
			{
				Debug.LogWarning("MasterAudio: no MasterAudio object, cannot play " + sType);
				return null;
			}
			Transform group = s_instance.transform.Find(sType);
			SoundGroupVariation[] variations = group != null ? group.GetComponentsInChildren<SoundGroupVariation>() : null;
			if (variations == null || variations.Length == 0)
			{
				Debug.LogWarning("MasterAudio: no sound group named " + sType);
				return null;
			}
			foreach (SoundGroupVariation v in variations)
			{
				if (variationName == null || v.name == variationName) return v;
			}
			Debug.LogWarning("MasterAudio: sound group " + sType + " has no variation " + variationName);
			return null;
		}
	}

	public partial class PlaySoundResult
	{
		public bool SoundPlayed;
		public bool SoundScheduled;
		public SoundGroupVariation ActingVariation;
	}
}
