// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: the component's object, lookups, messages, enabled, coroutines and Invoke timers.
using System;
using System.Collections;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Component : Object
	{
		internal GameObject go;
		internal bool held, awake, live, started;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }

		internal virtual bool Enabled { get { return true; } }

		// Awake the first time the object is active, then OnEnable/OnDisable as active and enabled change.
		internal void UpdateState()
		{
			if (destroyed || held) return;
			bool on = go.activeInHierarchy;
			if (on && !awake)
			{
				awake = true;
				EngineHost.Message(this, "Awake", null);
				if (destroyed) return;
			}
			bool want = on && Enabled && awake;
			if (want != live)
			{
				live = want;
				EngineHost.Message(this, want ? "OnEnable" : "OnDisable", null);
			}
			if (!on && this is MonoBehaviour) EngineHost.StopCoroutines((MonoBehaviour)this, null);
		}

		public bool CompareTag(string tag) { return go.tag == tag; }

		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(string type) { return go.GetComponent(type); }
		public Component[] GetComponents(Type type) { return go.GetComponents(type); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public Component GetComponentInChildren(Type type) { return go.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type) { return go.GetComponentsInChildren(type); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return go.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { go.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { go.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { go.BroadcastMessage(methodName, parameter, options); }
	}

	public class Behaviour : Component
	{
		internal bool on = true;

		internal override bool Enabled { get { return on; } }

		public bool enabled
		{
			get { return on; }
			set
			{
				if (on == value) return;
				on = value;
				UpdateState();
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = EngineHost.Call(this, methodName, value) as IEnumerator;
			if (routine != null) return EngineHost.StartCoroutine(this, routine, methodName);
			Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
			return null;
		}
		public void StopCoroutine(string methodName) { EngineHost.StopCoroutines(this, methodName); }
		public void StopCoroutine(Coroutine routine) { EngineHost.StopCoroutine(this, routine); }
		public void StopAllCoroutines() { EngineHost.StopCoroutines(this, null); }

		public void Invoke(string methodName, float time) { EngineHost.Invoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineHost.Invoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { EngineHost.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { EngineHost.CancelInvoke(this, methodName); }
	}
}
