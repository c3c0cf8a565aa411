using Bolt;

/// <summary>
/// Bolt state of the thinking goober, generated from the project's Bolt assets.
/// </summary>
public interface INetworkedGooberThinkingController : IState
{
    int onlineIndex { get; set; }
    int expressionFace { get; set; }
    bool show { get; set; }
    int guess { get; set; }
}
