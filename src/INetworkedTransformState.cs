using Bolt;

/// <summary>
/// Bolt state of a networked transform, generated from the project's Bolt assets.
/// </summary>
public interface INetworkedTransformState : IState
{
    NetworkTransform Transform { get; }
}
