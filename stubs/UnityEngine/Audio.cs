// Stands in for Unity's audio (AudioClip, AudioSource, AudioSettings, Microphone). A clip holds its samples
// (for WAV encoding); a source plays nothing but counts as playing for the clip's length on the game clock;
// the DSP clock follows the game clock; the device has one microphone, which records silence.
using System;

namespace UnityEngine
{
	public partial class AudioClip : Object
	{
		private float[] m_Data = new float[0];

		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.samples = lengthSamples;
			clip.channels = channels;
			clip.frequency = frequency;
			clip.m_Data = new float[lengthSamples * channels];
			return clip;
		}

		// Interleaved samples from the sample offset on.
		public bool GetData(float[] data, int offsetSamples)
		{
			int start = offsetSamples * channels;
			Array.Copy(m_Data, start, data, 0, Math.Min(data.Length, Math.Max(0, m_Data.Length - start)));
			return true;
		}

		public bool SetData(float[] data, int offsetSamples)
		{
			int start = offsetSamples * channels;
			Array.Copy(data, 0, m_Data, start, Math.Min(data.Length, Math.Max(0, m_Data.Length - start)));
			return true;
		}
	}

	public partial class AudioSource : Behaviour
	{
		private bool m_Playing;
		private double m_PlayStart;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }

		public bool isPlaying
		{
			get
			{
				if (!m_Playing || clip == null)
					return false;
				double elapsed = AudioSettings.dspTime - m_PlayStart;
				return loop || elapsed < clip.length / Math.Max(Math.Abs(pitch), 0.01f);
			}
		}

		public void Play() { PlayScheduled(AudioSettings.dspTime); }
		public void PlayScheduled(double time) { m_Playing = true; m_PlayStart = time; }
		public void Stop() { m_Playing = false; }
	}

	public static partial class AudioSettings
	{
		public static double dspTime { get { return Time.realtimeSinceStartup; } }
	}

	// The device's one microphone: a recording is a silent mono clip of the length and frequency asked for.
	public static partial class Microphone
	{
		public static string[] devices { get { return new[] { "microphone" }; } }

		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
		{
			return AudioClip.Create("microphone", lengthSec * frequency, 1, frequency, false);
		}
	}
}
