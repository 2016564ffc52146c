// Stand-in for the Unity engine: vectors, rotations, colours, maths, random numbers and time.
using System;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public static Vector2 zero { get { return new Vector2(0, 0); } }

		public Vector2 (float x, float y) { this.x = x; this.y = y; }

		public float magnitude { get { return MathF.Sqrt(x * x + y * y); } }
		// A zero vector stays zero.
		public Vector2 normalized { get { float m = magnitude; return m > 0 ? this / m : zero; } }
		public void Normalize () { this = normalized; }
		public static float Dot (Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }

		public static Vector2 operator + (Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator - (Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator - (Vector2 a) { return new Vector2(-a.x, -a.y); }
		public static Vector2 operator * (Vector2 a, float f) { return new Vector2(a.x * f, a.y * f); }
		public static Vector2 operator / (Vector2 a, float f) { return new Vector2(a.x / f, a.y / f); }
		public static implicit operator Vector3 (Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public static implicit operator Vector2 (Vector3 v) { return new Vector2(v.x, v.y); }
	}

	public struct Vector3 {
		public float x, y, z;
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

		public Vector3 (float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }

		public float magnitude { get { return MathF.Sqrt(x * x + y * y + z * z); } }
		public Vector3 normalized { get { float m = magnitude; return m > 0 ? this / m : zero; } }
		public void Normalize () { this = normalized; }
		public static Vector3 Cross (Vector3 a, Vector3 b) {
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator - (Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator * (Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
		public static Vector3 operator * (float f, Vector3 a) { return a * f; }
		public static Vector3 operator / (Vector3 a, float f) { return new Vector3(a.x / f, a.y / f, a.z / f); }
	}

	public struct Quaternion {
		public float x, y, z, w;
		public static Quaternion identity { get { return new Quaternion { w = 1 }; } }

		// Applied as Unity does: z first, then x, then y, in degrees.
		public Vector3 eulerAngles {
			// Write-only in this stub, while Unity's eulerAngles can also be read.
			set {
				this = Mul(AngleAxis(value.y, new Vector3(0, 1)), Mul(AngleAxis(value.x, new Vector3(1, 0)), AngleAxis(value.z, Vector3.forward)));
			}
		}

		internal static Quaternion AngleAxis (float degrees, Vector3 axis) {
			float half = degrees * Mathf.PI / 360;
			Vector3 a = axis.normalized * MathF.Sin(half);
			return new Quaternion { x = a.x, y = a.y, z = a.z, w = MathF.Cos(half) };
		}

		internal static Quaternion Mul (Quaternion a, Quaternion b) {
			return new Quaternion {
				x = a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				y = a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				z = a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				w = a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z
			};
		}

		// q v q*, through the cross-product form.
		internal Vector3 Rotate (Vector3 v) {
			Vector3 u = new Vector3(x, y, z);
			Vector3 t = 2 * Vector3.Cross(u, v);
			return v + w * t + Vector3.Cross(u, t);
		}
	}

	public struct Color {
		public float r, g, b, a;
		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public static class Mathf {
		public const float PI = MathF.PI;
		public const float Rad2Deg = 57.29578f;
		public static float Sin (float f) { return MathF.Sin(f); }
		public static float Cos (float f) { return MathF.Cos(f); }
		public static float Atan2 (float y, float x) { return MathF.Atan2(y, x); }
		public static float Clamp (float v, float min, float max) { return Math.Clamp(v, min, max); }
		public static float Clamp01 (float v) { return Clamp(v, 0, 1); }
		public static float InverseLerp (float a, float b, float v) { return a == b ? 0 : Clamp01((v - a) / (b - a)); }
	}

	// Seeded with a fixed number on every level load, so runs repeat.
	public static class Random {
		internal static System.Random source = new System.Random(1);
		/// <summary>
		/// NextSingle never returns 1, so value lies in [0, 1) and Range never returns max, while
		/// Unity's Random.value and float Range can return their upper end.
		/// </summary>
		public static float value { get { return source.NextSingle(); } }
		public static float Range (float min, float max) { return min + value * (max - min); }
	}

	public static class Time {
		// One frame is 0.02 s, for FixedUpdate and Update alike.
		public static float deltaTime { get { return 0.02f; } }
	}
}
