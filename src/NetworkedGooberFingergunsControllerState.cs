using Bolt;
using UnityEngine;

/// <summary>
/// The state object Bolt makes for an entity with INetworkedGooberFingergunsController, generated from the project's Bolt assets.
/// </summary>
public class NetworkedGooberFingergunsControllerState : NetworkState, INetworkedGooberFingergunsController
{
    private int _onlineIndex;
    private Quaternion _rotation = Quaternion.identity;

    public int onlineIndex
    {
        get { return _onlineIndex; }
        set { Set(ref _onlineIndex, value, "onlineIndex"); }
    }

    public Quaternion rotation
    {
        get { return _rotation; }
        set { Set(ref _rotation, value, "rotation"); }
    }
}
