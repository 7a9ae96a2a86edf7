/*
 * A menu screen that MenuManager keeps on its stack: Activate and Deactivate show and hide it, and
 * the three flags say whether banners show over it, whether the back button may leave it and
 * whether it stays on the stack when another menu opens above it.
 */
public interface IMenuHandler
{
	bool ShowBanners { get; }
	bool CanUseBackButton { get; }
	bool AddToMenuStack { get; }
	void Activate();
	void Deactivate();
}
