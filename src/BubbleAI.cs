/// <summary>
/// AI.state values of a bubble AI: heading for a picked target, or chasing another goober.
/// </summary>
public enum BubbleAI
{
    search_target = 0,
    chase_target = 1
}
