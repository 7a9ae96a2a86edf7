/// <summary>
/// FireNewABTag invokes NewABTag, which starts as an empty delegate, so firing it with no
/// subscribers is harmless.
/// </summary>
public static class NativeEventDispatcher
{
    public delegate void EventDelegate();
    public static EventDelegate NewABTag = delegate()
    {
    };

    public static void FireNewABTag()
    {
        NewABTag();
    }
}
