// Stand-in for the SavWav script (saving an AudioClip as a .wav file): real 16-bit PCM WAV encoding of the clip's
// samples, peak normalising and trimming of silence at both ends.
using System;
using System.IO;
using UnityEngine;

public static class SavWav
{
	private const int HEADER_SIZE = 44;

	/// Writes the clip as a 16-bit PCM WAV file at this path (folders made as needed).
	public static bool Save(string filepath, AudioClip clip)
	{
		string folder = Path.GetDirectoryName(filepath);
		if (!string.IsNullOrEmpty(folder))
		{
			Directory.CreateDirectory(folder);
		}
		File.WriteAllBytes(filepath, Encode(clip));
		return true;
	}

	/// The clip's samples as the bytes of a 16-bit PCM WAV file.
	private static byte[] Encode(AudioClip clip)
	{
		float[] samples = Samples(clip);
		int dataSize = samples.Length * 2;
		using (MemoryStream stream = new MemoryStream(HEADER_SIZE + dataSize))
		using (BinaryWriter writer = new BinaryWriter(stream))
		{
			writer.Write(new char[] { 'R', 'I', 'F', 'F' });
			writer.Write(HEADER_SIZE - 8 + dataSize);
			writer.Write(new char[] { 'W', 'A', 'V', 'E', 'f', 'm', 't', ' ' });
			writer.Write(16);
			writer.Write((short)1);
			writer.Write((short)clip.channels);
			writer.Write(clip.frequency);
			writer.Write(clip.frequency * clip.channels * 2);
			writer.Write((short)(clip.channels * 2));
			writer.Write((short)16);
			writer.Write(new char[] { 'd', 'a', 't', 'a' });
			writer.Write(dataSize);
			foreach (float sample in samples)
			{
				writer.Write((short)Math.Round(Math.Clamp(sample, -1f, 1f) * short.MaxValue));
			}
			writer.Flush();
			return stream.ToArray();
		}
	}

	/// Scales the clip's samples so that the loudest is at full volume.
	public static AudioClip Normalize(AudioClip clip)
	{
		float[] samples = Samples(clip);
		float peak = 0f;
		foreach (float sample in samples)
		{
			peak = Math.Max(peak, Math.Abs(sample));
		}
		if (peak > 0f)
		{
			for (int i = 0; i < samples.Length; i++)
			{
				samples[i] /= peak;
			}
			clip.SetData(samples, 0);
		}
		return clip;
	}

	/// A new clip without the frames at the start and end whose every channel is quieter than min.
	public static AudioClip TrimSilence(AudioClip clip, float min)
	{
		float[] samples = Samples(clip);
		int channels = clip.channels;
		int frames = clip.samples;
		int first = 0;
		while (first < frames && IsSilent(samples, first, channels, min))
		{
			first++;
		}
		int end = frames;
		while (end > first && IsSilent(samples, end - 1, channels, min))
		{
			end--;
		}
		float[] kept = new float[(end - first) * channels];
		Array.Copy(samples, first * channels, kept, 0, kept.Length);
		AudioClip trimmed = AudioClip.Create(clip.name, end - first, channels, clip.frequency, false);
		trimmed.SetData(kept, 0);
		return trimmed;
	}

	private static bool IsSilent(float[] samples, int frame, int channels, float min)
	{
		for (int c = 0; c < channels; c++)
		{
			if (Math.Abs(samples[frame * channels + c]) >= min)
			{
				return false;
			}
		}
		return true;
	}

	private static float[] Samples(AudioClip clip)
	{
		float[] samples = new float[clip.samples * clip.channels];
		clip.GetData(samples, 0);
		return samples;
	}
}
