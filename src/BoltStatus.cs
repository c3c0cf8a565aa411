/// <summary>
/// Where the Bolt network is in its start/stop cycle, as NetworkManager tracks it.
/// </summary>
public enum BoltStatus
{
    IS_STOPPED,
    IS_STARTING,
    IS_STARTED,
    IS_CLIENT = IS_STARTED,
    IS_STOPPING
}
