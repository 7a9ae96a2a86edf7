/// <summary>
/// Records whether callers want a banner and whether one is on screen, and passes changes to a
/// provider chosen once by platform. Show, Hide and DisableOverride each update state and then call
/// Refresh.
/// </summary>
public static class BannerAdManager
{
		static BannerAdManager()
		{
				if (GameConstants.app_platform == "Google") {
						provider = new AndroidBannerProvider ();
				} else {
						provider = new EmptyBannerProvider ();
				}

				isBannerVisible = false;
				isShowing = false;
		}

		public static bool IsShowing
		{
				get
				{
						// While the override is set, a requested banner still reports as not
						// showing.
						return isShowing && !disableOverride;
				}
		}

		public static bool DisableOverride
		{
				get
				{
						return disableOverride;
				}
				set
				{
						disableOverride = value;
						Refresh ();
				}
		}

		private static void TryInitialize()
		{
				if (isInitialized) {
						return;
				}

				provider.Initialize ();
				isInitialized = true;
		}

		public static void Show()
		{
				isShowing = true;
				Refresh ();
		}

		public static void Hide()
		{
				isShowing = false;
				Refresh ();
		}

		private static void Refresh()
		{
				// Calls the provider only when wanted and visible state differ, so repeated Show
				// or Hide calls do nothing further.
				if (IsShowing && !isBannerVisible) {
						TryInitialize ();
						provider.Show ();
						isBannerVisible = true;
				} else if (!IsShowing && isBannerVisible) {
						provider.Hide ();
						isBannerVisible = false;
				}
		}

		private static IBannerProvider provider;
		private static bool isInitialized;

		private static bool isBannerVisible;
		private static bool isShowing;
		private static bool disableOverride;
}
