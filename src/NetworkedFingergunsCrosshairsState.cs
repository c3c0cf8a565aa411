using Bolt;
using UnityEngine;

/// <summary>
/// The state object Bolt makes for an entity with INetworkedFingergunsCrosshairs, generated from the project's Bolt assets.
/// </summary>
public class NetworkedFingergunsCrosshairsState : NetworkState, INetworkedFingergunsCrosshairs
{
    private Vector3 _position;

    public Vector3 position
    {
        get { return _position; }
        set { Set(ref _position, value, "position"); }
    }
}
