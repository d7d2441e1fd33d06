// A plain stand-in for the Unity engine: its vector and rotation math, handed on to System.Numerics.
using System;
using N = System.Numerics;

namespace UnityEngine {

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

		public static float Distance(Vector3 a, Vector3 b) { return N.Vector3.Distance(a, b); }

		public static implicit operator N.Vector3(Vector3 v) { return new N.Vector3(v.x, v.y, v.z); }
		public static implicit operator Vector3(N.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }
	}

	public struct Quaternion {
		internal N.Quaternion q;

		internal Quaternion(N.Quaternion q) { this.q = q; }

		public static Quaternion identity { get { return new Quaternion(N.Quaternion.Identity); } }

		// Degrees, turned about z, then x, then y, as Unity turns them.
		public static Quaternion Euler(float x, float y, float z) {
			float r = MathF.PI / 180f;
			return new Quaternion(N.Quaternion.CreateFromYawPitchRoll(y * r, x * r, z * r));
		}
		public static Quaternion Euler(Vector3 e) { return Euler(e.x, e.y, e.z); }

		// Forward along +z, up toward world up; straight up or down takes world +z as its up.
		public static Quaternion LookRotation(Vector3 forward) {
			N.Vector3 z = forward;
			if (z.LengthSquared() < 1e-12f)
				return identity;
			z = N.Vector3.Normalize(z);
			N.Vector3 x = N.Vector3.Cross(N.Vector3.UnitY, z);
			if (x.LengthSquared() < 1e-12f)
				x = N.Vector3.Cross(N.Vector3.UnitZ, z);
			x = N.Vector3.Normalize(x);
			N.Vector3 y = N.Vector3.Cross(z, x);
			N.Matrix4x4 m = new N.Matrix4x4(x.X, x.Y, x.Z, 0, y.X, y.Y, y.Z, 0, z.X, z.Y, z.Z, 0, 0, 0, 0, 1);
			return new Quaternion(N.Quaternion.Normalize(N.Quaternion.CreateFromRotationMatrix(m)));
		}

		public static Quaternion Lerp(Quaternion a, Quaternion b, float t) {
			return new Quaternion(N.Quaternion.Lerp(a.q, b.q, Mathf.Clamp(t, 0, 1)));
		}

		// Degrees; looking straight up or down, the turn about z is taken as 0.
		public Vector3 eulerAngles {
			// Angles here run from -90 to 90 for x and -180 to 180 for y and z, unlike Unity,
			// which gives each in 0 to 360.
			get {
				Vector3 forward = this * new Vector3(0, 0, 1), right = this * new Vector3(1, 0, 0), up = this * new Vector3(0, 1, 0);
				float x = MathF.Asin(Mathf.Clamp(-forward.y, -1, 1));
				if (MathF.Abs(forward.y) > 0.9999f)
					return new Vector3(x, MathF.Atan2(-right.z, right.x), 0) * (180 / MathF.PI);
				return new Vector3(x, MathF.Atan2(forward.x, forward.z), MathF.Atan2(right.y, up.y)) * (180 / MathF.PI);
			}
		}

		internal Quaternion inverse { get { return new Quaternion(N.Quaternion.Inverse(q)); } }

		public static Quaternion operator *(Quaternion a, Quaternion b) { return new Quaternion(a.q * b.q); }
		public static Vector3 operator *(Quaternion a, Vector3 v) { return N.Vector3.Transform(v, a.q); }
	}

	public struct Ray {
		public Vector3 origin, direction;

		/// <summary>
		/// Unlike Unity, whose Ray normalizes its direction, this stub keeps the direction as
		/// given, so GetPoint measures distance in units of its length.
		/// </summary>
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }

		public Vector3 GetPoint(float distance) { return origin + direction * distance; }
	}

	public struct Plane {
		Vector3 normal;
		float distance;

		public Plane(Vector3 normal, Vector3 point) {
			this.normal = N.Vector3.Normalize(normal);
			distance = -N.Vector3.Dot(this.normal, point);
		}

		// False when the ray runs parallel to the plane or meets it behind its origin.
		public bool Raycast(Ray ray, out float enter) {
			float along = N.Vector3.Dot(ray.direction, normal);
			enter = 0;
			if (MathF.Abs(along) < 1e-6f)
				return false;
			enter = -(N.Vector3.Dot(ray.origin, normal) + distance) / along;
			return enter > 0;
		}
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public static class Mathf {
		public static float Clamp(float value, float min, float max) { return Math.Max(min, Math.Min(max, value)); }
	}
}
