// Stand-in for UnityEngine.Object: names, lifetime (Destroy at the end of the frame, after which it == null and is false), Instantiate and FindObjectOfType(s).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object o) { return (o == null || o is Object) && this == (Object)o; }
		public override int GetHashCode() { return base.GetHashCode(); }

		internal static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, null)) return Dead(b);
			if (ReferenceEquals(b, null)) return Dead(a);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Dead(o); }

		public static void Destroy(Object obj) { EngineHost.QueueDestroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { EngineHost.QueueDestroy(obj, t); }
		public static void DestroyObject(Object obj) { EngineHost.QueueDestroy(obj, 0f); }
		public static void DestroyObject(Object obj, float t) { EngineHost.QueueDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }

		/// <summary>
		/// Any GameObject is marked here, root or child, while Unity keeps only root GameObjects
		/// and, for a child, logs a warning and does nothing.
		/// </summary>
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj is Component ? ((Component)obj).gameObject : null);
			if (!Dead(go)) go.keep = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		// Active GameObjects, or the live components of a type on them, as an array of that type.
		public static Object[] FindObjectsOfType(Type type)
		{
			// Only GameObjects in EngineHost.objects and their components are searched, so an
			// Object on no GameObject, such as a ScriptableObject instance, is never found here,
			// while Unity also returns loaded objects of that kind.
			List<Object> found = new List<Object>();
			foreach (GameObject go in EngineHost.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components)
				{
					if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
				}
			}
			Array a = Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
			for (int i = 0; i < found.Count; i++) a.SetValue(found[i], i);
			return (Object[])a;
		}

		public static Object Instantiate(Object original) { return Clone(original, null, null); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }

		// A GameObject (or a component's GameObject) is copied with its children and the serialized
		// field values of its components, references inside the copied tree pointing at the copies;
		// then its components wake as new ones do. Other objects are copied field by field.
		static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			if (go == null)
			{
				// Every field, serialized or not, starts as a shallow copy of the original's here,
				// while Unity builds a fresh instance whose non-serialized fields keep their
				// initial values.
				Object o = (Object)original.MemberwiseClone();
				CopyFields(original, o, original.GetType(), map, 0);
				o.name = original.name + "(Clone)";
				return o;
			}
			List<Component> made = new List<Component>();
			GameObject root = CloneTree(go, null, map, made);
			root.name = go.name + "(Clone)";
			root.transform.position = position ?? go.transform.position;
			root.transform.rotation = rotation ?? go.transform.rotation;
			foreach (KeyValuePair<Object, Object> p in map)
			{
				if (p.Key is Component && !(p.Key is Transform)) CopyFields(p.Key, p.Value, p.Key.GetType(), map, 0);
			}
			foreach (Component c in made) c.held = false;
			EngineHost.Refresh(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> made)
		{
			GameObject dst = new GameObject(src.name);
			dst.self = src.self;
			dst.tag = src.tag;
			dst.layer = src.layer;
			map[src] = dst;
			map[src.transform] = dst.transform;
			if (parent != null) dst.transform.Attach(parent);
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localRotation = src.transform.localRotation;
			dst.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components.ToArray())
			{
				if (c is Transform || c.destroyed) continue;
				Component n = dst.Create(c.GetType());
				n.held = true;
				made.Add(n);
				if (c is Behaviour) ((Behaviour)n).on = ((Behaviour)c).on;
				map[c] = n;
			}
			foreach (Transform child in src.transform.children.ToArray()) CloneTree(child.gameObject, dst.transform, map, made);
			return dst;
		}

		static readonly Type[] EngineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };

		internal static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		// Fields the serializer keeps (the stand-ins' own fields, all of them) take the source's values.
		static void CopyFields(object src, object dst, Type t, Dictionary<Object, Object> map, int depth)
		{
			for (; t != null && Array.IndexOf(EngineBases, t) < 0; t = t.BaseType)
			{
				bool stub = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsStatic || f.IsInitOnly || !(stub || Serialized(f))) continue;
					object v;
					if (CopyValue(f.GetValue(src), f.FieldType, map, depth, out v) || stub) f.SetValue(dst, v ?? f.GetValue(src));
				}
			}
		}

		static bool CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth, out object copy)
		{
			copy = v;
			if (v == null || type.IsPrimitive || type.IsEnum || v is string || type.IsValueType) return true;
			Object o = v as Object;
			if (o != null)
			{
				Object m;
				if (map.TryGetValue(o, out m)) copy = m;
				return true;
			}
			if (v is Array)
			{
				Array a = (Array)v;
				Type e = type.GetElementType();
				Array n = Array.CreateInstance(e, a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object x;
					CopyValue(a.GetValue(i), e, map, depth, out x);
					n.SetValue(x, i);
				}
				copy = n;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(type);
				Type e = type.GetGenericArguments()[0];
				foreach (object item in (IList)v)
				{
					object x;
					CopyValue(item, e, map, depth, out x);
					n.Add(x);
				}
				copy = n;
				return true;
			}
			// Nested serializable classes are copied eight levels deep here (depth 0 to 7). A
			// field nested deeper keeps whatever the new parent's constructor set, and an array or
			// list element becomes null, while Unity's serializer goes ten levels deep.
			if (depth < 8 && type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract
				&& !(type.Namespace ?? "").StartsWith("System") && type.GetConstructor(Type.EmptyTypes) != null)
			{
				copy = Activator.CreateInstance(type);
				CopyFields(v, copy, type, map, depth + 1);
				return true;
			}
			copy = null;
			return false;
		}
	}
}
