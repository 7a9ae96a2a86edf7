// Stand-in for UnityEngine.StaticBatchingUtility: with nothing drawn there are no draw calls to batch, so Combine leaves the objects as they are.
namespace UnityEngine
{
	public static class StaticBatchingUtility
	{
		public static void Combine(GameObject[] gos, GameObject staticBatchRoot) { }
	}
}
