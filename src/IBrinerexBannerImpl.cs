/*
 * One ad network's banner: set up, create it at the top or bottom of the screen, show or hide it
 * and destroy it.
 */
public interface IBrinerexBannerImpl
{
	void DoInitialization();
	void CreateBanner(bool top = true);
	void DestroyBanner();
	void SetBannerVisible(bool visible);
}
