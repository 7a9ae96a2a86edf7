// Stand-in for UnityEngine.iOS: the device generation enum that per-device settings name.
namespace UnityEngine.iOS
{
	public enum DeviceGeneration
	{
		Unknown = 0, iPhone = 1, iPhone3G = 2, iPhone3GS = 3, iPodTouch1Gen = 4, iPodTouch2Gen = 5, iPodTouch3Gen = 6, iPad1Gen = 7,
		iPhone4 = 8, iPodTouch4Gen = 9, iPad2Gen = 10, iPhone4S = 11, iPad3Gen = 12, iPhone5 = 13, iPodTouch5Gen = 14, iPadMini1Gen = 15,
		iPad4Gen = 16, iPhone5C = 17, iPhone5S = 18, iPadAir1 = 19, iPadMini2Gen = 20, iPhone6 = 21, iPhone6Plus = 22
	}
}
