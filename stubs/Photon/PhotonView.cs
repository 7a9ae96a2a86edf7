// Stand-in for Photon PUN's PhotonView, PhotonViewID, PhotonTargets, PhotonStream, PhotonMessageInfo and RPC attribute: an RPC reaches, by reflection, the [RPC] methods on every view in this process that has the same view ID.
using System;
using System.Reflection;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class RPCAttribute : Attribute
{
}

public enum PhotonTargets
{
	All,
	Others,
	MasterClient,
	AllBuffered,
	OthersBuffered
}

public class PhotonViewID
{
	public int ID { get; private set; }
	public PhotonPlayer owner { get; private set; }

	public PhotonViewID(int id, PhotonPlayer owner)
	{
		ID = id;
		this.owner = owner;
	}
}

public class PhotonStream
{
}

public class PhotonMessageInfo
{
}

public class PhotonView : MonoBehaviour
{
	public PhotonViewID viewID { get; set; }

	public PhotonPlayer owner
	{
		get { return viewID != null && viewID.owner != null ? viewID.owner : PhotonNetwork.player; }
	}

	public static PhotonView Get(Component component)
	{
		return component.GetComponent<PhotonView>();
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (PhotonNetwork.room == null)
		{
			Debug.LogWarning("PhotonView: RPC " + methodName + " not sent, not in a room");
			return;
		}
		int id = viewID == null ? 0 : viewID.ID;
		// Buffered targets act as All and Others; unlike PUN's server, nothing is stored for
		// players who join later.
		bool toSelf = target == PhotonTargets.All || target == PhotonTargets.AllBuffered || target == PhotonTargets.MasterClient;
		bool toOthers = target != PhotonTargets.MasterClient;
		foreach (UnityEngine.Object found in FindObjectsOfType(typeof(PhotonView)))
		{
			PhotonView view = (PhotonView)found;
			int otherId = view.viewID == null ? 0 : view.viewID.ID;
			if (view != null && otherId == id && (view == this ? toSelf : toOthers))
			{
				view.Execute(methodName, parameters ?? new object[0]);
			}
		}
	}

	void Execute(string methodName, object[] parameters)
	{
		bool found = false;
		foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
		{
			foreach (MethodInfo method in behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				// A trailing PhotonMessageInfo parameter is not matched here; PUN would pass one
				// in.
				if (method.Name == methodName && method.IsDefined(typeof(RPCAttribute), true) && method.GetParameters().Length == parameters.Length)
				{
					found = true;
					method.Invoke(behaviour, parameters);
				}
			}
		}
		if (!found)
		{
			Debug.LogError("PhotonView: no [RPC] method " + methodName + " with " + parameters.Length + " parameter(s) on " + gameObject.name);
		}
	}
}
