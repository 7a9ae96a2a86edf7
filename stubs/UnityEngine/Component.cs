// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour.
namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform;
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
	}
}
