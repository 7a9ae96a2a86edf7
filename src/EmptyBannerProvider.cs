/// <summary>
/// Provider whose methods do nothing, used when the platform is not Google.
/// </summary>
public class EmptyBannerProvider : IBannerProvider
{
    public EmptyBannerProvider()
    {
    }

    public void Initialize()
    {
    }

    public void Show()
    {
    }

    public void Hide()
    {
    }
}
