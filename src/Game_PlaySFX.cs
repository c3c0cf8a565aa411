/*
 * Carries a sound id as an int and a world position as a Vector3 in one Bolt global event.
 */
using Bolt;
using UnityEngine;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class Game_PlaySFX : Bolt.Event
{
    public int sfxID { get; set; }
    public Vector3 position { get; set; }

    private Game_PlaySFX(GlobalTargets targets) : base(targets)
    {
    }

    /// <summary>
    /// No range is checked on sfxID; any int is carried as set, to every peer by default.
    /// </summary>
    public static Game_PlaySFX Create()
    {
        return new Game_PlaySFX(GlobalTargets.Everyone);
    }

    public static Game_PlaySFX Create(GlobalTargets targets)
    {
        return new Game_PlaySFX(targets);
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
