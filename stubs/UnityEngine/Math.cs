// A stand-in for Unity, not the engine: the colour, vector and number helpers that the game's scripts call.
namespace UnityEngine
{
	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a = 1f)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color operator +(Color x, Color y)
		{
			return new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
		}

		public static Color operator -(Color x, Color y)
		{
			return new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a);
		}

		public static Color operator *(Color color, float factor)
		{
			return new Color(color.r * factor, color.g * factor, color.b * factor, color.a * factor);
		}
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 Lerp(Vector2 from, Vector2 to, float t)
		{
			return new Vector2(Mathf.Lerp(from.x, to.x, t), Mathf.Lerp(from.y, to.y, t));
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 one
		{
			get { return new Vector3(1f, 1f, 1f); }
		}

		public static Vector3 operator +(Vector3 u, Vector3 v)
		{
			return new Vector3(u.x + v.x, u.y + v.y, u.z + v.z);
		}

		public static Vector3 operator -(Vector3 u, Vector3 v)
		{
			return new Vector3(u.x - v.x, u.y - v.y, u.z - v.z);
		}

		public static Vector3 operator *(Vector3 v, float factor)
		{
			return new Vector3(v.x * factor, v.y * factor, v.z * factor);
		}
	}

	public static class Mathf
	{
		public static float Clamp(float value, float min, float max)
		{
			return value < min ? min : value > max ? max : value;
		}

		public static int Clamp(int value, int min, int max)
		{
			return value < min ? min : value > max ? max : value;
		}

		public static float Lerp(float from, float to, float t)
		{
			return from + (to - from) * Clamp(t, 0f, 1f);
		}

		// The shortest turn from one angle to another, within -180 to 180 degrees.
		public static float DeltaAngle(float current, float target)
		{
			float delta = (target - current) % 360f;
			return delta > 180f ? delta - 360f : delta <= -180f ? delta + 360f : delta;
		}
	}

	public static class Random
	{
		private static readonly System.Random random = new System.Random();

		// As Unity: max is left out, and min comes back when max <= min.
		public static int Range(int min, int max)
		{
			return max <= min ? min : random.Next(min, max);
		}

		/// <summary>
		/// max never comes back in this stub, unlike Unity, whose float Range can return max.
		/// </summary>
		public static float Range(float min, float max)
		{
			return min + (float)random.NextDouble() * (max - min);
		}
	}

	public static class Time
	{
		/// <summary>
		/// A fixed 0.02 s on every frame in this stub, unlike Unity, where it is the real time the
		/// last frame took.
		/// </summary>
		public static float deltaTime
		{
			get { return Engine.step; }
		}
	}
}
