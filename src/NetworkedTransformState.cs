using Bolt;

/// <summary>
/// The state object Bolt makes for an entity with INetworkedTransformState, generated from the project's Bolt assets.
/// </summary>
public class NetworkedTransformState : NetworkState, INetworkedTransformState
{
    public NetworkTransform Transform { get; } = new NetworkTransform();
}
