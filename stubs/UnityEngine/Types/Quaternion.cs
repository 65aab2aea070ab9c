// Stand-in for Unity's UnityEngine.Quaternion: rotations with Unity's Euler convention (Z, then X, then Y, in degrees).
using System;

namespace UnityEngine
{
	/// <summary>
	/// Rotations are built from Euler angles (Z, then X, then Y) or from an axis and angle, and
	/// combined by the Hamilton product. A rotation turns a point by computing v + w·t + u×t, where
	/// t = 2(u×v). eulerAngles reads the angles back from the rotation matrix of a normalized copy,
	/// and in gimbal lock it gives a Y-only solution.
	/// </summary>
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		public static Quaternion Euler(float x, float y, float z)
		{
			double hx = x * Mathf.Deg2Rad * 0.5, hy = y * Mathf.Deg2Rad * 0.5, hz = z * Mathf.Deg2Rad * 0.5;
			double sx = Math.Sin(hx), cx = Math.Cos(hx);
			double sy = Math.Sin(hy), cy = Math.Cos(hy);
			double sz = Math.Sin(hz), cz = Math.Cos(hz);
			// q = qy * qx * qz
			return new Quaternion(
				(float)(sx * cy * cz + cx * sy * sz),
				(float)(cx * sy * cz - sx * cy * sz),
				(float)(cx * cy * sz - sx * sy * cz),
				(float)(cx * cy * cz + sx * sy * sz));
		}

		public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

		/// <summary>A turn of angle degrees about axis (any length; zero gives no turn).</summary>
		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 n = axis.normalized;
			if (n == Vector3.zero) return identity;
			double half = angle * Mathf.Deg2Rad * 0.5;
			float s = (float)Math.Sin(half);
			return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
		}

		/// <summary>Euler angles in degrees, each in [0, 360).</summary>
		public Vector3 eulerAngles
		{
			get
			{
				Quaternion q = Normalized(this);
				double m12 = 2.0 * (q.y * q.z - q.w * q.x);
				double ax, ay, az;
				if (Math.Abs(m12) < 0.999999)
				{
					double m02 = 2.0 * (q.x * q.z + q.w * q.y);
					double m22 = 1.0 - 2.0 * (q.x * q.x + q.y * q.y);
					double m10 = 2.0 * (q.x * q.y + q.w * q.z);
					double m11 = 1.0 - 2.0 * (q.x * q.x + q.z * q.z);
					ax = Math.Asin(-m12);
					ay = Math.Atan2(m02, m22);
					az = Math.Atan2(m10, m11);
				}
				else
				{
					// Gimbal lock: the Z turn folds into Y.
					double m20 = 2.0 * (q.x * q.z - q.w * q.y);
					double m00 = 1.0 - 2.0 * (q.y * q.y + q.z * q.z);
					ax = m12 < 0 ? Math.PI / 2 : -Math.PI / 2;
					ay = Math.Atan2(-m20, m00);
					az = 0.0;
				}
				return new Vector3(Wrap360(ax * Mathf.Rad2Deg), Wrap360(ay * Mathf.Rad2Deg), Wrap360(az * Mathf.Rad2Deg));
			}
			set { this = Euler(value); }
		}

		static float Wrap360(double degrees)
		{
			double d = degrees % 360.0;
			if (d < 0) d += 360.0;
			if (d >= 359.9999) d = 0.0;
			return (float)d;
		}

		static Quaternion Normalized(Quaternion q)
		{
			double m = Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			if (m < 1e-12) return identity;
			return new Quaternion((float)(q.x / m), (float)(q.y / m), (float)(q.z / m), (float)(q.w / m));
		}

		public static Quaternion Inverse(Quaternion q)
		{
			double n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			if (n < 1e-12) return identity;
			return new Quaternion((float)(-q.x / n), (float)(-q.y / n), (float)(-q.z / n), (float)(q.w / n));
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		/// <summary>Rotates the point by the rotation.</summary>
		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = 2f * Vector3.Cross(u, v);
			return v + q.w * t + Vector3.Cross(u, t);
		}

		public override string ToString() { return string.Format("({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w); }
	}
}
