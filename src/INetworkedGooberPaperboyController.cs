using Bolt;

/// <summary>
/// Bolt state of the paperboy goober, generated from the project's Bolt assets.
/// </summary>
public interface INetworkedGooberPaperboyController : IState
{
    int onlineIndex { get; set; }
}
