// Stand-in for the Unity engine's maths helpers and small value types: plain maths so the project's scripts run outside the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public const float Epsilon = float.Epsilon;
		public const float Infinity = float.PositiveInfinity;
		public const float NegativeInfinity = float.NegativeInfinity;

		public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
		public static float Clamp01(float v) => Clamp(v, 0f, 1f);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static float InverseLerp(float a, float b, float v) => a == b ? 0 : Clamp01((v - a) / (b - a));
		public static float Min(float a, float b) => a < b ? a : b;
		public static int Min(int a, int b) => a < b ? a : b;
		public static float Max(float a, float b) => a > b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;
		public static float Abs(float f) => Math.Abs(f);
		public static int Abs(int i) => Math.Abs(i);
		public static float Sqrt(float f) => (float)Math.Sqrt(f);
		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Cos(float f) => (float)Math.Cos(f);
		public static float Floor(float f) => (float)Math.Floor(f);
		public static int FloorToInt(float f) => (int)Math.Floor(f);
		public static int CeilToInt(float f) => (int)Math.Ceiling(f);
		public static int RoundToInt(float f) => (int)Math.Round(f);
		public static bool Approximately(float a, float b) => Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8);
		public static float Sign(float f) => f >= 0 ? 1 : -1;
		public static float Pow(float f, float p) => (float)Math.Pow(f, p);
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1) { }

		public static Color white => new Color(1, 1, 1);
		public static Color black => new Color(0, 0, 0);
		public static Color red => new Color(1, 0, 0);
		public static Color green => new Color(0, 1, 0);
		public static Color blue => new Color(0, 0, 1);
		public static Color yellow => new Color(1, 0.92f, 0.016f);
		public static Color clear => new Color(0, 0, 0, 0);
		public static Color gray => new Color(0.5f, 0.5f, 0.5f);

		public static Color Lerp(Color a, Color b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }

		public static Color operator +(Color a, Color b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
		public static Color operator -(Color a, Color b) => a + b * -1;
		public static Color operator *(Color a, Color b) => new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a);
		public static Color operator *(Color a, float d) => new Color(a.r * d, a.g * d, a.b * d, a.a * d);
		public static bool operator ==(Color a, Color b) => new Vector4(a.r, a.g, a.b, a.a) == new Vector4(b.r, b.g, b.b, b.a);
		public static bool operator !=(Color a, Color b) => !(a == b);

		public override bool Equals(object o) => o is Color c && r == c.r && g == c.g && b == c.b && a == c.a;
		public override int GetHashCode() => HashCode.Combine(r, g, b, a);
		public override string ToString() => FormattableString.Invariant($"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})");
	}

	public struct Rect
	{
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public float x { get; set; }
		public float y { get; set; }
		public float width { get; set; }
		public float height { get; set; }
		/// <summary>
		/// These four edges are read-only in this stub, whereas Unity's Rect also lets xMin, yMin,
		/// xMax and yMax be set.
		/// </summary>
		public float xMin => x;
		public float yMin => y;
		public float xMax => x + width;
		public float yMax => y + height;

		public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;

		public static bool operator ==(Rect a, Rect b) => a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height;
		public static bool operator !=(Rect a, Rect b) => !(a == b);

		public override bool Equals(object o) => o is Rect r && this == r;
		public override int GetHashCode() => HashCode.Combine(x, y, width, height);
		public override string ToString() => FormattableString.Invariant($"(x:{x:F2}, y:{y:F2}, width:{width:F2}, height:{height:F2})");
	}

	public struct Bounds
	{
		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

		public Vector3 center { get; set; }
		public Vector3 extents { get; set; }
		public Vector3 size { get => extents * 2; set => extents = value * 0.5f; }
		public Vector3 min => center - extents;
		public Vector3 max => center + extents;

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			extents = (max - min) * 0.5f;
			center = min + extents;
		}

		public void Encapsulate(Vector3 p)
		{
			Vector3 lo = min, hi = max;
			for (int i = 0; i < 3; i++)
			{
				lo[i] = Math.Min(lo[i], p[i]);
				hi[i] = Math.Max(hi[i], p[i]);
			}
			SetMinMax(lo, hi);
		}

		public void Encapsulate(Bounds b)
		{
			Encapsulate(b.min);
			Encapsulate(b.max);
		}

		public bool Contains(Vector3 p) => Intersects(new Bounds(p, Vector3.zero));

		public bool Intersects(Bounds b)
		{
			Vector3 lo = min, hi = max, blo = b.min, bhi = b.max;
			return lo.x <= bhi.x && hi.x >= blo.x && lo.y <= bhi.y && hi.y >= blo.y && lo.z <= bhi.z && hi.z >= blo.z;
		}

		public override string ToString() => "Center: " + center + ", Extents: " + extents;
	}

	public struct Ray
	{
		Vector3 dir;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }

		public Vector3 origin { get; set; }
		public Vector3 direction { get => dir; set => dir = value.normalized; }

		public Vector3 GetPoint(float distance) => origin + dir * distance;
	}

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;

		public Keyframe(float time, float value) : this(time, value, 0, 0) { }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	public class AnimationCurve
	{
		List<Keyframe> mKeys = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys
		{
			get => mKeys.ToArray();
			set
			{
				mKeys.Clear();
				foreach (Keyframe k in value ?? new Keyframe[0])
					AddKey(k);
			}
		}

		public int length => mKeys.Count;
		public Keyframe this[int i] => mKeys[i];

		public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));

		/// <summary>
		/// A key at a time the curve already has is inserted after the existing one and its index
		/// returned; Unity's AnimationCurve.AddKey adds nothing and returns -1 in that case.
		/// </summary>
		public int AddKey(Keyframe key)
		{
			int i = mKeys.Count;
			while (i > 0 && mKeys[i - 1].time > key.time)
				i--;
			mKeys.Insert(i, key);
			return i;
		}

		public static AnimationCurve Linear(float t0, float v0, float t1, float v1)
		{
			float s = t1 == t0 ? 0 : (v1 - v0) / (t1 - t0);
			return new AnimationCurve(new Keyframe(t0, v0, s, s), new Keyframe(t1, v1, s, s));
		}

		public float Evaluate(float t)
		{
			int n = mKeys.Count;
			if (n == 0)
				return 0;
			if (t <= mKeys[0].time)
				return mKeys[0].value;
			if (t >= mKeys[n - 1].time)
				return mKeys[n - 1].value;
			int i = 0;
			while (mKeys[i + 1].time <= t)
				i++;
			Keyframe k0 = mKeys[i], k1 = mKeys[i + 1];
			float dt = k1.time - k0.time, s = (t - k0.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2 * s3 - 3 * s2 + 1) * k0.value + (s3 - 2 * s2 + s) * dt * k0.outTangent + (3 * s2 - 2 * s3) * k1.value + (s3 - s2) * dt * k1.inTangent;
		}
	}
}
