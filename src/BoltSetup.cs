/*
 * Runs as a Bolt global listener during player setup. Start resets the local-to-online mapping and
 * player counts, and on the server SceneLoadLocalDone creates the shared NetworkedPlayerManager
 * entity. Once that entity exists, Update sends one InitializePlayerData event per slot with a
 * fresh Guid, random name and random costume. In single player it matches Guids against
 * PlayerManager.players to map slots, sends one ready event per online slot, and the server loads
 * the setup scene once enough slots are ready. Otherwise only the server sends, for all four
 * slots, then requests the online setup scene once.
 */
using UnityEngine;
using Bolt;
using System;
using System.Collections.Generic;

[BoltGlobalBehaviour("BoltSetup")]
public class BoltSetup : GlobalEventListener
{
    public bool loadedScene = false;
    /// <summary>
    /// Per local slot: true once its init event has been sent; its Guid is then matched on every
    /// frame.
    /// </summary>
    public List<bool> waitingForResponse = new List<bool>(new bool[]{false,false,false,false});
    /// <summary>
    /// Guid sent for each local slot. Start adds four empty entries, so the indexing in Update
    /// relies on Start having run.
    /// </summary>
    public List<System.Guid> guids = new List<System.Guid>();
    /// <summary>
    /// Indexed by online slot, so each online player gets only one ready event.
    /// </summary>
    public List<bool> sentReady = new List<bool>{false,false,false,false};
    /// <summary>
    /// Per local slot: stops the init event from being resent on later frames.
    /// </summary>
    public List<bool> sentData = new List<bool>{false,false,false,false};
    public void Start()
    {
        DLog.Log("Bolt Setup");
        // On the server, any leftover network data entity is destroyed; SceneLoadLocalDone creates
        // a fresh one.
        if(BoltNetwork.isServer == true)
        {
            if(PlayerManager.instance.networkData != null)
            {
                BoltNetwork.Destroy(PlayerManager.instance.networkData.gameObject);
            }
        }
        GamesManager.instance.online = true;
        // Testing overrides the counts to one local player and the configured test total; single
        // player fills all four slots locally.
        if(NetworkManager.instance.isTesting == false)
        {
            if(NetworkManager.instance.isSinglePlayer == true)
            {
                PlayerManager.instance.localPlayers = 4;
                PlayerManager.instance.totalPlayers = 4;
            }
        }else{
            PlayerManager.instance.localPlayers = 1;
            PlayerManager.instance.totalPlayers = NetworkManager.instance.testTotalPlayers;
        }
        // Clears all four local-to-online mappings and assignments so that every slot is matched
        // again.
        for (int i = 0; i < 4; i++)
        {
            PlayerManager.instance.localToOnline[i] = -1;
            PlayerManager.instance.players[i].isAssigned = false;
            this.guids.Add(System.Guid.Empty);
        }
        // A restart after a disconnect forces four local and four total players, and clears the
        // flag so this only applies once.
        if(NetworkCallbacks.restartingFromDisconnect == true)
        {
            NetworkCallbacks.restartingFromDisconnect = false;
            PlayerManager.instance.localPlayers = 4;
            PlayerManager.instance.totalPlayers = 4;
        DLog.Log("2");
        }
    }
    public void Update()
    {
        // Debug key that prints player counts and per-slot flags to the Bolt console.
        if(Input.GetKeyDown(KeyCode.Space))
        {
            BoltConsole.Write("localPlayers: " + PlayerManager.instance.localPlayers);
            BoltConsole.Write("totalPlayers: " + PlayerManager.instance.totalPlayers);
            BoltConsole.Write("waiting: " + waitingForResponse[0] + " : " + waitingForResponse[1] + " : " + waitingForResponse[2] + " : " + waitingForResponse[3]);
            BoltConsole.Write("sentReady: " + sentReady[0] + " : " + sentReady[1] + " : " + sentReady[2] + " : " + sentReady[3]);
        }
        if(NetworkManager.instance.isSinglePlayer == true)
        {
            // Nothing is sent until the network data entity exists.
            if(PlayerManager.instance.networkData != null)
            {
                // Only the first localPlayers slots are sent.
                for (int i = 0; i < PlayerManager.instance.localPlayers; i++)
                {
                    if(sentData[i] == false)
                    {
                        
                        InitializePlayerData loadPlayerEvent = InitializePlayerData.Create(GlobalTargets.Everyone);
                        loadPlayerEvent.playerName = PlayerManager.instance.GetRandomName();
                        loadPlayerEvent.playerCostume0 = UnityEngine.Random.Range(0,PlayerManager.instance.costumes.Count);
                        loadPlayerEvent.playerCostume1 = 0;
                        loadPlayerEvent.playerCostume2 = 0;
                        loadPlayerEvent.localIndex = i;
                        loadPlayerEvent.onlineIndex = -1;
                        // A fresh Guid identifies this slot's player in the replies matched below.
                        guids[i] = System.Guid.NewGuid();
                        loadPlayerEvent.guid = guids[i];
                        loadPlayerEvent.Send();
                        BoltConsole.Write("Sending InitPlayerData event: local player " + i + " : guid " + PlayerManager.instance.players[i].guid);
                        this.waitingForResponse[i] = true;
                        this.sentData[i] = true;
                    }
                }
                for (int i = 0; i < 4; i++)
                {
                    if(this.waitingForResponse[i] == true)
                    {
                        for (int j = 0; j < PlayerManager.instance.players.Count; j++)
                        {
                            // A player entry carrying this slot's Guid gives its online index j.
                            // The mapping is rewritten on every frame, but the ready event only
                            // goes out once per j.
                            if(this.guids[i] == PlayerManager.instance.players[j].guid)
                            {
                                
                                PlayerManager.instance.localToOnline[i] = j;
                                if(this.sentReady[j] == false)
                                {
                                    this.sentReady[j] = true;
                                    BoltConsole.Write("Response recieved!  Local player: " + i + " : is online player: " + j);
                                    SendReadyEvent(j);
                                }
                            }
                        }
                    }
                }
                if(BoltNetwork.isServer == true)
                {
                    //Check to see if all the players are ready, etc.
                    int requiredPlayers = PlayerManager.instance.totalPlayers;
                    // Example: with totalPlayers 4, the scene only loads once all four playerData
                    // ready flags are set.
                    int readyPlayers = 0;
                    for (int i = 0; i < 4; i++)
                    {
                        if(PlayerManager.instance.networkData.state.playerData[i].ready == true)
                        {
                            readyPlayers++;
                        }
                    }
                    // The isLoadingLevel check stops repeated load requests while a transition is
                    // running.
                    if(readyPlayers >= requiredPlayers && TransitionManager.instance.isLoadingLevel == false)
                    {
                        //Start the game here
                        BoltConsole.Write("All players ready!");
                        if(NetworkManager.instance.isSinglePlayer == true)
                        {
                            TransitionManager.instance.LoadSceneRequest("CharacterSetupScene");
                        }else{
                            TransitionManager.instance.LoadSceneRequest("OnlineCharacterSetup");
                        }
                        // Ready flags are cleared so the next scene starts counting from zero.
                        for (int i = 0; i < 4; i++)
                        {
                            PlayerManager.instance.networkData.state.playerData[i].ready = false;
                        }
                    }
                }
            }
        }else{
            if(BoltNetwork.isServer == true)
            {
                if(PlayerManager.instance.networkData != null)
                {
                    // In this branch all four slots are sent, regardless of localPlayers.
                    for (int i = 0; i < 4; i++)
                    {
                        if(sentData[i] == false)
                        {
                            
                            InitializePlayerData loadPlayerEvent = InitializePlayerData.Create(GlobalTargets.Everyone);
                            loadPlayerEvent.playerName = PlayerManager.instance.GetRandomName();
                            loadPlayerEvent.playerCostume0 = UnityEngine.Random.Range(0,PlayerManager.instance.costumes.Count);
                            loadPlayerEvent.playerCostume1 = 0;
                            loadPlayerEvent.playerCostume2 = 0;
                            loadPlayerEvent.localIndex = i;
                            loadPlayerEvent.onlineIndex = -1;
                            guids[i] = System.Guid.NewGuid();
                            loadPlayerEvent.guid = guids[i];
                            loadPlayerEvent.Send();
                            sentData[i] = true;
                        }
                    }
                    bool doneSending = true;
                    for (int i = 0; i < 4; i++)
                    {
                        if(sentData[i] == false)
                        {
                            doneSending = false;
                            break;
                        }
                    }
                    // loadedScene makes the online setup scene request happen only once.
                    if(doneSending == true && this.loadedScene == false)
                    {
                        if(TransitionManager.instance.isLoadingLevel == false)
                        {
                            this.loadedScene = true;
                            TransitionManager.instance.LoadSceneRequest("OnlineCharacterSetup");
                        }
                    }
                }
            }
        }
    }
    public void SendReadyEvent(int onlineIndex)
    {
        // Created without explicit targets, unlike the init events.
        InitializePlayerDataReady ev = InitializePlayerDataReady.Create();
        ev.onlineIndex = onlineIndex;
        ev.Send();
    }
    public override void SceneLoadLocalDone(string map)
    {
        base.SceneLoadLocalDone(map);
        // Only the server creates the shared entity, and only if none exists; the loops in Update
        // wait until it is there.
        if(BoltNetwork.isServer == true)
        {
            BoltConsole.Write("We are the server, creating network data");
            if(PlayerManager.instance.networkData == null)
            {
                PlayerManager.instance.networkData = BoltNetwork.Instantiate(BoltPrefabs.NetworkedPlayerManager).GetComponent<NetworkedPlayerManagerBehaviour>();
            }
        }
    }
}
