// Stand-in for UnityEngine.Transform: the hierarchy and local position/rotation/scale, with world values computed through the parent chain.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Transform up_;
		internal readonly List<Transform> children = new List<Transform>();

		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }

		// Setting the parent keeps the world position, rotation and scale, as Unity does.
		public Transform parent
		{
			get { return up_; }
			set
			{
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				Attach(value);
				position = p;
				rotation = r;
				Vector3 ps = up_ == null ? Vector3.one : up_.lossyScale;
				localScale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
				EngineHost.Refresh(gameObject);
			}
		}

		internal void Attach(Transform p)
		{
			for (Transform t = p; t != null; t = t.up_)
			{
				if (t == this) return;
			}
			if (up_ != null) up_.children.Remove(this);
			up_ = p;
			if (p != null) p.children.Add(this);
		}

		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		public Transform root { get { return up_ == null ? this : up_.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public void DetachChildren()
		{
			foreach (Transform c in children.ToArray()) c.parent = null;
		}

		public Vector3 position
		{
			get { return up_ == null ? localPosition : up_.TransformPoint(localPosition); }
			set { localPosition = up_ == null ? value : up_.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return up_ == null ? localRotation : up_.rotation * localRotation; }
			set { localRotation = up_ == null ? value : Quaternion.Inverse(up_.rotation) * value; }
		}
		/// <summary>
		/// This stub multiplies the local scales axis by axis and leaves out rotation, whereas
		/// Unity's lossyScale also accounts for rotated parents, so the two differ under
		/// non-uniform scale.
		/// </summary>
		public Vector3 lossyScale { get { return up_ == null ? localScale : Vector3.Scale(up_.lossyScale, localScale); } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(localPosition, localRotation, localScale);
				return up_ == null ? m : up_.localToWorldMatrix * m;
			}
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			p = localPosition + localRotation * Vector3.Scale(localScale, p);
			return up_ == null ? p : up_.TransformPoint(p);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (up_ != null) p = up_.InverseTransformPoint(p);
			p = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(Div(p.x, localScale.x), Div(p.y, localScale.y), Div(p.z, localScale.z));
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

		public void Translate(Vector3 translation) { position += TransformDirection(translation); }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Translate(Vector3 translation, Transform relativeTo)
		{
			position += relativeTo == null ? translation : relativeTo.TransformDirection(translation);
		}

		public void Rotate(Vector3 eulerAngles) { localRotation = localRotation * Quaternion.Euler(eulerAngles); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

		public void LookAt(Transform target) { LookAt(target.position); }
		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			if (d != Vector3.zero) rotation = Quaternion.LookRotation(d);
		}
	}
}
