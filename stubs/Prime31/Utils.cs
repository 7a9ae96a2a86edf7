// Stand-in for Prime31's Utils, MonoBehaviourGUI and the P31RestKit/RestKit namespaces: logObject writes a decoded object to the log.
using UnityEngine;

namespace Prime31
{
	public static class Utils
	{
		public static void logObject(object obj)
		{
			Debug.Log(FacebookGraph.Describe(obj));
		}
	}

	public class MonoBehaviourGUI : MonoBehaviour
	{
	}
}

namespace P31RestKit
{
	internal static class NamespaceMarker
	{
	}
}

namespace RestKit
{
	internal static class NamespaceMarker
	{
	}
}
