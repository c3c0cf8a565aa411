using Bolt;

/// <summary>
/// The state object Bolt makes for an entity with INetworkedFaceball, generated from the project's Bolt assets.
/// </summary>
public class NetworkedFaceballState : NetworkState, INetworkedFaceball
{
    private int _color;

    public int color
    {
        get { return _color; }
        set { Set(ref _color, value, "color"); }
    }
}
