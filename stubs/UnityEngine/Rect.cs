// Stand-in for the Unity engine's Rect: written from the game's calls, not from the engine's source.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Rect : IEquatable<Rect>
	{
		float m_X, m_Y, m_Width, m_Height;

		public Rect(float x, float y, float width, float height) { m_X = x; m_Y = y; m_Width = width; m_Height = height; }
		public Rect(Vector2 position, Vector2 size) { m_X = position.x; m_Y = position.y; m_Width = size.x; m_Height = size.y; }
		public Rect(Rect source) { m_X = source.m_X; m_Y = source.m_Y; m_Width = source.m_Width; m_Height = source.m_Height; }

		public static Rect zero { get { return new Rect(0f, 0f, 0f, 0f); } }

		public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) { return new Rect(xmin, ymin, xmax - xmin, ymax - ymin); }

		public void Set(float x, float y, float width, float height) { m_X = x; m_Y = y; m_Width = width; m_Height = height; }

		public float x { get { return m_X; } set { m_X = value; } }
		public float y { get { return m_Y; } set { m_Y = value; } }
		public float width { get { return m_Width; } set { m_Width = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }

		public Vector2 position { get { return new Vector2(m_X, m_Y); } set { m_X = value.x; m_Y = value.y; } }
		public Vector2 size { get { return new Vector2(m_Width, m_Height); } set { m_Width = value.x; m_Height = value.y; } }
		public Vector2 center
		{
			get { return new Vector2(m_X + m_Width / 2f, m_Y + m_Height / 2f); }
			set { m_X = value.x - m_Width / 2f; m_Y = value.y - m_Height / 2f; }
		}
		public Vector2 min { get { return new Vector2(xMin, yMin); } set { xMin = value.x; yMin = value.y; } }
		public Vector2 max { get { return new Vector2(xMax, yMax); } set { xMax = value.x; yMax = value.y; } }

		// Setting a min edge keeps the opposite edge where it was.
		public float xMin { get { return m_X; } set { float old = xMax; m_X = value; m_Width = old - m_X; } }
		public float yMin { get { return m_Y; } set { float old = yMax; m_Y = value; m_Height = old - m_Y; } }
		public float xMax { get { return m_X + m_Width; } set { m_Width = value - m_X; } }
		public float yMax { get { return m_Y + m_Height; } set { m_Height = value - m_Y; } }

		// Same rect with non-negative width and height.
		Rect Ordered()
		{
			return MinMaxRect(Math.Min(xMin, xMax), Math.Min(yMin, yMax), Math.Max(xMin, xMax), Math.Max(yMin, yMax));
		}

		/// <summary>
		/// A rect with negative width or height is flipped first here, so (x 10, width -4) holds x
		/// 7. Unity's Contains(Vector2) tests the edges as they stand and flips only in
		/// Contains(point, true).
		/// </summary>
		public bool Contains(Vector2 point)
		{
			Rect r = Ordered();
			return point.x >= r.xMin && point.x < r.xMax && point.y >= r.yMin && point.y < r.yMax;
		}
		public bool Contains(Vector3 point) { return Contains(new Vector2(point.x, point.y)); }

		public bool Overlaps(Rect other)
		{
			// Both rects are flipped to non-negative size first here. Unity's Overlaps(Rect) does
			// not flip; only Overlaps(other, true) does.
			Rect a = Ordered(), b = other.Ordered();
			return b.xMax > a.xMin && b.xMin < a.xMax && b.yMax > a.yMin && b.yMin < a.yMax;
		}

		public static bool operator ==(Rect a, Rect b) { return a.m_X == b.m_X && a.m_Y == b.m_Y && a.m_Width == b.m_Width && a.m_Height == b.m_Height; }
		public static bool operator !=(Rect a, Rect b) { return !(a == b); }

		public bool Equals(Rect other) { return this == other; }
		public override bool Equals(object obj) { return obj is Rect && this == (Rect)obj; }
		public override int GetHashCode() { return m_X.GetHashCode() ^ (m_Width.GetHashCode() << 2) ^ (m_Y.GetHashCode() >> 2) ^ (m_Height.GetHashCode() >> 1); }
		public override string ToString()
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			return "(x:" + m_X.ToString("F2", c) + ", y:" + m_Y.ToString("F2", c) + ", width:" + m_Width.ToString("F2", c) + ", height:" + m_Height.ToString("F2", c) + ")";
		}
	}
}
