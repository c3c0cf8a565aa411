/*
 * The only payload of this Bolt global event is a BoltEntity reference, which Dispatch passes to
 * each GlobalEventListener among the receivers.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class Game_DestroyObject : Bolt.Event
{
    public BoltEntity entity { get; set; }

    /// <summary>
    /// Private constructor: new instances come only from the Create overloads.
    /// </summary>
    private Game_DestroyObject(GlobalTargets targets) : base(targets)
    {
    }

    public static Game_DestroyObject Create()
    {
        return new Game_DestroyObject(GlobalTargets.Everyone);
    }

    public static Game_DestroyObject Create(GlobalTargets targets)
    {
        return new Game_DestroyObject(targets);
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
