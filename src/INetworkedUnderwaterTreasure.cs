using Bolt;

/// <summary>
/// Bolt state of a Fishy Treasure chest (which seat carries it, if any), generated from the
/// project's Bolt assets.
/// </summary>
public interface INetworkedUnderwaterTreasure : IState
{
    bool hasOwner { get; set; }
    int owner { get; set; }
}
