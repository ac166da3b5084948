// Stand-in for the WavUtility script (loading a .wav file as an AudioClip): real decoding of PCM WAV files
// (8, 16, 24 or 32-bit integer samples, or 32-bit float) into a clip's samples.
using System;
using System.IO;
using System.Text;
using UnityEngine;

public static class WavUtility
{
	/// <summary>
	/// Any readable path is loaded here. WavUtility itself only accepts files under
	/// Application.dataPath or Application.persistentDataPath, and for any other path it logs a
	/// warning and returns null.
	/// </summary>
	public static AudioClip ToAudioClip(string filePath)
	{
		return ToAudioClip(File.ReadAllBytes(filePath), Path.GetFileNameWithoutExtension(filePath));
	}

	private static AudioClip ToAudioClip(byte[] bytes, string name)
	{
		if (bytes.Length < 12 || Encoding.ASCII.GetString(bytes, 0, 4) != "RIFF" || Encoding.ASCII.GetString(bytes, 8, 4) != "WAVE")
		{
			throw new FormatException("not a WAV file: " + name);
		}
		int format = 0, channels = 0, frequency = 0, bits = 0;
		int pos = 12;
		while (pos + 8 <= bytes.Length)
		{
			string id = Encoding.ASCII.GetString(bytes, pos, 4);
			int size = BitConverter.ToInt32(bytes, pos + 4);
			int body = pos + 8;
			if (id == "fmt ")
			{
				format = BitConverter.ToInt16(bytes, body);
				channels = BitConverter.ToInt16(bytes, body + 2);
				frequency = BitConverter.ToInt32(bytes, body + 4);
				bits = BitConverter.ToInt16(bytes, body + 14);
			}
			else if (id == "data")
			{
				if (channels <= 0 || (format != 1 && !(format == 3 && bits == 32)))
				{
					throw new FormatException("unsupported WAV format in " + name);
				}
				size = Math.Min(size, bytes.Length - body);
				int width = bits / 8;
				float[] samples = new float[size / width];
				for (int i = 0; i < samples.Length; i++)
				{
					samples[i] = Sample(bytes, body + i * width, bits, format);
				}
				AudioClip clip = AudioClip.Create(name, samples.Length / channels, channels, frequency, false);
				clip.SetData(samples, 0);
				return clip;
			}
			pos = body + size + (size & 1);
		}
		throw new FormatException("no data in WAV file " + name);
	}

	private static float Sample(byte[] bytes, int at, int bits, int format)
	{
		switch (bits)
		{
			case 8:
				return (bytes[at] - 128) / 128f;
			case 16:
				return BitConverter.ToInt16(bytes, at) / 32768f;
			case 24:
				return ((bytes[at] << 8 | bytes[at + 1] << 16 | bytes[at + 2] << 24) >> 8) / 8388608f;
			case 32:
				return format == 3 ? BitConverter.ToSingle(bytes, at) : BitConverter.ToInt32(bytes, at) / 2147483648f;
		}
		throw new FormatException("unsupported WAV sample size " + bits);
	}
}
