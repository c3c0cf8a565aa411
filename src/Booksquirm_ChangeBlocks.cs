/*
 * Sends a wall id with a Booksquirm_BlocksToken of per-block on/off flags to the listeners chosen
 * at Create, everyone by default; Dispatch calls OnEvent only on listeners that are
 * GlobalEventListener, so other listener types get nothing.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class Booksquirm_ChangeBlocks : Bolt.Event
{
    public int wallId { get; set; }
    public Booksquirm_BlocksToken blockEnabled { get; set; }

    private Booksquirm_ChangeBlocks(GlobalTargets targets) : base(targets)
    {
    }

    public static Booksquirm_ChangeBlocks Create()
    {
        return new Booksquirm_ChangeBlocks(GlobalTargets.Everyone);
    }

    public static Booksquirm_ChangeBlocks Create(GlobalTargets targets)
    {
        return new Booksquirm_ChangeBlocks(targets);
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
