using Bolt;

/// <summary>
/// The state object Bolt makes for an entity with INetworkedGooberThinkingController, generated from the project's Bolt assets.
/// </summary>
public class NetworkedGooberThinkingControllerState : NetworkState, INetworkedGooberThinkingController
{
    private int _onlineIndex;
    private int _expressionFace;
    private bool _show;
    private int _guess;

    public int onlineIndex
    {
        get { return _onlineIndex; }
        set { Set(ref _onlineIndex, value, "onlineIndex"); }
    }

    public int expressionFace
    {
        get { return _expressionFace; }
        set { Set(ref _expressionFace, value, "expressionFace"); }
    }

    public bool show
    {
        get { return _show; }
        set { Set(ref _show, value, "show"); }
    }

    public int guess
    {
        get { return _guess; }
        set { Set(ref _guess, value, "guess"); }
    }
}
