/// <summary>
/// Provider whose Initialize, Show and Hide all do nothing.
/// </summary>
public class iPhoneBannerProvider : IBannerProvider
{
    public iPhoneBannerProvider()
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
