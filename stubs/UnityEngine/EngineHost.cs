// Stand-in for Unity's player loop, messages and scene loading: the host API that the host program and tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		// Scene name -> builder that creates the scene's objects; the index is the order of registration.
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> built = new List<Component>();
		internal static bool building, quitRequested;
		internal static int level;
		internal static string levelName = "";

		sealed class Timer
		{
			public MonoBehaviour owner;
			public string method;
			public float at, repeat;
		}

		sealed class Load
		{
			public string name;
			public bool additive;
			public AsyncOperation op;
		}

		enum Phase { Update, Fixed, EndOfFrame }

		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Timer> timers = new List<Timer>();
		static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		static readonly HashSet<Object> dying = new HashSet<Object>();
		static readonly List<Load> loads = new List<Load>();
		static readonly Dictionary<string, MethodInfo[]> methods = new Dictionary<string, MethodInfo[]>();

		// A full load destroys every root object not kept by DontDestroyOnLoad, runs the builder, fills the
		// new components' unassigned references, then wakes them (Awake, OnEnable) and sends OnLevelWasLoaded.
		public static void LoadScene(string name) { LoadNow(name, false); }

		public static void Frame()
		{
			Time.frameCount++;
			Time.deltaTime = Time.Step * Time.timeScale;
			Time.time += Time.deltaTime;
			foreach (Component c in Live())
			{
				if (c.live && !c.started && !c.destroyed)
				{
					c.started = true;
					Message(c, "Start", null);
				}
			}
			while (Time.fixedDeltaTime > 0f && Time.fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				// Inside the fixed step deltaTime is the fixed step, as the engine gives it.
				Time.deltaTime = Time.fixedDeltaTime;
				Call("FixedUpdate");
				Physics.Step(objects.ToArray());
				RunCoroutines(Phase.Fixed);
			}
			Time.deltaTime = Time.Step * Time.timeScale;
			Call("Update");
			RunCoroutines(Phase.Update);
			RunTimers();
			Call("LateUpdate");
			RunCoroutines(Phase.EndOfFrame);
			RunDestroys();
			RunLoads();
			// What a new scene's Awake destroyed goes before the next frame: it gets no Start.
			RunDestroys();
		}

		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++) Frame();
		}

		public static void Pause(bool paused)
		{
			foreach (Component c in Live()) Message(c, "OnApplicationPause", paused);
		}

		public static void Quit()
		{
			foreach (Component c in Live()) Message(c, "OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go.transform.parent == null) DestroyNow(go);
			}
			objects.Clear();
			built.Clear();
			coroutines.Clear();
			timers.Clear();
			doomed.Clear();
			dying.Clear();
			loads.Clear();
			Scenes.Clear();
			building = quitRequested = false;
			level = 0;
			levelName = "";
			Time.time = Time.deltaTime = Time.fixedTime = Time.levelLoadTime = 0f;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			Time.fixedDeltaTime = 0.02f;
			Resources.UnloadUnusedAssets();
			Physics.Forget();
			PlayerPrefs.Reload();
		}

		// Each public or [SerializeField] field of the component's own classes that is still null gets a value
		// as a scene would give it: a string "", an empty array or list, a new [Serializable] object, and an
		// engine object: the live one of that type, else a blank inactive placeholder named after the field
		// (a GameObject or Transform field, or an engine or toolkit component, always gets a placeholder;
		// [HideInInspector] ones stay null).
		public static void FillReferences(Component c)
		{
			if (!c) return;
			for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Object.Serialized(f) || f.GetValue(c) != null) continue;
					object v = null;
					try
					{
						v = Empty(f.FieldType);
						// In this stub an unassigned object reference gets a live object or a
						// placeholder, unlike a Unity build, where such a field stays null, so a
						// null check on the field here finds an object.
						if (v == null && typeof(Object).IsAssignableFrom(f.FieldType) && !f.IsDefined(typeof(HideInInspector), false)) v = Reference(c, f.Name, f.FieldType);
					}
					catch (Exception e)
					{
						Debug.LogWarning("FillReferences: " + t.Name + "." + f.Name + ": " + e.Message);
					}
					if (v != null) f.SetValue(c, v);
				}
			}
		}

		static object Empty(Type t)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (!typeof(Object).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
				&& !(t.Namespace ?? "").StartsWith("System") && t.GetConstructor(Type.EmptyTypes) != null)
			{
				return Activator.CreateInstance(t);
			}
			return null;
		}

		static Object Reference(Component c, string name, Type t)
		{
			if (t != typeof(GameObject) && t != typeof(Transform))
			{
				// The scene's one manager or panel of a game type serves every field of it; an engine or UI
				// toolkit component (a button, label, sound source ...) is each field's own, as a scene wires it.
				bool own = typeof(Component).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly;
				Object live = own ? null : Object.FindObjectOfType(t);
				if (live != null || !typeof(Component).IsAssignableFrom(t)) return live ?? Resources.Blank(t, name, false);
			}
			if (t.IsAbstract)
			{
				// The scene holds some concrete kind of it: take the first the build has.
				Type kind = t;
				t = new[] { kind.Assembly, c.GetType().Assembly }.Distinct().SelectMany(a => a.GetTypes())
					.Where(x => kind.IsAssignableFrom(x) && !x.IsAbstract).OrderBy(x => x.Name).FirstOrDefault();
				if (t == null) return null;
			}
			GameObject go = new GameObject(name);
			go.self = false;
			go.owner = c;
			if (t == typeof(GameObject)) return go;
			return t == typeof(Transform) ? go.transform : go.Create(t);
		}

		internal static string SceneName(int index)
		{
			return index >= 0 && index < Scenes.Count ? Scenes.Keys.ElementAt(index) : null;
		}

		internal static AsyncOperation Request(string name, bool additive)
		{
			if (name == null || !Scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			Load l = new Load { name = name, additive = additive, op = new AsyncOperation() };
			loads.Add(l);
			return l.op;
		}

		static void RunLoads()
		{
			Load[] now = loads.ToArray();
			loads.Clear();
			foreach (Load l in now)
			{
				LoadNow(l.name, l.additive);
				l.op.done = true;
			}
		}

		static void LoadNow(string name, bool additive)
		{
			Action builder;
			if (name == null || !Scenes.TryGetValue(name, out builder))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (!additive)
			{
				GameObject[] roots = objects.Where(g => !g.destroyed && g.transform.parent == null).ToArray();
				HashSet<GameObject> kept = new HashSet<GameObject>(roots.Where(Kept));
				foreach (GameObject g in roots)
				{
					bool ownerKept = g.owner != null && !g.owner.destroyed && kept.Contains(g.owner.transform.root.gameObject);
					if (!kept.Contains(g) && !ownerKept) DestroyNow(g);
				}
				level = Scenes.Keys.ToList().IndexOf(name);
				levelName = name;
				Time.levelLoadTime = Time.time;
			}
			Build(builder);
			if (!additive)
			{
				foreach (Component c in Live()) Message(c, "OnLevelWasLoaded", level);
			}
		}

		// Runs a builder as a scene's part: the components it adds get their references filled, then wake.
		public static void Build(Action builder)
		{
			List<Component> mine;
			building = true;
			try
			{
				builder();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				building = false;
				mine = built.ToList();
				built.Clear();
			}
			foreach (Component c in mine) FillReferences(c);
			foreach (Component c in mine) c.held = false;
			foreach (Component c in mine) c.UpdateState();
		}

		static bool Kept(GameObject g)
		{
			return g.keep || g.transform.children.Any(t => Kept(t.gameObject));
		}

		// The awake components of the active objects, in creation order.
		static List<Component> Live()
		{
			List<Component> all = new List<Component>();
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.destroyed && go.activeInHierarchy) all.AddRange(go.components.Where(c => c.awake && !c.destroyed));
			}
			return all;
		}

		static void Call(string message)
		{
			foreach (Component c in Live())
			{
				if (c.live && c.started && !c.destroyed) Message(c, message, null);
			}
		}

		internal static void Refresh(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) c.UpdateState();
			foreach (Transform t in go.transform.children.ToArray()) Refresh(t.gameObject);
		}

		// Messages reach private and public instance methods of that name with none or one parameter,
		// walking base classes; an IEnumerator result runs as a coroutine.
		static MethodInfo[] Methods(Type type, string name)
		{
			MethodInfo[] found;
			string key = type.AssemblyQualifiedName + ":" + name;
			if (methods.TryGetValue(key, out found)) return found;
			found = new MethodInfo[0];
			for (Type t = type; t != null && found.Length == 0; t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition).ToArray();
			}
			methods[key] = found;
			return found;
		}

		internal static object Call(Component c, string name, object arg)
		{
			object result;
			TryCall(c, name, arg, out result);
			return result;
		}

		static bool TryCall(Component c, string name, object arg, out object result)
		{
			result = null;
			MethodInfo[] ms = Methods(c.GetType(), name);
			if (ms.Length == 0) return false;
			object[] args = null;
			MethodInfo m = ms.FirstOrDefault(x => x.GetParameters().Length == 1 && arg != null && x.GetParameters()[0].ParameterType.IsInstanceOfType(arg));
			if (m != null) args = new[] { arg };
			else m = ms.FirstOrDefault(x => x.GetParameters().Length == 0);
			if (m == null)
			{
				m = ms[0];
				Type pt = m.GetParameters()[0].ParameterType;
				try
				{
					args = new[] { arg == null ? (pt.IsValueType ? Activator.CreateInstance(pt) : null) : Convert.ChangeType(arg, pt) };
				}
				catch (Exception)
				{
					Debug.LogError("Failed to call function " + name + " of class " + c.GetType().Name + ": the argument doesn't fit");
					return true;
				}
			}
			try
			{
				result = m.Invoke(c, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		internal static bool Message(Component c, string name, object arg)
		{
			object result;
			if (!TryCall(c, name, arg, out result)) return false;
			if (result is IEnumerator && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, (IEnumerator)result, null);
			return true;
		}

		internal static bool Send(GameObject go, string name, object arg)
		{
			bool any = false;
			if (!go || !go.activeInHierarchy) return false;
			foreach (Component c in go.components.ToArray())
			{
				if (!c.destroyed) any |= Message(c, name, arg);
			}
			return any;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, method = method };
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		// Runs the coroutine to its next yield; a yielded IEnumerator runs nested in place.
		static void Step(Coroutine co)
		{
			co.wait = null;
			co.steppedFrame = Time.frameCount;
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (co.done) return;
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) Finish(co);
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator)
				{
					co.stack.Push((IEnumerator)y);
					continue;
				}
				co.wait = y;
				if (y is WaitForSeconds) co.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			co.done = true;
			coroutines.Remove(co);
		}

		static bool Ready(Coroutine co, Phase phase)
		{
			object w = co.wait;
			if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
			if (w is WaitForFixedUpdate) return phase == Phase.Fixed;
			if (phase != Phase.Update) return false;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is WWW) return ((WWW)w).isDone;
			if (co.steppedFrame >= Time.frameCount) return false;
			return !(w is WaitForSeconds) || Time.time >= co.resumeAt;
		}

		static void RunCoroutines(Phase phase)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (!co.owner) Finish(co);
				else if (Ready(co, phase)) Step(co);
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, string method)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.owner == owner && (method == null || co.method == method)) Finish(co);
			}
		}

		internal static void StopCoroutine(MonoBehaviour owner, Coroutine co)
		{
			if (co != null && co.owner == owner) Finish(co);
		}

		internal static void Invoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			timers.Add(new Timer { owner = owner, method = method, at = Time.time + delay, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			timers.RemoveAll(t => t.owner == owner && (method == null || t.method == method));
		}

		static void RunTimers()
		{
			foreach (Timer t in timers.ToArray())
			{
				if (!timers.Contains(t) || Time.time < t.at) continue;
				if (!t.owner || t.repeat <= 0f) timers.Remove(t);
				else t.at += t.repeat;
				object ignored;
				if (t.owner && !TryCall(t.owner, t.method, null, out ignored))
				{
					Debug.LogError("Trying to Invoke method: " + t.owner.GetType().Name + "." + t.method + " couldn't be called.");
				}
			}
		}

		internal static void QueueDestroy(Object o, float delay)
		{
			if (o) doomed.Add(new KeyValuePair<Object, float>(o, Time.time + delay));
		}

		static void RunDestroys()
		{
			while (true)
			{
				KeyValuePair<Object, float>[] due = doomed.Where(p => p.Value <= Time.time).ToArray();
				if (due.Length == 0) return;
				foreach (KeyValuePair<Object, float> p in due)
				{
					doomed.Remove(p);
					DestroyNow(p.Key);
				}
			}
		}

		// OnDisable then OnDestroy for each component, the object's children too; then it is null.
		internal static void DestroyNow(Object o)
		{
			if (!o || !dying.Add(o)) return;
			try
			{
				if (o is GameObject)
				{
					GameObject go = (GameObject)o;
					foreach (Component c in go.components.ToArray()) Kill(c);
					foreach (Transform t in go.transform.children.ToArray()) DestroyNow(t.gameObject);
					go.transform.Attach(null);
					go.destroyed = true;
					objects.Remove(go);
				}
				else if (o is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
				}
				else if (o is Component)
				{
					Kill((Component)o);
					((Component)o).go.components.Remove((Component)o);
				}
				else
				{
					o.destroyed = true;
				}
			}
			finally
			{
				dying.Remove(o);
			}
		}

		static void Kill(Component c)
		{
			if (c.destroyed) return;
			if (c.live)
			{
				c.live = false;
				Message(c, "OnDisable", null);
			}
			if (c.awake) Message(c, "OnDestroy", null);
			c.destroyed = true;
			if (c is MonoBehaviour)
			{
				StopCoroutines((MonoBehaviour)c, null);
				CancelInvoke((MonoBehaviour)c, null);
			}
		}
	}
}
