// Stand-in for UnityEngine.Ray, Plane and RaycastHit: rays and planes with real intersection maths.
namespace UnityEngine
{
	public struct Ray
	{
		Vector3 mOrigin;
		Vector3 mDirection;

		public Ray(Vector3 origin, Vector3 direction) { mOrigin = origin; mDirection = direction.normalized; }

		public Vector3 origin { get { return mOrigin; } set { mOrigin = value; } }
		public Vector3 direction { get { return mDirection; } set { mDirection = value.normalized; } }
		public Vector3 GetPoint(float distance) { return mOrigin + mDirection * distance; }
		public override string ToString() { return string.Format("Origin: {0}, Dir: {1}", mOrigin, mDirection); }
	}

	public struct Plane
	{
		Vector3 mNormal;
		float mDistance;

		public Plane(Vector3 inNormal, Vector3 inPoint) { mNormal = inNormal.normalized; mDistance = -Vector3.Dot(mNormal, inPoint); }
		public Plane(Vector3 inNormal, float d) { mNormal = inNormal.normalized; mDistance = d; }
		public Plane(Vector3 a, Vector3 b, Vector3 c) : this(Vector3.Cross(b - a, c - a), a) { }

		public Vector3 normal { get { return mNormal; } set { mNormal = value; } }
		public float distance { get { return mDistance; } set { mDistance = value; } }

		public float GetDistanceToPoint(Vector3 p) { return Vector3.Dot(mNormal, p) + mDistance; }
		public bool GetSide(Vector3 p) { return GetDistanceToPoint(p) > 0f; }
		public bool SameSide(Vector3 a, Vector3 b) { return GetSide(a) == GetSide(b); }

		public bool Raycast(Ray ray, out float enter)
		{
			float vdot = Vector3.Dot(ray.direction, mNormal);
			float ndot = -Vector3.Dot(ray.origin, mNormal) - mDistance;
			if (Mathf.Approximately(vdot, 0f))
			{
				enter = 0f;
				return false;
			}
			enter = ndot / vdot;
			return enter > 0f;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}
}
