// Stand-in for the Flurry analytics wrapper; the SDK is absent, so no event is sent.
public class FlurryManager
{
    static FlurryManager instance;

    public static FlurryManager Instance { get { return instance ?? (instance = new FlurryManager()); } }

    public void LogEvent(string eventName) { }
}
