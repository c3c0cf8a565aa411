using Bolt;

/// <summary>
/// Bolt state of the Totem Tower goober, generated from the project's Bolt assets.
/// </summary>
public interface INetworkedGooberTotemController : IState
{
    int onlineIndex { get; set; }
}
