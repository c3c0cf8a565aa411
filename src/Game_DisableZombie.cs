/*
 * Carries three ints, index, onlineIndex and brainIndex, as one Bolt global event that goes whole
 * to each receiving GlobalEventListener's OnEvent.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class Game_DisableZombie : Bolt.Event
{
    public int index { get; set; }
    public int onlineIndex { get; set; }
    public int brainIndex { get; set; }

    private Game_DisableZombie(GlobalTargets targets) : base(targets)
    {
    }

    public static Game_DisableZombie Create()
    {
        return new Game_DisableZombie(GlobalTargets.Everyone);
    }

    /// <summary>
    /// Use this overload when the event should reach fewer peers than GlobalTargets.Everyone.
    /// </summary>
    public static Game_DisableZombie Create(GlobalTargets targets)
    {
        return new Game_DisableZombie(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        GlobalEventListener receiver = listener as GlobalEventListener;
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
