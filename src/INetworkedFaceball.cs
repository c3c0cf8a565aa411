using Bolt;

/// <summary>
/// Bolt state of the faceball, generated from the project's Bolt assets.
/// </summary>
public interface INetworkedFaceball : IState
{
    int color { get; set; }
}
