// Stand-in for UnityEngine.GameObject.
namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		public Transform transform;
	}
}
