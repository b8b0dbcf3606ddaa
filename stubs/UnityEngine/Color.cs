// Stand-in for the Unity engine's Color: written from the game's calls, not from the engine's source.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Color : IEquatable<Color>
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; this.a = 1f; }

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
		public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
		public static Color yellow { get { return new Color(1f, 0.92156863f, 0.015686275f, 1f); } }
		public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }
		public static Color magenta { get { return new Color(1f, 0f, 1f, 1f); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
		public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
		public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

		public float this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return r;
					case 1: return g;
					case 2: return b;
					case 3: return a;
					default: throw new IndexOutOfRangeException("Invalid Color index " + index);
				}
			}
			set
			{
				switch (index)
				{
					case 0: r = value; break;
					case 1: g = value; break;
					case 2: b = value; break;
					case 3: a = value; break;
					default: throw new IndexOutOfRangeException("Invalid Color index " + index);
				}
			}
		}

		public float grayscale { get { return 0.299f * r + 0.587f * g + 0.114f * b; } }
		public float maxColorComponent { get { return Math.Max(r, Math.Max(g, b)); } }

		public static Color Lerp(Color x, Color y, float t) { return LerpUnclamped(x, y, Mathf.Clamp01(t)); }
		public static Color LerpUnclamped(Color x, Color y, float t)
		{
			return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
		}

		public static Color HSVToRGB(float H, float S, float V) { return HSVToRGB(H, S, V, true); }
		public static Color HSVToRGB(float H, float S, float V, bool hdr)
		{
			if (S <= 0f) return new Color(V, V, V, 1f);
			float h = (H - (float)Math.Floor(H)) * 6f;
			int sector = (int)Math.Floor(h);
			float f = h - sector;
			float p = V * (1f - S);
			float q = V * (1f - S * f);
			float t = V * (1f - S * (1f - f));
			Color c;
			switch (sector % 6)
			{
				case 0: c = new Color(V, t, p); break;
				case 1: c = new Color(q, V, p); break;
				case 2: c = new Color(p, V, t); break;
				case 3: c = new Color(p, q, V); break;
				case 4: c = new Color(t, p, V); break;
				default: c = new Color(V, p, q); break;
			}
			if (!hdr)
			{
				c.r = Mathf.Clamp01(c.r);
				c.g = Mathf.Clamp01(c.g);
				c.b = Mathf.Clamp01(c.b);
			}
			return c;
		}

		public static void RGBToHSV(Color rgb, out float H, out float S, out float V)
		{
			float max = Math.Max(rgb.r, Math.Max(rgb.g, rgb.b));
			float min = Math.Min(rgb.r, Math.Min(rgb.g, rgb.b));
			float d = max - min;
			V = max;
			S = max > 0f ? d / max : 0f;
			if (d <= 0f) { H = 0f; return; }
			float h;
			if (max == rgb.r) h = (rgb.g - rgb.b) / d;
			else if (max == rgb.g) h = 2f + (rgb.b - rgb.r) / d;
			else h = 4f + (rgb.r - rgb.g) / d;
			h /= 6f;
			if (h < 0f) h += 1f;
			H = h;
		}

		public static Color operator +(Color x, Color y) { return new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a); }
		public static Color operator -(Color x, Color y) { return new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a); }
		public static Color operator *(Color x, Color y) { return new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a); }
		public static Color operator *(Color x, float d) { return new Color(x.r * d, x.g * d, x.b * d, x.a * d); }
		public static Color operator *(float d, Color x) { return new Color(x.r * d, x.g * d, x.b * d, x.a * d); }
		public static Color operator /(Color x, float d) { return new Color(x.r / d, x.g / d, x.b / d, x.a / d); }
		public static bool operator ==(Color x, Color y) { return (Vector4)x == (Vector4)y; }
		public static bool operator !=(Color x, Color y) { return !(x == y); }

		public static implicit operator Vector4(Color c) { return new Vector4(c.r, c.g, c.b, c.a); }
		public static implicit operator Color(Vector4 v) { return new Color(v.x, v.y, v.z, v.w); }

		public bool Equals(Color other) { return r.Equals(other.r) && g.Equals(other.g) && b.Equals(other.b) && a.Equals(other.a); }
		public override bool Equals(object obj) { return obj is Color && Equals((Color)obj); }
		public override int GetHashCode() { return ((Vector4)this).GetHashCode(); }
		public override string ToString() { return ToString("F3"); }
		public string ToString(string format)
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			return "RGBA(" + r.ToString(format, c) + ", " + g.ToString(format, c) + ", " + b.ToString(format, c) + ", " + a.ToString(format, c) + ")";
		}
	}

	public struct Color32 : IEquatable<Color32>
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		static byte ToByte(float f) { return (byte)Math.Round(Mathf.Clamp01(f) * 255f); }

		public static implicit operator Color32(Color c) { return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a)); }
		public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }

		public static Color32 Lerp(Color32 x, Color32 y, float t) { return LerpUnclamped(x, y, Mathf.Clamp01(t)); }
		public static Color32 LerpUnclamped(Color32 x, Color32 y, float t)
		{
			return new Color32(
				(byte)(x.r + (y.r - x.r) * t),
				(byte)(x.g + (y.g - x.g) * t),
				(byte)(x.b + (y.b - x.b) * t),
				(byte)(x.a + (y.a - x.a) * t));
		}

		public bool Equals(Color32 other) { return r == other.r && g == other.g && b == other.b && a == other.a; }
		public override bool Equals(object obj) { return obj is Color32 && Equals((Color32)obj); }
		public override int GetHashCode() { return (r << 24) | (g << 16) | (b << 8) | a; }
		public override string ToString() { return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")"; }
	}
}
