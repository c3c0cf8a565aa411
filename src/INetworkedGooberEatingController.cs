using Bolt;

/// <summary>
/// Bolt state of the eating goober, generated from the project's Bolt assets.
/// </summary>
public interface INetworkedGooberEatingController : IState
{
    int onlineIndex { get; set; }
}
