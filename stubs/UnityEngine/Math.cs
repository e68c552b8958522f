// Stand-in for the Unity engine, which can't run here: vectors, colours and the maths the game uses.
using System;
using System.Globalization;

namespace UnityEngine {
	/// <summary>
	/// Only two fields and a constructor, unlike Unity's Vector2, which also has operators,
	/// magnitude and conversion to Vector3.
	/// </summary>
	public struct Vector2 {
		public float x, y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }

		public float magnitude { get { return Mathf.Sqrt(x * x + y * y + z * z); } }

		public static Vector3 operator +(Vector3 a, Vector3 b) {
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b) {
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator *(Vector3 a, float d) {
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public static Vector3 operator *(float d, Vector3 a) {
			return a * d;
		}

		/// <summary>
		/// t is clamped to 0..1.
		/// </summary>
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
			return a + (b - a) * Mathf.Clamp01(t);
		}
	}

	/// <summary>
	/// Unity's Color also has arithmetic operators and named colours such as white; this stub has
	/// neither.
	/// </summary>
	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b) : this(r, g, b, 1f) {
		}

		public Color(float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color Lerp(Color from, Color to, float t) {
			t = Mathf.Clamp01(t);
			return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
		}

		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
		}
	}

	public static class Mathf {
		public static float Log(float f, float p) {
			return (float)Math.Log(f, p);
		}

		public static float Pow(float f, float p) {
			return (float)Math.Pow(f, p);
		}

		public static float Sqrt(float f) {
			return (float)Math.Sqrt(f);
		}

		public static float Abs(float f) {
			return Math.Abs(f);
		}

		public static float Clamp01(float value) {
			return Math.Clamp(value, 0f, 1f);
		}
	}

	public static class Random {
		static System.Random random = new System.Random();

		/// <summary>
		/// An int from min up to but not including max.
		/// </summary>
		public static int Range(int min, int max) {
			return random.Next(min, max);
		}
	}
}
