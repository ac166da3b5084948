// Stand-in for UnityEngine.Color (Unity engine): an RGBA colour of floats in 0..1.
using System;

namespace UnityEngine
{
	[Serializable]
	public partial struct Color : IEquatable<Color>
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1f; }

		/// <summary>
		/// Only these named colours are defined here; Unity also has green, blue, cyan and magenta,
		/// among others.
		/// </summary>
		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color yellow { get { return new Color(1f, 0.921568632f, 0.0156862754f, 1f); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
		public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
		public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

		public static Color Lerp(Color a, Color b, float t) { return LerpUnclamped(a, b, Mathf.Clamp01(t)); }

		public static Color LerpUnclamped(Color a, Color b, float t)
		{
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		public static Color HSVToRGB(float H, float S, float V) { return HSVToRGB(H, S, V, true); }

		// H, S, V in 0..1; hdr false clamps the result to 0..1.
		public static Color HSVToRGB(float H, float S, float V, bool hdr)
		{
			Color c = new Color(V, V, V, 1f);
			if (S != 0f)
			{
				float h = H * 6f;
				int sector = (int)Math.Floor(h);
				float f = h - sector;
				float p = V * (1f - S);
				float q = V * (1f - S * f);
				float t = V * (1f - S * (1f - f));
				switch (((sector % 6) + 6) % 6)
				{
					case 0: c.r = V; c.g = t; c.b = p; break;
					case 1: c.r = q; c.g = V; c.b = p; break;
					case 2: c.r = p; c.g = V; c.b = t; break;
					case 3: c.r = p; c.g = q; c.b = V; break;
					case 4: c.r = t; c.g = p; c.b = V; break;
					default: c.r = V; c.g = p; c.b = q; break;
				}
				if (!hdr) { c.r = Mathf.Clamp01(c.r); c.g = Mathf.Clamp01(c.g); c.b = Mathf.Clamp01(c.b); }
			}
			return c;
		}

		/// <summary>
		/// Only the component-wise product of two colours is defined here; Unity also adds and
		/// subtracts colours, and multiplies or divides a colour by a float.
		/// </summary>
		public static Color operator *(Color a, Color b) { return new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a); }
		public static bool operator ==(Color lhs, Color rhs) { return (Vector4)lhs == (Vector4)rhs; }
		public static bool operator !=(Color lhs, Color rhs) { return !(lhs == rhs); }

		public static implicit operator Vector4(Color c) { return new Vector4(c.r, c.g, c.b, c.a); }

		public bool Equals(Color other) { return r.Equals(other.r) && g.Equals(other.g) && b.Equals(other.b) && a.Equals(other.a); }
		public override bool Equals(object other) { return other is Color c && Equals(c); }
		public override int GetHashCode() { return ((Vector4)this).GetHashCode(); }
		public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
	}
}
