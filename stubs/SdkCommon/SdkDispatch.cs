// Shared plumbing of the SDK stand-ins: holds their callbacks and runs them on the next frame, as native SDKs deliver theirs.
using System;
using System.Collections.Generic;
using UnityEngine;

internal sealed class SdkDispatch : MonoBehaviour
{
	static SdkDispatch pump;
	static readonly List<Action> queue = new List<Action>();

	internal static void Later(Action action)
	{
		lock (queue)
		{
			queue.Add(action);
		}
		if (pump == null)
		{
			GameObject go = new GameObject("SdkCallbacks");
			DontDestroyOnLoad(go);
			pump = go.AddComponent<SdkDispatch>();
		}
	}

	void Update()
	{
		Action[] due;
		lock (queue)
		{
			due = queue.ToArray();
			queue.Clear();
		}
		foreach (Action action in due)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
			}
		}
	}
}
