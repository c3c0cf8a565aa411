using Bolt;
using UnityEngine;

/// <summary>
/// The state object Bolt makes for an entity with INetworkedGooberSwimmingController, generated from the project's Bolt assets.
/// </summary>
public class NetworkedGooberSwimmingControllerState : NetworkState, INetworkedGooberSwimmingController
{
    private int _onlineIndex;
    private Vector3 _position;
    private Quaternion _rotation = Quaternion.identity;

    public int onlineIndex
    {
        get { return _onlineIndex; }
        set { Set(ref _onlineIndex, value, "onlineIndex"); }
    }

    public Vector3 position
    {
        get { return _position; }
        set { Set(ref _position, value, "position"); }
    }

    public Quaternion rotation
    {
        get { return _rotation; }
        set { Set(ref _rotation, value, "rotation"); }
    }
}
