using Bolt;

/// <summary>
/// Bolt state of a networked rigidbody, generated from the project's Bolt assets.
/// </summary>
public interface INetworkedRigidbody : IState
{
    NetworkTransform transform { get; }
}
