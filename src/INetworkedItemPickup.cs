using Bolt;

/// <summary>
/// Bolt state of an item pickup, generated from the project's Bolt assets.
/// </summary>
public interface INetworkedItemPickup : IState
{
}
