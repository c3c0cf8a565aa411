/*
 * Each handler takes the online index from the event, finds that player's GameObject in the game
 * manager's character list, and looks up its standard and adventure controllers. Death also looks
 * up the swimming controller. Every controller found gets the matching call, and one that is not
 * found is skipped without error. Picking up takes two events. A request is acted on by the server
 * alone, and the resulting pickup event then applies the chosen object on each receiver.
 */
using Bolt;
using UnityEngine;

/// <summary>
/// Carries out the goober actions that the owning peer announces as global events (jump, pound, punch, kick, ragdoll,
/// die, pickup, drop, and the punched/kicked notices) on the goober of that online index, on every peer that
/// receives them. Pickup requests are answered by the server, which picks up and announces the object it took.
/// </summary>
[BoltGlobalBehaviour]
public class NetworkedGooberEvents : GlobalEventListener
{
    /// <summary>
    /// Returns null when there is no game manager or the index falls outside 0 to characters.Count
    /// - 1. For example, with 4 characters, index 4 and index -1 both give null.
    /// </summary>
    private static GameObject Goober(int onlineIndex)
    {
        GameManagerBase game = GameManagerBase.instance;
        if (game == null || onlineIndex < 0 || onlineIndex >= game.characters.Count)
        {
            return null;
        }
        return game.characters[onlineIndex];
    }

    /// <summary>
    /// Standard, Adventure and Swimmer return null when either the goober or the requested
    /// component is missing. That lets every handler probe each kind of controller without checking
    /// first.
    /// </summary>
    private static NetworkedGooberController Standard(int onlineIndex)
    {
        GameObject goober = Goober(onlineIndex);
        return goober != null ? goober.GetComponent<NetworkedGooberController>() : null;
    }

    private static NetworkedGooberAdventureController Adventure(int onlineIndex)
    {
        GameObject goober = Goober(onlineIndex);
        return goober != null ? goober.GetComponent<NetworkedGooberAdventureController>() : null;
    }

    private static NetworkedGooberSwimmingController Swimmer(int onlineIndex)
    {
        GameObject goober = Goober(onlineIndex);
        return goober != null ? goober.GetComponent<NetworkedGooberSwimmingController>() : null;
    }

    /// <summary>
    /// Both lookups run on their own, so a goober that carries both controllers gets DoJump on
    /// each. The other handlers work the same way.
    /// </summary>
    public override void OnEvent(PlayerJumpEvent evnt)
    {
        NetworkedGooberController goober = Standard(evnt.onlineIndex);
        if (goober != null)
        {
            goober.DoJump();
        }

        NetworkedGooberAdventureController adventurer = Adventure(evnt.onlineIndex);
        if (adventurer != null)
        {
            adventurer.DoJump();
        }
    }

    public override void OnEvent(PlayerPoundEvent evnt)
    {
        NetworkedGooberController goober = Standard(evnt.onlineIndex);
        if (goober != null)
        {
            goober.DoPound();
        }

        NetworkedGooberAdventureController adventurer = Adventure(evnt.onlineIndex);
        if (adventurer != null)
        {
            adventurer.DoPound();
        }
    }

    public override void OnEvent(PlayerPunchEvent evnt)
    {
        NetworkedGooberController goober = Standard(evnt.onlineIndex);
        if (goober != null)
        {
            goober.DoPunch();
        }

        NetworkedGooberAdventureController adventurer = Adventure(evnt.onlineIndex);
        if (adventurer != null)
        {
            adventurer.DoPunch();
        }
    }

    public override void OnEvent(PlayerKickEvent evnt)
    {
        NetworkedGooberController goober = Standard(evnt.onlineIndex);
        if (goober != null)
        {
            goober.DoKick();
        }

        NetworkedGooberAdventureController adventurer = Adventure(evnt.onlineIndex);
        if (adventurer != null)
        {
            adventurer.DoKick();
        }
    }

    public override void OnEvent(PlayerRagdollEvent evnt)
    {
        NetworkedGooberController goober = Standard(evnt.onlineIndex);
        if (goober != null)
        {
            goober.DoEnterRagdoll(evnt.force, evnt.vfx);
        }

        NetworkedGooberAdventureController adventurer = Adventure(evnt.onlineIndex);
        if (adventurer != null)
        {
            adventurer.DoEnterRagdoll(evnt.force, evnt.vfx);
        }
    }

    /// <summary>
    /// Death is the only event that also reaches the swimming controller. Each controller gets 0 as
    /// its first argument and the event's ragdoll force as its second.
    /// </summary>
    public override void OnEvent(PlayerDieEvent evnt)
    {
        NetworkedGooberController goober = Standard(evnt.onlineIndex);
        if (goober != null)
        {
            goober.DoDie(0, evnt.ragdollForce);
        }

        NetworkedGooberAdventureController adventurer = Adventure(evnt.onlineIndex);
        if (adventurer != null)
        {
            adventurer.DoDie(0, evnt.ragdollForce);
        }

        NetworkedGooberSwimmingController swimmer = Swimmer(evnt.onlineIndex);
        if (swimmer != null)
        {
            swimmer.DoDie(0, evnt.ragdollForce);
        }
    }

    public override void OnEvent(PlayerPickupRequestEvent evnt)
    {
        // Clients drop the request here, so only the server decides what gets picked up.
        if (!BoltNetwork.isServer)
        {
            return;
        }

        NetworkedGooberController goober = Standard(evnt.onlineIndex);
        if (goober != null)
        {
            // After DoPickup, a holdingObjectIndex of -1 means nothing was taken and no pickup
            // event goes out. Any other value is announced with this goober's online index.
            goober.DoPickup();
            if (goober.holdingObjectIndex != -1)
            {
                goober.SendPickupEvent(evnt.onlineIndex, goober.holdingObjectIndex);
            }
        }

        NetworkedGooberAdventureController adventurer = Adventure(evnt.onlineIndex);
        if (adventurer != null)
        {
            // The adventure controller also gets the request's prediction value, while the
            // standard controller's DoPickup takes no argument.
            adventurer.DoPickup(evnt.prediction);
            if (adventurer.holdingObjectIndex != -1)
            {
                adventurer.SendPickupEvent(evnt.onlineIndex, adventurer.holdingObjectIndex);
            }
        }
    }

    /// <summary>
    /// This is the server's answer to a request. Each receiver hands the announced object index to
    /// whichever controllers the goober has.
    /// </summary>
    public override void OnEvent(PlayerPickupEvent evnt)
    {
        NetworkedGooberController goober = Standard(evnt.onlineIndex);
        if (goober != null)
        {
            goober.DoPickupServerResponse(evnt.objectIndex);
        }

        NetworkedGooberAdventureController adventurer = Adventure(evnt.onlineIndex);
        if (adventurer != null)
        {
            adventurer.DoPickupServerResponse(evnt.objectIndex);
        }
    }

    public override void OnEvent(PlayerDropEvent evnt)
    {
        NetworkedGooberController goober = Standard(evnt.onlineIndex);
        if (goober != null)
        {
            goober.DoDrop();
        }

        NetworkedGooberAdventureController adventurer = Adventure(evnt.onlineIndex);
        if (adventurer != null)
        {
            adventurer.DoDrop();
        }
    }

    /// <summary>
    /// The event's onlineIndex names the goober that was punched, and it is also passed on as the
    /// callback's second argument, next to the puncher.
    /// </summary>
    public override void OnEvent(PlayerPunchedEvent evnt)
    {
        NetworkedGooberController goober = Standard(evnt.onlineIndex);
        if (goober != null)
        {
            goober.PunchedEventCallback(evnt.puncher, evnt.onlineIndex);
        }

        NetworkedGooberAdventureController adventurer = Adventure(evnt.onlineIndex);
        if (adventurer != null)
        {
            adventurer.PunchedEventCallback(evnt.puncher, evnt.onlineIndex);
        }
    }

    /// <summary>
    /// Kicks read their attacker from the same puncher field that punches use.
    /// </summary>
    public override void OnEvent(PlayerKickedEvent evnt)
    {
        NetworkedGooberController goober = Standard(evnt.onlineIndex);
        if (goober != null)
        {
            goober.KickedEventCallback(evnt.puncher, evnt.onlineIndex);
        }

        NetworkedGooberAdventureController adventurer = Adventure(evnt.onlineIndex);
        if (adventurer != null)
        {
            adventurer.KickedEventCallback(evnt.puncher, evnt.onlineIndex);
        }
    }
}
