/// <summary>
/// AI.state values of a walking goober AI beside BubbleAI.search_target (0, wandering).
/// </summary>
public enum GooberAI
{
    hunt_player = 1
}
