using Bolt;

/// <summary>
/// The state object Bolt makes for an entity with INetworkedItemPickup, generated from the project's Bolt assets.
/// </summary>
public class NetworkedItemPickupState : NetworkState, INetworkedItemPickup
{
}
