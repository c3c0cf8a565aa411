/*
 * Records Bolt events by subclassing the global listener: each OnEvent override below appends its
 * event to one shared list in arrival order, and ConnectAttempt only bumps a counter. Tests call
 * Start before the events they watch, then read the list through Of<T>, which filters it by type.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records the Bolt events a test watches, as the game's own listeners receive them, across scene loads.
/// </summary>
internal sealed class EventLog : Bolt.GlobalEventListener
{
    /// <summary>
    /// Holds events in the order the overrides receive them; nothing here clears it, so it keeps
    /// everything since Start.
    /// </summary>
    public readonly List<Bolt.Event> events = new List<Bolt.Event>();
    // The connects this peer began (BoltNetwork.Connect).
    public int connectAttempts;

    /// <summary>
    /// Each call builds a new log object, so events sent before the call are not in it.
    /// </summary>
    public static EventLog Start()
    {
        var go = new GameObject("Event Log");
        // Without this, loading the next scene would destroy the listener and end the recording
        // partway through a game.
        Object.DontDestroyOnLoad(go);
        return go.AddComponent<EventLog>();
    }

    /// <summary>
    /// This is lazy and scans the whole list on each enumeration, so a count taken later includes
    /// events added since. An event of a type derived from T matches too.
    /// </summary>
    public IEnumerable<T> Of<T>() where T : Bolt.Event
    {
        foreach (Bolt.Event e in events)
            if (e is T t) yield return t;
    }

    /// <summary>
    /// Only the count is kept; the endpoint and token are dropped.
    /// </summary>
    public override void ConnectAttempt(UdpKit.UdpEndPoint endpoint, Bolt.IProtocolToken token) { connectAttempts++; }
    /// <summary>
    /// Only event types with an override here reach the list; any other Bolt event goes unrecorded.
    /// </summary>
    public override void OnEvent(BubbleBumper_Pickup evnt) { events.Add(evnt); }
    public override void OnEvent(PlayerJumpEvent evnt) { events.Add(evnt); }
    public override void OnEvent(PlayerDieEvent evnt) { events.Add(evnt); }
    public override void OnEvent(TileBrawl_TargetEvent evnt) { events.Add(evnt); }
    public override void OnEvent(Game_PaperboyThrow evnt) { events.Add(evnt); }
    public override void OnEvent(Game_ScoreEvent evnt) { events.Add(evnt); }
    public override void OnEvent(Game_DropHeadEvent evnt) { events.Add(evnt); }
    public override void OnEvent(CrumblingTiles_TileEvent evnt) { events.Add(evnt); }
    public override void OnEvent(PlayerPunchEvent evnt) { events.Add(evnt); }
    public override void OnEvent(PlayerPoundEvent evnt) { events.Add(evnt); }
    public override void OnEvent(Game_CutShrubEvent evnt) { events.Add(evnt); }
    public override void OnEvent(PlayerScoreEvent evnt) { events.Add(evnt); }
    public override void OnEvent(Game_ScoreConfirmationEvent evnt) { events.Add(evnt); }
    public override void OnEvent(PhysicsInputCommand evnt) { events.Add(evnt); }
    public override void OnEvent(Game_EatingInput evnt) { events.Add(evnt); }
    public override void OnEvent(Game_TriggerAction evnt) { events.Add(evnt); }
    public override void OnEvent(PlayerPunchedEvent evnt) { events.Add(evnt); }
    public override void OnEvent(PlayerKickedEvent evnt) { events.Add(evnt); }
    public override void OnEvent(PlayerPickupEvent evnt) { events.Add(evnt); }
    public override void OnEvent(PlayerDropEvent evnt) { events.Add(evnt); }
    public override void OnEvent(Game_EnableZombie evnt) { events.Add(evnt); }
    public override void OnEvent(Game_DisableZombie evnt) { events.Add(evnt); }
    public override void OnEvent(Booksquirm_ChangeBlocks evnt) { events.Add(evnt); }
    public override void OnEvent(NInputState evnt) { events.Add(evnt); }
    public override void OnEvent(Game_SendRandomSeed evnt) { events.Add(evnt); }
    public override void OnEvent(Game_ConfirmationEvent evnt) { events.Add(evnt); }
    public override void OnEvent(Game_UnderwaterPickup evnt) { events.Add(evnt); }
    public override void OnEvent(Game_UnderwaterStun evnt) { events.Add(evnt); }
    public override void OnEvent(BG_DiceRoll evnt) { events.Add(evnt); }
    public override void OnEvent(BG_ScoreChange evnt) { events.Add(evnt); }
    public override void OnEvent(InitializePlayerDrink evnt) { events.Add(evnt); }
    public override void OnEvent(PlayerDrinkEvent evnt) { events.Add(evnt); }
    public override void OnEvent(Adventure_HouseVoice evnt) { events.Add(evnt); }
}
