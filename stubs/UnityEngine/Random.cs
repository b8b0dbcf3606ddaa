// Stand-in for the Unity engine's Random: written from the game's calls, not from the engine's source.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Rng = new System.Random();
		static int s_Seed;

		public static int seed
		{
			get { return s_Seed; }
			// The seed drives a System.Random, so the same seed gives another sequence of numbers
			// here than in Unity.
			set { s_Seed = value; s_Rng = new System.Random(value); }
		}

		public static void InitState(int newSeed) { seed = newSeed; }

		/// <summary>
		/// NextDouble never returns 1, so this value lies in [0, 1), while Unity's Random.value can
		/// return 1.0 as well.
		/// </summary>
		public static float value { get { return (float)s_Rng.NextDouble(); } }

		// Both ends can be returned (up to float rounding).
		public static float Range(float min, float max) { return min + (max - min) * (float)s_Rng.NextDouble(); }

		// max is excluded; returns min when the range is empty.
		public static int Range(int min, int max)
		{
			if (min >= max) return min;
			return s_Rng.Next(min, max);
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle = s_Rng.NextDouble() * 2.0 * Math.PI;
				double r = Math.Sqrt(s_Rng.NextDouble());
				return new Vector2((float)(Math.Cos(angle) * r), (float)(Math.Sin(angle) * r));
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				double z = s_Rng.NextDouble() * 2.0 - 1.0;
				double angle = s_Rng.NextDouble() * 2.0 * Math.PI;
				double r = Math.Sqrt(Math.Max(0.0, 1.0 - z * z));
				return new Vector3((float)(Math.Cos(angle) * r), (float)(Math.Sin(angle) * r), (float)z);
			}
		}

		public static Vector3 insideUnitSphere
		{
			get { return onUnitSphere * (float)Math.Pow(s_Rng.NextDouble(), 1.0 / 3.0); }
		}

		public static Quaternion rotation
		{
			get
			{
				// Uniform random unit quaternion from three uniform numbers.
				double u1 = s_Rng.NextDouble(), u2 = s_Rng.NextDouble() * 2.0 * Math.PI, u3 = s_Rng.NextDouble() * 2.0 * Math.PI;
				double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
				return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
			}
		}

		public static Quaternion rotationUniform { get { return rotation; } }

		public static Color ColorHSV() { return ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f); }
		public static Color ColorHSV(float hueMin, float hueMax) { return ColorHSV(hueMin, hueMax, 0f, 1f, 0f, 1f, 1f, 1f); }
		public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax)
		{
			return ColorHSV(hueMin, hueMax, saturationMin, saturationMax, 0f, 1f, 1f, 1f);
		}
		public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax)
		{
			return ColorHSV(hueMin, hueMax, saturationMin, saturationMax, valueMin, valueMax, 1f, 1f);
		}
		public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin, float alphaMax)
		{
			Color c = Color.HSVToRGB(Range(hueMin, hueMax), Range(saturationMin, saturationMax), Range(valueMin, valueMax), true);
			c.a = Range(alphaMin, alphaMax);
			return c;
		}
	}
}
