// Stand-in for UnityEngine.Screen: a fixed 1280x720 landscape screen; orientation and sleep timeout keep what is set.
namespace UnityEngine
{
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public struct Resolution
	{
		public int width;
		public int height;
		public int refreshRate;
		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 720 in this stub, whereas Unity reports the actual screen or window
		/// size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static float dpi { get { return 160f; } }
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}
}
