// Stand-in for UnityEngine.Time: game time advances by a fixed step each frame, scaled by timeScale; realtimeSinceStartup is the real clock.
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		internal const float Step = 1f / 30f;
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static float scale = 1f;
		internal static float levelLoadTime;

		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float fixedTime { get; internal set; }
		public static float fixedDeltaTime = 0.02f;
		public static int frameCount { get; internal set; }
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		public static float timeScale { get { return scale; } set { scale = value < 0f ? 0f : value; } }
	}
}
