using Bolt;
using UnityEngine;

/// <summary>
/// The state object Bolt makes for an entity with INetworkedGooberBubbleController, generated from the project's Bolt assets.
/// </summary>
public class NetworkedGooberBubbleControllerState : NetworkState, INetworkedGooberBubbleController
{
    private int _onlineIndex;
    private Vector3 _position;
    private Vector3 _velocity;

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

    public Vector3 velocity
    {
        get { return _velocity; }
        set { Set(ref _velocity, value, "velocity"); }
    }
}
