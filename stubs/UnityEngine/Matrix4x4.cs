// Stand-in for the Unity engine's Matrix4x4: written from the game's calls, not from the engine's source.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Matrix4x4 : IEquatable<Matrix4x4>
	{
		// mRC: row R, column C.
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;
		public float m30, m31, m32, m33;

		public Matrix4x4(Vector4 column0, Vector4 column1, Vector4 column2, Vector4 column3)
		{
			m00 = column0.x; m10 = column0.y; m20 = column0.z; m30 = column0.w;
			m01 = column1.x; m11 = column1.y; m21 = column1.z; m31 = column1.w;
			m02 = column2.x; m12 = column2.y; m22 = column2.z; m32 = column2.w;
			m03 = column3.x; m13 = column3.y; m23 = column3.z; m33 = column3.w;
		}

		public static Matrix4x4 zero { get { return new Matrix4x4(); } }
		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 m = new Matrix4x4();
				m.m00 = 1f; m.m11 = 1f; m.m22 = 1f; m.m33 = 1f;
				return m;
			}
		}

		// Column-major single index: index = row + column * 4.
		public float this[int index]
		{
			get { return this[index % 4, index / 4]; }
			set { this[index % 4, index / 4] = value; }
		}

		public float this[int row, int column]
		{
			// This getter checks no range, so a column outside 0..3 reaches another entry: [0,4]
			// and the single index 16 both give m10, and [1,-1] gives m03, where Unity throws
			// IndexOutOfRangeException for each; only a row * 4 + column outside 0..15 throws
			// here.
			get
			{
				switch (row * 4 + column)
				{
					case 0: return m00; case 1: return m01; case 2: return m02; case 3: return m03;
					case 4: return m10; case 5: return m11; case 6: return m12; case 7: return m13;
					case 8: return m20; case 9: return m21; case 10: return m22; case 11: return m23;
					case 12: return m30; case 13: return m31; case 14: return m32; case 15: return m33;
					default: throw new IndexOutOfRangeException("Invalid matrix index");
				}
			}
			set
			{
				if (row < 0 || row > 3 || column < 0 || column > 3) throw new IndexOutOfRangeException("Invalid matrix index");
				switch (row * 4 + column)
				{
					case 0: m00 = value; break; case 1: m01 = value; break; case 2: m02 = value; break; case 3: m03 = value; break;
					case 4: m10 = value; break; case 5: m11 = value; break; case 6: m12 = value; break; case 7: m13 = value; break;
					case 8: m20 = value; break; case 9: m21 = value; break; case 10: m22 = value; break; case 11: m23 = value; break;
					case 12: m30 = value; break; case 13: m31 = value; break; case 14: m32 = value; break; case 15: m33 = value; break;
				}
			}
		}

		public Vector4 GetColumn(int index) { return new Vector4(this[0, index], this[1, index], this[2, index], this[3, index]); }
		public Vector4 GetRow(int index) { return new Vector4(this[index, 0], this[index, 1], this[index, 2], this[index, 3]); }
		public void SetColumn(int index, Vector4 c) { this[0, index] = c.x; this[1, index] = c.y; this[2, index] = c.z; this[3, index] = c.w; }
		public void SetRow(int index, Vector4 r) { this[index, 0] = r.x; this[index, 1] = r.y; this[index, 2] = r.z; this[index, 3] = r.w; }

		public bool isIdentity { get { return this == identity; } }

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			Matrix4x4 r = new Matrix4x4();
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
			return r;
		}

		public static Vector4 operator *(Matrix4x4 m, Vector4 v)
		{
			return new Vector4(
				m.m00 * v.x + m.m01 * v.y + m.m02 * v.z + m.m03 * v.w,
				m.m10 * v.x + m.m11 * v.y + m.m12 * v.z + m.m13 * v.w,
				m.m20 * v.x + m.m21 * v.y + m.m22 * v.z + m.m23 * v.w,
				m.m30 * v.x + m.m31 * v.y + m.m32 * v.z + m.m33 * v.w);
		}

		public Vector3 MultiplyPoint(Vector3 p)
		{
			float rx = m00 * p.x + m01 * p.y + m02 * p.z + m03;
			float ry = m10 * p.x + m11 * p.y + m12 * p.z + m13;
			float rz = m20 * p.x + m21 * p.y + m22 * p.z + m23;
			float rw = m30 * p.x + m31 * p.y + m32 * p.z + m33;
			// A w of 0 leaves the point undivided in this stub, where Unity always scales by 1/w
			// and so gives infinite or NaN components; a w of 1 skips a division that would change
			// nothing.
			if (rw != 0f && rw != 1f) { rx /= rw; ry /= rw; rz /= rw; }
			return new Vector3(rx, ry, rz);
		}

		public Vector3 MultiplyPoint3x4(Vector3 p)
		{
			return new Vector3(
				m00 * p.x + m01 * p.y + m02 * p.z + m03,
				m10 * p.x + m11 * p.y + m12 * p.z + m13,
				m20 * p.x + m21 * p.y + m22 * p.z + m23);
		}

		public Vector3 MultiplyVector(Vector3 v)
		{
			return new Vector3(
				m00 * v.x + m01 * v.y + m02 * v.z,
				m10 * v.x + m11 * v.y + m12 * v.z,
				m20 * v.x + m21 * v.y + m22 * v.z);
		}

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 c0 = q * new Vector3(s.x, 0f, 0f);
			Vector3 c1 = q * new Vector3(0f, s.y, 0f);
			Vector3 c2 = q * new Vector3(0f, 0f, s.z);
			return new Matrix4x4(new Vector4(c0.x, c0.y, c0.z, 0f), new Vector4(c1.x, c1.y, c1.z, 0f),
				new Vector4(c2.x, c2.y, c2.z, 0f), new Vector4(pos.x, pos.y, pos.z, 1f));
		}
		public void SetTRS(Vector3 pos, Quaternion q, Vector3 s) { this = TRS(pos, q, s); }

		public static Matrix4x4 Translate(Vector3 v) { return TRS(v, Quaternion.identity, Vector3.one); }
		public static Matrix4x4 Rotate(Quaternion q) { return TRS(Vector3.zero, q, Vector3.one); }
		public static Matrix4x4 Scale(Vector3 v) { return TRS(Vector3.zero, Quaternion.identity, v); }

		public Matrix4x4 transpose
		{
			get
			{
				Matrix4x4 r = new Matrix4x4();
				for (int i = 0; i < 4; i++)
					for (int j = 0; j < 4; j++)
						r[i, j] = this[j, i];
				return r;
			}
		}
		public static Matrix4x4 Transpose(Matrix4x4 m) { return m.transpose; }

		public float determinant { get { return (float)Det(); } }

		double Det()
		{
			double s0 = (double)m00 * m11 - (double)m10 * m01;
			double s1 = (double)m00 * m12 - (double)m10 * m02;
			double s2 = (double)m00 * m13 - (double)m10 * m03;
			double s3 = (double)m01 * m12 - (double)m11 * m02;
			double s4 = (double)m01 * m13 - (double)m11 * m03;
			double s5 = (double)m02 * m13 - (double)m12 * m03;
			double c5 = (double)m22 * m33 - (double)m32 * m23;
			double c4 = (double)m21 * m33 - (double)m31 * m23;
			double c3 = (double)m21 * m32 - (double)m31 * m22;
			double c2 = (double)m20 * m33 - (double)m30 * m23;
			double c1 = (double)m20 * m32 - (double)m30 * m22;
			double c0 = (double)m20 * m31 - (double)m30 * m21;
			return s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0;
		}

		// General inverse by 2x2 sub-determinant expansion; returns zero for a singular matrix.
		public Matrix4x4 inverse
		{
			get
			{
				double a00 = m00, a01 = m01, a02 = m02, a03 = m03;
				double a10 = m10, a11 = m11, a12 = m12, a13 = m13;
				double a20 = m20, a21 = m21, a22 = m22, a23 = m23;
				double a30 = m30, a31 = m31, a32 = m32, a33 = m33;
				double s0 = a00 * a11 - a10 * a01;
				double s1 = a00 * a12 - a10 * a02;
				double s2 = a00 * a13 - a10 * a03;
				double s3 = a01 * a12 - a11 * a02;
				double s4 = a01 * a13 - a11 * a03;
				double s5 = a02 * a13 - a12 * a03;
				double c5 = a22 * a33 - a32 * a23;
				double c4 = a21 * a33 - a31 * a23;
				double c3 = a21 * a32 - a31 * a22;
				double c2 = a20 * a33 - a30 * a23;
				double c1 = a20 * a32 - a30 * a22;
				double c0 = a20 * a31 - a30 * a21;
				double det = s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0;
				if (det == 0.0) return zero;
				double k = 1.0 / det;
				Matrix4x4 r = new Matrix4x4();
				r.m00 = (float)((a11 * c5 - a12 * c4 + a13 * c3) * k);
				r.m01 = (float)((-a01 * c5 + a02 * c4 - a03 * c3) * k);
				r.m02 = (float)((a31 * s5 - a32 * s4 + a33 * s3) * k);
				r.m03 = (float)((-a21 * s5 + a22 * s4 - a23 * s3) * k);
				r.m10 = (float)((-a10 * c5 + a12 * c2 - a13 * c1) * k);
				r.m11 = (float)((a00 * c5 - a02 * c2 + a03 * c1) * k);
				r.m12 = (float)((-a30 * s5 + a32 * s2 - a33 * s1) * k);
				r.m13 = (float)((a20 * s5 - a22 * s2 + a23 * s1) * k);
				r.m20 = (float)((a10 * c4 - a11 * c2 + a13 * c0) * k);
				r.m21 = (float)((-a00 * c4 + a01 * c2 - a03 * c0) * k);
				r.m22 = (float)((a30 * s4 - a31 * s2 + a33 * s0) * k);
				r.m23 = (float)((-a20 * s4 + a21 * s2 - a23 * s0) * k);
				r.m30 = (float)((-a10 * c3 + a11 * c1 - a12 * c0) * k);
				r.m31 = (float)((a00 * c3 - a01 * c1 + a02 * c0) * k);
				r.m32 = (float)((-a30 * s3 + a31 * s1 - a32 * s0) * k);
				r.m33 = (float)((a20 * s3 - a21 * s1 + a22 * s0) * k);
				return r;
			}
		}
		public static Matrix4x4 Inverse(Matrix4x4 m) { return m.inverse; }

		/// <summary>
		/// Compares the 16 entries exactly, unlike Unity, whose == compares columns with Vector4
		/// ==, which counts a squared difference under 1e-10 as equal, so matrices a rounding error
		/// apart are unequal here but equal in Unity; Equals is exact in both.
		/// </summary>
		public static bool operator ==(Matrix4x4 a, Matrix4x4 b)
		{
			for (int i = 0; i < 16; i++)
				if (a[i] != b[i]) return false;
			return true;
		}
		public static bool operator !=(Matrix4x4 a, Matrix4x4 b) { return !(a == b); }

		public bool Equals(Matrix4x4 other) { return this == other; }
		public override bool Equals(object obj) { return obj is Matrix4x4 && this == (Matrix4x4)obj; }
		public override int GetHashCode()
		{
			return GetColumn(0).GetHashCode() ^ (GetColumn(1).GetHashCode() << 2) ^ (GetColumn(2).GetHashCode() >> 2) ^ (GetColumn(3).GetHashCode() >> 1);
		}
		public override string ToString()
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			string s = "";
			for (int i = 0; i < 4; i++)
				s += this[i, 0].ToString("F5", c) + "\t" + this[i, 1].ToString("F5", c) + "\t" + this[i, 2].ToString("F5", c) + "\t" + this[i, 3].ToString("F5", c) + "\n";
			return s;
		}
	}
}
