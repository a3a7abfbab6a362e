// Stand-in for the Unity engine (not Unity's code): vectors, angles, colours, bounds, rays, Mathf,
// Random, LayerMask and AnimationCurve, with only the members that the game's scripts call.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public static Vector2 one { get { return new Vector2(1, 1); } }
		public static Vector2 operator *(Vector2 v, float f) { return new Vector2(v.x * f, v.y * f); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return Mathf.Sqrt(sqrMagnitude); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 v, float f) { return new Vector3(v.x * f, v.y * f, v.z * f); }
		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public override string ToString() { return string.Format("({0:0.00}, {1:0.00}, {2:0.00})", x, y, z); }

		/// <summary>A critically damped spring towards the target at most maxSpeed fast; it stops on the
		/// target instead of passing it.</summary>
		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime, float maxSpeed)
		{
			float stiffness = 2 / smoothTime, step = Time.deltaTime;
			currentVelocity = currentVelocity + ((target - current) * (stiffness * stiffness) - currentVelocity * (2 * stiffness)) * step;
			if (currentVelocity.magnitude > maxSpeed)
				currentVelocity = currentVelocity * (maxSpeed / currentVelocity.magnitude);
			Vector3 next = current + currentVelocity * step;
			Vector3 before = target - current, after = target - next;
			if (before.x * after.x + before.y * after.y + before.z * after.z > 0)
				return next;
			currentVelocity = zero;
			return target;
		}
	}

	/// <summary>Only holds Euler angles in degrees.</summary>
	public struct Quaternion
	{
		public Vector3 eulerAngles;
		public static Quaternion Euler(float x, float y, float z) { return new Quaternion { eulerAngles = new Vector3(x, y, z) }; }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public Vector3 min { get { return center - size * 0.5f; } }
		public Vector3 max { get { return center + size * 0.5f; } }

		public bool Intersects(Bounds other)
		{
			return min.x <= other.max.x && other.min.x <= max.x && min.y <= other.max.y && other.min.y <= max.y
				&& min.z <= other.max.z && other.min.z <= max.z;
		}

		/// <summary>Slab test: the distance along the ray to where it enters the box.</summary>
		public bool IntersectRay(Ray ray, out float distance)
		{
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			float[] origin = { ray.origin.x, ray.origin.y, ray.origin.z }, direction = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] low = { min.x, min.y, min.z }, high = { max.x, max.y, max.z };
			for (int axis = 0; axis < 3; axis++)
			{
				if (direction[axis] == 0)
				{
					if (origin[axis] < low[axis] || origin[axis] > high[axis])
						near = float.PositiveInfinity;
					continue;
				}
				float a = (low[axis] - origin[axis]) / direction[axis], b = (high[axis] - origin[axis]) / direction[axis];
				near = Mathf.Max(near, Mathf.Min(a, b));
				far = Mathf.Min(far, Mathf.Max(a, b));
			}
			distance = Mathf.Max(near, 0);
			return near <= far && far >= 0;
		}
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
		public Vector3 GetPoint(float distance) { return origin + direction * distance; }
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
	}

	public static class Mathf
	{
		public const float Deg2Rad = (float)System.Math.PI / 180, Infinity = float.PositiveInfinity;
		public static float Abs(float f) { return System.Math.Abs(f); }
		public static float Min(float a, float b) { return System.Math.Min(a, b); }
		public static float Max(float a, float b) { return System.Math.Max(a, b); }
		public static float Sqrt(float f) { return (float)System.Math.Sqrt(f); }
		public static float Sin(float f) { return (float)System.Math.Sin(f); }
		public static float Cos(float f) { return (float)System.Math.Cos(f); }
		public static float Sign(float f) { return f >= 0 ? 1 : -1; }
		public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
		public static float Clamp01(float value) { return Clamp(value, 0, 1); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		/// <summary>
		/// Unity also clamps this result to the range 0 to length; this stub does not.
		/// </summary>
		public static float Repeat(float t, float length) { return t - (float)System.Math.Floor(t / length) * length; }
		public static float MoveTowards(float current, float target, float maxDelta)
		{
			return Abs(target - current) <= maxDelta ? target : current + Sign(target - current) * maxDelta;
		}
	}

	public static class Random
	{
		static readonly System.Random _random = new System.Random();

		/// <summary>The maximum is excluded, as for Unity's integers.</summary>
		public static int Range(int min, int max) { return _random.Next(min, max); }
	}

	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	public class AnimationCurve
	{
		readonly List<Keyframe> _keys = new List<Keyframe>();
		public Keyframe[] keys { get { return _keys.ToArray(); } }

		/// <summary>
		/// Unity inserts the key in time order, returns the index it got, and returns -1 when a key
		/// already sits at that time; this stub always appends and returns the last index.
		/// </summary>
		public int AddKey(float time, float value)
		{
			_keys.Add(new Keyframe(time, value));
			return _keys.Count - 1;
		}
	}
}
