// Stand-in for UnityEngine.GameObject: its components, active state (with Awake/OnEnable/OnDisable), tag, layer, Find and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool self = true;
		internal bool keep;
		internal Component owner;

		/// <summary>
		/// This stub takes any string as a tag, unlike Unity, which throws when a tag is assigned
		/// that the project has not defined.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// This stub stores any int as the layer, while Unity accepts only layers 0 to 31.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			Create(typeof(Transform));
			if (!asset) EngineHost.objects.Add(this);
		}
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)components[0]; } }

		public bool activeSelf { get { return self; } }
		public bool activeInHierarchy
		{
			get
			{
				Transform p = transform.parent;
				return self && !destroyed && (p == null || p.gameObject.activeInHierarchy);
			}
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (self == value) return;
			self = value;
			EngineHost.Refresh(this);
		}

		public void SetActiveRecursively(bool value)
		{
			SetSelf(this, value);
			EngineHost.Refresh(this);
		}

		static void SetSelf(GameObject go, bool value)
		{
			go.self = value;
			foreach (Transform t in go.transform.children) SetSelf(t.gameObject, value);
		}

		public bool CompareTag(string tag) { return this.tag == tag; }

		internal Component Create(Type t)
		{
			// This stub adds only the first type named by each RequireComponent, while Unity adds
			// every type the attribute names, up to three.
			foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (r.m_Type0 != null && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			}
			Component c = (Component)Activator.CreateInstance(t, true);
			c.go = this;
			components.Add(c);
			return c;
		}

		// Awake then OnEnable run now if the object is active, unless a scene is being built
		// (then they run once the scene's references are filled).
		public Component AddComponent(Type componentType)
		{
			Component c = Create(componentType);
			if (EngineHost.building)
			{
				c.held = true;
				EngineHost.built.Add(c);
			}
			else
			{
				c.UpdateState();
			}
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && c.GetType().Name == type) return c;
			}
			return null;
		}

		public Component[] GetComponents(Type type) { return Collect<Component>(type, false, false).ToArray(); }
		public T[] GetComponents<T>() { return Collect<T>(typeof(T), false, false).ToArray(); }

		public Component GetComponentInChildren(Type type)
		{
			List<Component> all = Collect<Component>(type, true, false);
			return all.Count > 0 ? all[0] : null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type type) { return Collect<Component>(type, true, false).ToArray(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return Collect<Component>(type, true, includeInactive).ToArray(); }
		public T[] GetComponentsInChildren<T>() { return Collect<T>(typeof(T), true, false).ToArray(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect<T>(typeof(T), true, includeInactive).ToArray(); }

		internal List<T> Collect<T>(Type type, bool children, bool includeInactive)
		{
			List<T> found = new List<T>();
			Collect(this, type, children, includeInactive, found);
			return found;
		}

		static void Collect<T>(GameObject go, Type type, bool children, bool includeInactive, List<T> found)
		{
			if (children && !includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c)) found.Add((T)(object)c);
			}
			if (!children) return;
			foreach (Transform t in go.transform.children.ToArray()) Collect(t.gameObject, type, true, includeInactive, found);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!EngineHost.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool any = false;
			foreach (Transform t in transform.GetComponentsInChildren<Transform>()) any |= EngineHost.Send(t.gameObject, methodName, parameter);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		// By name or by path ("a/b/c"), among the active objects.
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			string[] path = name.TrimStart('/').Split('/');
			foreach (GameObject go in EngineHost.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
				Transform t = go.transform;
				bool ok = true;
				for (int i = path.Length - 2; i >= 0 && ok; i--)
				{
					t = t.parent;
					ok = t != null && t.name == path[i];
				}
				if (ok && (!name.StartsWith("/") || t.parent == null)) return go;
			}
			return null;
		}
	}
}
