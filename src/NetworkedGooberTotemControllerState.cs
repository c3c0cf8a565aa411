using Bolt;

/// <summary>
/// The state object Bolt makes for an entity with INetworkedGooberTotemController, generated from the project's Bolt assets.
/// </summary>
public class NetworkedGooberTotemControllerState : NetworkState, INetworkedGooberTotemController
{
    private int _onlineIndex;

    public int onlineIndex
    {
        get { return _onlineIndex; }
        set { Set(ref _onlineIndex, value, "onlineIndex"); }
    }
}
