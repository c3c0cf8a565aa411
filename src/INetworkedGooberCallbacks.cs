/// <summary>
/// Implemented by networked goober controllers so shared code can ask which online seat a goober
/// belongs to.
/// </summary>
public interface INetworkedGooberCallbacks
{
    int GetOnlineIndex();
}
