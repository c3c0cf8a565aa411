using Bolt;

/// <summary>
/// The state object Bolt makes for an entity with INetworkedRigidbody, generated from the project's Bolt assets.
/// </summary>
public class NetworkedRigidbodyState : NetworkState, INetworkedRigidbody
{
    public NetworkTransform transform { get; } = new NetworkTransform();
}
