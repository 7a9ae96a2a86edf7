// Stand-in for UnityEngine.Bounds: an axis-aligned box (center and extents).
using System;

namespace UnityEngine
{
	public struct Bounds : IEquatable<Bounds>
	{
		Vector3 mCenter;
		Vector3 mExtents;

		public Bounds(Vector3 center, Vector3 size) { mCenter = center; mExtents = size * 0.5f; }

		public Vector3 center { get { return mCenter; } set { mCenter = value; } }
		public Vector3 extents { get { return mExtents; } set { mExtents = value; } }
		public Vector3 size { get { return mExtents * 2f; } set { mExtents = value * 0.5f; } }
		public Vector3 min { get { return mCenter - mExtents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return mCenter + mExtents; } set { SetMinMax(min, value); } }

		public void SetMinMax(Vector3 min, Vector3 max) { mExtents = (max - min) * 0.5f; mCenter = min + mExtents; }
		public void Encapsulate(Vector3 p) { SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p)); }
		public void Encapsulate(Bounds b) { Encapsulate(b.min); Encapsulate(b.max); }
		public void Expand(float amount) { mExtents += new Vector3(amount, amount, amount) * 0.5f; }
		public void Expand(Vector3 amount) { mExtents += amount * 0.5f; }
		public bool Contains(Vector3 p)
		{
			Vector3 a = min, b = max;
			return p.x >= a.x && p.y >= a.y && p.z >= a.z && p.x <= b.x && p.y <= b.y && p.z <= b.z;
		}
		public bool Intersects(Bounds o)
		{
			Vector3 a = min, b = max, c = o.min, d = o.max;
			return a.x <= d.x && b.x >= c.x && a.y <= d.y && b.y >= c.y && a.z <= d.z && b.z >= c.z;
		}

		public static bool operator ==(Bounds a, Bounds b) { return a.center == b.center && a.extents == b.extents; }
		public static bool operator !=(Bounds a, Bounds b) { return !(a == b); }
		public bool Equals(Bounds o) { return mCenter.Equals(o.mCenter) && mExtents.Equals(o.mExtents); }
		public override bool Equals(object o) { return o is Bounds && Equals((Bounds)o); }
		public override int GetHashCode() { return mCenter.GetHashCode() ^ (mExtents.GetHashCode() << 2); }
		public override string ToString() { return string.Format("Center: {0}, Extents: {1}", mCenter, mExtents); }
	}
}
