// Stand-in for Unity physics: Rigidbody, the colliders, Collision, ContactPoint, ForceMode and Physics: they keep their state and simulate no motion; box colliders touching a body's box send the contact messages; raycasts hit nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;
		public bool useGravity = true;
		public float mass = 1f;

		// Forces change the velocity as one fixed step of 0.02 s would; nothing moves the body.
		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			switch (mode)
			{
				case ForceMode.Force: velocity += force * (0.02f / mass); break;
				case ForceMode.Acceleration: velocity += force * 0.02f; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
		}
		public void Sleep() { velocity = Vector3.zero; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
		public Collider thisCollider;
		public Collider otherCollider;
	}

	public class Collision
	{
		public Collider collider;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts = new ContactPoint[0];
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { return false; }
		public static RaycastHit[] RaycastAll(Ray ray) { return new RaycastHit[0]; }
		public static RaycastHit[] RaycastAll(Ray ray, float distance) { return new RaycastHit[0]; }
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask) { return new RaycastHit[0]; }

		static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

		// Each fixed step: an enabled box of an object with a Rigidbody that newly overlaps another enabled box (both as
		// axis-aligned boxes at their objects' positions and scales) sends OnTriggerEnter (either is a trigger) or
		// OnCollisionEnter to both objects, OnCollisionStay while they touch, OnTriggerExit or OnCollisionExit when they part.
		internal static void Step(IEnumerable<GameObject> objects)
		{
			List<BoxCollider> boxes = objects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<BoxCollider>()).Where(b => b.enabled && !b.destroyed).ToList();
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			foreach (BoxCollider a in boxes.Where(b => b.GetComponent<Rigidbody>() != null))
			{
				foreach (BoxCollider b in boxes)
				{
					if (b.gameObject != a.gameObject && !now.Contains(new KeyValuePair<Collider, Collider>(b, a)) && Overlap(a, b)) now.Add(new KeyValuePair<Collider, Collider>(a, b));
				}
			}
			foreach (KeyValuePair<Collider, Collider> p in now) Contact(p.Key, p.Value, touching.Contains(p) ? "Stay" : "Enter");
			foreach (KeyValuePair<Collider, Collider> p in touching) if (!now.Contains(p) && p.Key && p.Value) Contact(p.Key, p.Value, "Exit");
			touching = now;
		}

		// A new engine: no contacts are left over from the old one.
		internal static void Forget()
		{
			touching.Clear();
		}

		static void Contact(Collider a, Collider b, string phase)
		{
			bool trigger = a.isTrigger || b.isTrigger;
			if (trigger && phase == "Stay") return;
			string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
			EngineHost.Send(a.gameObject, message, trigger ? (object)b : new Collision { collider = b });
			EngineHost.Send(b.gameObject, message, trigger ? (object)a : new Collision { collider = a });
		}

		static bool Overlap(BoxCollider a, BoxCollider b)
		{
			Vector3 ca = a.transform.position + Vector3.Scale(a.center, a.transform.lossyScale), cb = b.transform.position + Vector3.Scale(b.center, b.transform.lossyScale);
			Vector3 ha = Vector3.Scale(a.size, a.transform.lossyScale) * 0.5f, hb = Vector3.Scale(b.size, b.transform.lossyScale) * 0.5f;
			return Mathf.Abs(ca.x - cb.x) < Mathf.Abs(ha.x) + Mathf.Abs(hb.x) && Mathf.Abs(ca.y - cb.y) < Mathf.Abs(ha.y) + Mathf.Abs(hb.y)
				&& Mathf.Abs(ca.z - cb.z) < Mathf.Abs(ha.z) + Mathf.Abs(hb.z);
		}
	}
}
