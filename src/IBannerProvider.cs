/*
 * The platform banner that BannerAdManager drives: set up once, then shown and hidden.
 */
public interface IBannerProvider
{
	void Initialize();
	void Show();
	void Hide();
}
