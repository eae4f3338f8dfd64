// Stand-in for the Unity engine's Quaternion: plain maths so the project's scripts run outside the engine.
using System;

namespace UnityEngine
{
	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity => new Quaternion(0, 0, 0, 1);

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 c = Vector3.Cross(u, v);
			return v + c * (2 * q.w) + Vector3.Cross(u, c) * 2;
		}

		public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 0.999999f;
		public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);

		public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

		public static Quaternion Inverse(Quaternion q)
		{
			float n = Dot(q, q);
			return n < 1e-12f ? identity : new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 a = axis.normalized;
			float h = angle * Mathf.Deg2Rad * 0.5f, s = (float)Math.Sin(h);
			return new Quaternion(a.x * s, a.y * s, a.z * s, (float)Math.Cos(h));
		}

		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);

		public static Quaternion FromToRotation(Vector3 from, Vector3 to)
		{
			Vector3 f = from.normalized, t = to.normalized;
			float d = Vector3.Dot(f, t);
			if (d > 0.999999f)
				return identity;
			if (d < -0.999999f)
			{
				Vector3 axis = Vector3.Cross(f, Vector3.right);
				if (axis.sqrMagnitude < 1e-6f)
					axis = Vector3.Cross(f, Vector3.up);
				return AngleAxis(180, axis);
			}
			Vector3 c = Vector3.Cross(f, t);
			return Normalize(new Quaternion(c.x, c.y, c.z, 1 + d));
		}

		public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			return Blend(a, b, 1 - t, Dot(a, b) < 0 ? -t : t);
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			float d = Math.Abs(Dot(a, b));
			if (d > 0.9995f)
				return Lerp(a, b, t);
			double th = Math.Acos(d), st = Math.Sin(th);
			float s = (float)(Math.Sin(t * th) / st);
			return Blend(a, b, (float)(Math.Sin((1 - t) * th) / st), Dot(a, b) < 0 ? -s : s);
		}

		static Quaternion Blend(Quaternion a, Quaternion b, float r, float s)
		{
			return Normalize(new Quaternion(a.x * r + b.x * s, a.y * r + b.y * s, a.z * r + b.z * s, a.w * r + b.w * s));
		}

		public static float Angle(Quaternion a, Quaternion b)
		{
			float d = Math.Min(Math.Abs(Dot(a, b)), 1f);
			return d > 0.999999f ? 0 : (float)Math.Acos(d) * 2 * Mathf.Rad2Deg;
		}

		public static Quaternion Normalize(Quaternion q)
		{
			float m = Mathf.Sqrt(Dot(q, q));
			return m < 1e-6f ? identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
		}

		public void Normalize() => this = Normalize(this);

		public Vector3 eulerAngles
		{
			get
			{
				float m12 = Mathf.Clamp(2 * (y * z - w * x), -1, 1);
				double ey, ez = 0;
				if (Math.Abs(m12) > 0.99999f)
					ey = Math.Atan2(-2 * (x * z - w * y), 1 - 2 * (y * y + z * z));
				else
				{
					ey = Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
					ez = Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
				}
				return new Vector3(Wrap(Math.Asin(-m12)), Wrap(ey), Wrap(ez));
			}
		}

		static float Wrap(double r)
		{
			float a = (float)(r * Mathf.Rad2Deg) % 360;
			if (a < 0)
				a += 360;
			return a >= 360 ? 0 : a;
		}

		public override bool Equals(object o) => o is Quaternion q && x == q.x && y == q.y && z == q.z && w == q.w;
		public override int GetHashCode() => HashCode.Combine(x, y, z, w);
		public override string ToString() => FormattableString.Invariant($"({x:F1}, {y:F1}, {z:F1}, {w:F1})");
	}
}
