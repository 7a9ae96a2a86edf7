// Stand-in for UnityEngine.Transform.
namespace UnityEngine
{
	public class Transform : Component
	{
	}
}
