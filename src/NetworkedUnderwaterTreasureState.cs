using Bolt;

/// <summary>
/// The state object Bolt makes for an entity with INetworkedUnderwaterTreasure, generated from the
/// project's Bolt assets.
/// </summary>
public class NetworkedUnderwaterTreasureState : NetworkState, INetworkedUnderwaterTreasure
{
    private bool _hasOwner;
    private int _owner;

    public bool hasOwner
    {
        get { return _hasOwner; }
        set { Set(ref _hasOwner, value, "hasOwner"); }
    }

    public int owner
    {
        get { return _owner; }
        set { Set(ref _owner, value, "owner"); }
    }
}
