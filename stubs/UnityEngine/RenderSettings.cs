// Stand-in for UnityEngine.RenderSettings: the scene's fog settings, kept and not drawn.
namespace UnityEngine
{
	public static class RenderSettings
	{
		public static bool fog;
		public static float fogStartDistance;
		public static float fogEndDistance = 300f;
	}
}
