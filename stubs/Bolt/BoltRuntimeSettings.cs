// Stand-in for BoltRuntimeSettings (Photon Bolt): the project's Bolt settings, of which callers take a copy of the config.
public class BoltRuntimeSettings
{
    private static BoltRuntimeSettings current;
    private readonly BoltConfig config = new BoltConfig();

    public static BoltRuntimeSettings instance
    {
        get
        {
            if (current == null) current = new BoltRuntimeSettings();
            return current;
        }
    }

    public BoltConfig GetConfigCopy()
    {
        return config.Clone();
    }
}
