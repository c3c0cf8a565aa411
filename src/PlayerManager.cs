/*
 * Holds the four player slots and keeps them in step with a Bolt-networked state object. Awake
 * publishes the singleton, and Start resets every slot to a local human with its own index. Once
 * the network entity is attached, Update copies guid, indices, readiness, scores and optionally
 * customizations from the replicated state into those slots each frame. The server fills empty
 * slots with AI, sets their difficulty and writes colors, scores and derived counts back into that
 * state. Helper methods map local to online slots, pick and de-duplicate colors, read saved
 * customizations, choose spawn prefabs and find a controller's online index.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Bolt;
using BehaviorDesigner.Runtime;
using Rewired;

public class PlayerManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the other methods reach the slots through this reference, so the most recently
    /// awakened manager is the one they use.
    /// </summary>
    public static PlayerManager instance;

    public NetworkedPlayerManagerBehaviour networkData;

    public int winsNeeded = 5;
    public int numGames = 5;

    /// <summary>
    /// Humans on this machine; set by the player-count popup and reset to 4 by
    /// ResetPlayersToDefaults.
    /// </summary>
    public int localPlayers = 4;
    /// <summary>
    /// Human count copied from the network state each frame; SetupAI treats it as the index of the
    /// first AI slot.
    /// </summary>
    public int totalPlayers = 4;
    /// <summary>
    /// Humans plus enabled AI. The server writes this into the network state, every peer reads it
    /// back, and SetEnabledPlayers enables that many leading slots.
    /// </summary>
    public int allPlayers = 4;
    [Space(10f)]
    public GameObject characterPrefab;
    public GameObject npcCharacterPrefab;
    /// <summary>
    /// Slots indexed by online index; most loops assume at least four entries.
    /// </summary>
    public List<PlayerData> players = new List<PlayerData>();
    public List<NamedColor> colors = new List<NamedColor>();
    /// <summary>
    /// Parallel to colors: entry i supplies the normal and colorblind values for colors[i].
    /// </summary>
    public List<ColorPair> colorSets = new List<ColorPair>();
    public List<Costume> costumes = new List<Costume>();
    public List<string> names = new List<string>();
    /// <summary>
    /// Indexed by local slot, each value is the online slot it drives, or -1 for none; Start sets
    /// the identity mapping.
    /// </summary>
    public List<int> localToOnline = new List<int>() { -1, -1, -1, -1 };

    public List<Color> costumeRarities = new List<Color>();

    public int GetTotalAssigned()
    {
        int totalAssigned = 0;
        for (int i = 0; i < 4; i++)
        {
            if (instance.players[i].isAssigned)
            {
                totalAssigned++;
            }
        }
        return totalAssigned;
    }

    /// <summary>
    /// Reverse lookup of localToOnline: returns the first local slot mapped to onlineIndex, or -1
    /// if no slot maps to it.
    /// </summary>
    public int GetLocalFromOnline(int onlineIndex)
    {
        for (int i = 0; i < 4; i++)
        {
            if (localToOnline[i] == onlineIndex)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the lowest slot whose isLocal flag is set, or -1 if there is none.
    /// </summary>
    public int GetFirstLocalOnlineIndex()
    {
        for (int i = 0; i < 4; i++)
        {
            if (instance.players[i].isLocal)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Returns the lowest slot without isAssigned and logs it, or returns -1 when all four are
    /// assigned.
    /// </summary>
    public int GetFirstUnassigned()
    {
        for (int i = 0; i < 4; i++)
        {
            if (!instance.players[i].isAssigned)
            {
                DLog.Log("GetFirstUnassigned: " + i, Color.blue);
                return i;
            }
        }
        return -1;
    }

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// colorSets must hold at least as many entries as colors, because index i is read from both.
    /// The chosen variant overwrites the displayed color of every palette entry.
    /// </summary>
    public void UpdateColorblindColors(bool colorblindEnabled)
    {
        for (int i = 0; i <  colors.Count; i++)
        {
            if (colorblindEnabled == false)
            {
                colors[i].color = colorSets[i].normal;
            }
            else
            {
                colors[i].color = colorSets[i].colorblind;
            }
        }
    }

    public void Start()
    {
        // Resets all four slots to unready, living, local humans. Their local, online and
        // controller indices equal the slot number, and each gets a fresh guid and its fixed
        // default color.
        for (int i = 0; i < 4; i++)
        {
            players[i].isAI = false;
            players[i].isLocal = true;
            players[i].isOnline = false;
            players[i].isEnabled = false;
            players[i].guid = System.Guid.NewGuid();
            players[i].localPlayer = i;
            players[i].onlinePlayer = i;
            players[i].controllerNum = i;
            players[i].isReady = false;
            players[i].isDead = false;
            players[i].PlayerColorIndex = GetPlayerDefaultColor(i);
            // Identity mapping: local slot i drives online slot i until networking rewrites it.
            localToOnline[i] = i;

            players[i].score = 0;
            players[i].displayedScore = 0;
        }
    }

    public static Dictionary<int, List<int>> scoreConfirmations = new Dictionary<int, List<int>>();
    public static Dictionary<int, List<int>> bg_scoreChanges = new Dictionary<int, List<int>>();
    public static Dictionary<int, List<int>> bg_trophyChanges = new Dictionary<int, List<int>>();

    public void Update()
    {
        if (instance.networkData != null)
        {
            // Reads the replicated state only after the Bolt entity is attached.
            if (instance.networkData.entity.isAttached == true)
            {
                INetworkedPlayerManager state = networkData.state;
                // Mirrors each replicated entry into the slot with the same index, so the state
                // arrays and players line up by online index.
                for (int i = 0; i < state.playerData.Length; i++)
                {
                    players[i].guid = state.playerData[i].guid;
                    players[i].onlinePlayer = state.playerData[i].onlineIndex;
                    players[i].localPlayer = state.playerData[i].localIndex;
                    players[i].isReady = state.playerData[i].ready;
                    players[i].isAssigned = state.playerData[i].isAssigned;
                    players[i].score = state.scores[i];
                    players[i].gameScore = state.gameScores[i];

                    // Slots whose replicateCustomizations is cleared, as SetupAI does for AI, keep
                    // their locally chosen color, costume and name.
                    if (players[i].replicateCustomizations == true)
                    {
                        players[i].PlayerColorIndex = state.playerData[i].playerColor;
                        // The replicated value is a palette index; the display color is looked up
                        // in colors, so the index must be below colors.Count.
                        players[i].playerColor = instance.colors[players[i].PlayerColorIndex].color;
                        players[i].playerCostume[0] = state.playerData[i].playerCostume[0];
                        players[i].playerCostume[1] = state.playerData[i].playerCostume[1];
                        players[i].playerCostume[2] = state.playerData[i].playerCostume[2];
                        players[i].playerName = state.playerData[i].playerName;
                    }
                }

                // Debug aid: pressing C dumps each replicated slot's color, first costume and
                // replication flag.
                if (Input.GetKeyDown(KeyCode.C))
                {
                    for (int i = 0; i < state.playerData.Length; i++)
                    {
                        DLog.Log("OI: " + i + " - Col: " + state.playerData[i].playerColor + " - Cos: " + state.playerData[i].playerCostume[0] + " - RC: " + instance.players[i].replicateCustomizations);
                    }
                }

                totalPlayers = state.totalPlayers;
                // Only the server derives the total including AI; clients take allPlayers from the
                // state on the next line.
                if (BoltNetwork.isServer == true)
                {
                    state.allPlayers = totalPlayers + GetAICount();
                }
                allPlayers = state.allPlayers;
                GamesManager.instance.gameMode = (GameMode)state.gameMode;
                // Each round adds 500 to a base of 3000; for example, numRounds 2 gives a score
                // target of 4000.
                GamesManager.instance.scoreNeeded = (3000 + (500 * state.numRounds));
                OptionsManager.instance.aiSettings = state.bots;
                // Any nonzero drinkingGame value turns hydration mode on.
                OptionsManager.instance.hydrationMode = (state.drinkingGame == 0) ? false : true;

                // First every human slot is marked online, then the loop below marks the slots
                // this machine drives as local again. The order matters because the second pass
                // must win.
                for (int i = 0; i < 4; i++)
                {
                    //Players can never change local<->online
                    if (instance.players[i].isAI == false)
                    {
                        instance.players[i].isOnline = true;
                        instance.players[i].isLocal = false;
                    }
                }

                // Values of localToOnline are used as slot indices; -1 entries are skipped.
                for (int i = 0; i < localToOnline.Count; i++)
                {
                    if (localToOnline[i] != -1)
                    {
                        players[localToOnline[i]].isLocal = true;
                        players[localToOnline[i]].isOnline = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reapplies the local marking from localToOnline without touching other slots' flags, the same
    /// as the final pass of Update.
    /// </summary>
    public void UpdateLocalOnlineSettings()
    {
        for (int i = 0; i < localToOnline.Count; i++)
        {
            if (localToOnline[i] != -1)
            {
                players[localToOnline[i]].isLocal = true;
                players[localToOnline[i]].isOnline = false;
            }
        }
    }

    //This exists to fix an editor bug where players disabled in the editor would stay disabled.
    public void SetEnabledPlayers()
    {
        // Clearing all four first means slots beyond allPlayers end up disabled; then the first
        // allPlayers slots are switched on.
        for (int i = 0; i < 4; i++)
        {
            instance.players[i].isEnabled = false;
        }

        for (int i = 0; i < instance.allPlayers; i++)
        {
            instance.players[i].isEnabled = true;
        }
    }

    public void SetupAI()
    {
        Debug.Log("--------------------------------------------------setup AI");
        // Runs only on the server and only while fewer than four humans are present; slots at
        // index totalPlayers and above are filled.
        if (BoltNetwork.isServer && (instance.totalPlayers < 4))
        {
            INetworkedPlayerManager state = networkData.state;

            for (int i = 0; i < 4; i++)
            {
                if (i >= (instance.totalPlayers))
                {
                    // With bots at 0, the empty slots are turned off and marked as non-AI instead.
                    if (state.bots != 0)
                    {
                        DLog.Log("Setup AI for player: " + i);
                        // Clearing replicateCustomizations stops Update from overwriting the name,
                        // color and costume chosen here with replicated values.
                        instance.players[i].replicateCustomizations = false;
                        instance.players[i].isAI = true;
                        instance.players[i].isLocal = true;
                        instance.players[i].isOnline = false;
                        instance.players[i].isEnabled = true;

                        instance.players[i].playerName = GetRandomName();
                        instance.players[i].PlayerColorIndex = GetPlayerDefaultColor(i);
                        instance.players[i].playerColor = colors[instance.players[i].PlayerColorIndex].color;
                        instance.players[i].playerCostume[0] = GetRandomCostume();
                        instance.players[i].playerCostume[1] = 0;
                        instance.players[i].playerCostume[2] = 0;

                        // Sends the chosen customization in an InitializePlayerData event that
                        // uses the slot index as both the local and the online index.
                        InitializePlayerData write = InitializePlayerData.Create();
                        write.onlineIndex = i;
                        write.localIndex = i;
                        write.playerColor = instance.players[i].PlayerColorIndex;
                        write.playerCostume0 = instance.players[i].playerCostume[0];
                        write.playerCostume1 = instance.players[i].playerCostume[1];
                        write.playerCostume2 = instance.players[i].playerCostume[2];
                        write.playerName = instance.players[i].playerName;
                        write.Send();
                        // Rerolls the difficulty of every AI slot on each call, so the last call
                        // decides all of them.
                        SetAIDifficulty();
                    }
                    else
                    {
                        instance.players[i].isAI = false;
                        instance.players[i].isEnabled = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts slots that are both AI and enabled; disabled AI slots do not count toward allPlayers.
    /// </summary>
    public int GetAICount()
    {
        int aiCount = 0;
        for (int i = 0; i < 4; i++)
        {
            if (instance.players[i].isAI == true && instance.players[i].isEnabled == true)
            {
                aiCount += 1;
            }
        }

        return aiCount;
    }

    /// <summary>
    /// Fixed palette indices per slot, so the four slots start on distinct colors; any other index
    /// falls back to 0.
    /// </summary>
    public int GetPlayerDefaultColor(int index)
    {
        Debug.Log("getting default color: " + index);
        switch (index)
        {
            case (0): return 0;
            case (1): return 6;
            case (2): return 2;
            case (3): return 4;
        }

        return 0;
    }

    /// <summary>
    /// Starts from every palette index, removes those held by the other three slots, then picks
    /// uniformly from what remains.
    /// </summary>
    public int GetRandomColor(int ignorePlayer)
    {
        //get a list of ALL indexs.
        List<int> availableColors = new List<int>();
        for (int i = 0; i < instance.colors.Count; i++)
        {
            availableColors.Add(i);
        }

        //find out what colors the players are already and make a list of them.
        List<int> playerColors = new List<int>();
        for (int i = 0; i < 4; i++)
        {
            //Ignore the player in the slot we're attempting to set a color on.
            if (i != ignorePlayer)
            {
                // ignorePlayer's own color is not collected, so it stays available for that slot.
                playerColors.Add(instance.players[i].PlayerColorIndex);
            }
        }

        playerColors.Sort();
        playerColors.Reverse();

        //Remove all the unavailable colors.
        for (int i = 0; i < playerColors.Count; i++)
        {
            availableColors.Remove(playerColors[i]);
        }

        // At least one palette index must remain free for this pick.
        return availableColors[Random.Range(0, availableColors.Count)];
    }

    /// <summary>
    /// True when no slot other than playerIndex currently holds that palette index.
    /// </summary>
    public bool CanUseColor(int playerIndex, int color)
    {
        for (int i = 0; i < 4; i++)
        {
            if (i == playerIndex)
            {
                continue;
            }

            if (instance.players[i].PlayerColorIndex == color)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Maps a player type to its Bolt prefab; unlisted types fall back to the basic Goober prefab.
    /// </summary>
    public PrefabId GetCharacterPrefabIDFromEnum(PlayerType c)
    {
        switch(c)
        {
            case (PlayerType.GooberController):
                return BoltPrefabs.Goober;

            case (PlayerType.GooberBubble):
                return BoltPrefabs.Goober_Bubble;

            case (PlayerType.GooberBubbleFace):
                return BoltPrefabs.Goober_Bubble_Face;

            case (PlayerType.GooberBumpercar):
                return BoltPrefabs.Goober_Networked_Bumpercar;

            case (PlayerType.GooberEating):
                return BoltPrefabs.Goober_Eating;

            case (PlayerType.GooberPaperboy):
                return BoltPrefabs.Goober_Paperboy;

            case (PlayerType.GooberCustomGravity):
                return BoltPrefabs.Goober_Custom_Gravity;

            case (PlayerType.GooberTotem):
                return BoltPrefabs.Goober_Hammer;

            case (PlayerType.GooberFingerguns):
                return BoltPrefabs.Goober_Fingerguns;

            case (PlayerType.GooberThinking):
                return BoltPrefabs.Goober_Thinking;

            case (PlayerType.GooberAdventure):
                return BoltPrefabs.Goober_Adventure;

            case (PlayerType.GooberTwistedSystemCar):
                return BoltPrefabs.Goober_Car_Twisted_System;

            case (PlayerType.GooberSwimming):
                return BoltPrefabs.Goober_Swimming;

            default:
                return BoltPrefabs.Goober;
        }
    }

    /// <summary>
    /// A null spawn places the character at the world origin with no rotation.
    /// </summary>
    public bool CreatePlayer(int playerNum, PlayerType prefab, Transform spawn = null)
    {
        if(spawn != null)
        {
            return CreatePlayer(playerNum, prefab, spawn.transform.position, spawn.transform.rotation);
        }
        else
        {
            return CreatePlayer(playerNum, prefab, Vector3.zero, Quaternion.identity);
        }
    }

    /// <summary>
    /// The online index travels in a CharacterCustomization token so the spawned entity can tell
    /// which slot it belongs to; the result is always true.
    /// </summary>
    public bool CreatePlayer(int playerNum, PlayerType prefab, Vector3 position, Quaternion rotation)
    {
        CharacterCustomization cc = new CharacterCustomization();
        cc.onlineIndex = playerNum;
        PrefabId pid = GetCharacterPrefabIDFromEnum(prefab);
        DLog.Log("CreatePlayer::Instantiate::" + playerNum);
        BoltNetwork.Instantiate(pid, cc, position, rotation);
        return true;
    }

    //testcode
    public void CreateNetworkedGoober(int onlineIndex, Vector3 position, Quaternion rotation)
    {
        Debug.Log("PlayerManager::CreateNetworkedGoober()");
        BoltConsole.Write("PlayerManager::CreateNetworkedGoober()");

        // Same spawn path as CreatePlayer, but always with the basic Goober prefab.
        CharacterCustomization cc = new CharacterCustomization();
        cc.onlineIndex = onlineIndex;
        BoltNetwork.Instantiate(BoltPrefabs.Goober, cc, position, rotation);
    }

    public GameObject CreateNPC()
    {
        // Local, non-networked instantiate at a random x and z between -10 and 10, ten units up.
        GameObject charNPC = Instantiate(npcCharacterPrefab, new Vector3(Random.Range(-10f, 10f), 10, Random.Range(-10f, 10f)), Quaternion.identity);

        // The prefab must carry a Character whose character object has a CharacterControllerBase;
        // the model gets a random palette color and first costume before InitializeNPC runs.
        CharacterModel model = charNPC.GetComponent<Character>().character.GetComponent<CharacterControllerBase>().model;

        model.characterColor = colors[Random.Range(0, colors.Count)].color;

        model.costumeToLoad[0] = Random.Range(0, costumes.Count);
        model.InitializeNPC();

        return charNPC;
    }

    //Gets the actual player number, not the index. Meant for getting players based on number of humans playing.
    public int GetPlayerIndex(int index = 1, bool includeAI = false)
    {
        // index is 1-based and counts only human slots. For example, with slot 0 AI and slots 1
        // and 2 human, index 2 returns 2. It returns -1 when there are fewer humans than index.
        if (includeAI == false)
        {
            for (int i = 0; i < 4; i++)
            {
                if (players[i].isAI == false)
                {
                    index--;
                    if (index == 0)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        // When every slot is counted, an index n from 1 to 4 simply returns n - 1; any other value
        // returns -1.
        for (int i = 0; i < 4; i++)
        {
            index--;
            if (index == 0)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the first palette entry whose color compares equal to the argument, or -1;
    /// GetColorIndexFromColor does the same.
    /// </summary>
    public int GetPlayerColorIndex(Color color)
    {
        for(int i = 0; i < instance.colors.Count; i++)
        {
            if (color == instance.colors[i].color)
                return i;
        }
        return -1;
    }

    public void SetGameMode(int wins = 5)
    {
        // Sets the wins target and zeroes every slot's score.
        winsNeeded = wins;
        for (int i = 0; i < players.Count; i++)
        {
            players[i].score = 0;
        }
    }

    public void SomeoneDied(int player)
    {
        players[player].isDead = true;
    }

    public bool UseAI(int player)
    {
        // An aiSettings of 0 disables AI for every slot, whatever its isAI flag says.
        if(OptionsManager.instance.aiSettings == 0)
        {
            return false;
        }
        return players[player].isAI;
    }

    public string GetRandomName()
    {
        // names must not be empty for this pick.
        return names[Random.Range(0, names.Count)];
    }

    public Costume GetCostumeByName(string name)
    {
        // Linear search by exact name; returns the first match, or null.
        for (int i = 0; i < costumes.Count; i++)
        {
            if (costumes[i].name == name)
            {
                return costumes[i];
            }
        }

        return null;
    }

    public int GetCostumeIndexByName(string name)
    {
        // Same search as GetCostumeByName, but returns the position, or -1.
        for (int i = 0; i < costumes.Count; i++)
        {
            if (costumes[i].name == name)
            {
                return i;
            }
        }

        return -1;
    }

    public int GetRandomCostume()
    {
        // Returns a random costume index from 0 up to costumes.Count - 1.
        return Random.Range(0, costumes.Count);
    }

    public void ResetPlayers()
    {
        // Clears scores on every peer. The server also zeroes the replicated scores and ready
        // flags, which then reach everyone through Update.
        for (int i = 0; i < players.Count; i++)
        {
            players[i].score = 0;
            players[i].displayedScore = 0;
            players[i].gameScore = 0;

            if (BoltNetwork.isServer == true)
            {
                networkData.state.scores[i] = 0;
                networkData.state.gameScores[i] = 0;
                networkData.state.playerData[i].ready = false;
            }
        }
    }

    public void ResetPlayersToDefaults(bool resetEnabled = true)
    {
        // With resetEnabled false, the enabled flags are kept; every other flag returns to the
        // local, human, replicating defaults.
        for (int i = 0; i < 4; i++)
        {
            if (resetEnabled == true)
            {
                instance.players[i].isEnabled = false;
            }
            instance.players[i].isAI = false;
            instance.players[i].isLocal = true;
            instance.players[i].isOnline = false;
            instance.players[i].replicateCustomizations = true;
        }

        instance.localPlayers = 4;
    }

    public void SetAIDifficulty()
    {
        // Reads the bots setting from the replicated state. Values 1, 2 and 3 draw each AI slot's
        // difficulty between 0 and 0.35, 0.35 and 0.65, and 0.65 and 1.0; other values leave it
        // unchanged.
        int aiMode = instance.networkData.state.bots;
        if (aiMode != 0)
        {
            for (int i = 0; i < 4; i++)
            {
                if (instance.players[i].isAI == true)
                {
                    switch (aiMode)
                    {
                        case 1: instance.players[i].aiDifficulty = Random.Range(0f, 3.5f) / 10f; break;
                        case 2: instance.players[i].aiDifficulty = Random.Range(3.5f, 6.5f) / 10f; break;
                        case 3: instance.players[i].aiDifficulty = Random.Range(6.5f, 10f) / 10f; break;
                    }
                }
            }
        }
    }

    public bool isHatUnlocked(int costumeIndex)
    {
        // Indices that fail the WithinRange check count as locked.
        if (SaveManager.instance.unlockedHats.WithinRange<bool>(costumeIndex))
        {
            return SaveManager.instance.unlockedHats[costumeIndex];
        }

        return false;
    }

    public int GetSavedCustomizationHat(int onlineIndex, int hatIndex = 0)
    {
        // hatIndex 0, 1 and 2 select the P#_Hat, P#_Hat1 and P#_Hat2 saved fields for slot
        // onlineIndex; any other slot or hat index gives 0.
        switch (hatIndex)
        {
            case (0):
                switch (onlineIndex)
                {
                    case (0): return SaveManager.instance.data.P1_Hat;
                    case (1): return SaveManager.instance.data.P2_Hat;
                    case (2): return SaveManager.instance.data.P3_Hat;
                    case (3): return SaveManager.instance.data.P4_Hat;
                }
                break;
            case (1):
                switch (onlineIndex)
                {
                    case (0): return SaveManager.instance.data.P1_Hat1;
                    case (1): return SaveManager.instance.data.P2_Hat1;
                    case (2): return SaveManager.instance.data.P3_Hat1;
                    case (3): return SaveManager.instance.data.P4_Hat1;
                }
                break;
            case (2):
                switch (onlineIndex)
                {
                    case (0): return SaveManager.instance.data.P1_Hat2;
                    case (1): return SaveManager.instance.data.P2_Hat2;
                    case (2): return SaveManager.instance.data.P3_Hat2;
                    case (3): return SaveManager.instance.data.P4_Hat2;
                }
                break;
        }

        return 0;
    }

    public int GetSavedCustomizationColor(int onlineIndex)
    {

        // Returns the saved palette index for slots 0 to 3, else 0.
        switch (onlineIndex)
        {
            case (0): return SaveManager.instance.data.P1_Color;
            case (1): return SaveManager.instance.data.P2_Color;
            case (2): return SaveManager.instance.data.P3_Color;
            case (3): return SaveManager.instance.data.P4_Color;
        }

        return 0;
    }

    public string GetSavedCustomizationName(int onlineIndex)
    {
        // Returns the saved name for slots 0 to 3, else string.Empty.
        switch (onlineIndex)
        {
            case (0): return SaveManager.instance.data.P1_Name;
            case (1): return SaveManager.instance.data.P2_Name;
            case (2): return SaveManager.instance.data.P3_Name;
            case (3): return SaveManager.instance.data.P4_Name;
        }

        return string.Empty;
    }

    public bool GetSavedCustomizationNameIsNull(int onlineIndex)
    {
        // Compares with the literal text "null", not with a null reference; unknown slots count as
        // unnamed.
        switch (onlineIndex)
        {
            case (0): return SaveManager.instance.data.P1_Name == "null";
            case (1): return SaveManager.instance.data.P2_Name == "null";
            case (2): return SaveManager.instance.data.P3_Name == "null";
            case (3): return SaveManager.instance.data.P4_Name == "null";
        }

        return true;
    }

    public int SolveColorConflicts(int player)
    {
        // Steps the color forward one palette index at a time, wrapping with Mathf.Repeat, until
        // no other slot holds it; with 8 colors, a taken 7 moves to 0. The loop ends only if a
        // free index exists.
        int direction = 1;
        int currentColor = instance.players[player].PlayerColorIndex;

        bool allUnique = true;

        do
        {
            allUnique = true;
            for (int i = 0; i < 4; i++)
            {
                if (i == player)
                    continue;

                if (currentColor == instance.players[i].PlayerColorIndex)
                {
                    allUnique = false;
                }
            }

            if (allUnique == false)
            {
                currentColor = currentColor + direction;
                currentColor = (int)Mathf.Repeat(currentColor, instance.colors.Count);
            }

        } while (allUnique == false);

        // On the server, the result is also written into the replicated state so Update carries it
        // to every peer.
        if (BoltNetwork.isServer)
        {
            instance.networkData.state.playerData[player].playerColor = currentColor;
        }
        instance.players[player].PlayerColorIndex = currentColor;
        return currentColor;
    }

    public void LogPlayer(int onlineIndex)
    {
        LogStatus(onlineIndex);
        LogCustomizations(onlineIndex);
    }

    public void LogStatus(int onlineIndex)
    {
        DLog.Log("PlayerManager.instance.LogStatus(" + onlineIndex + ")");
        DLog.Log("isEnabled: " + instance.players[onlineIndex].isEnabled +
            " | isAI: " + instance.players[onlineIndex].isAI +
            " | isLocal: " + instance.players[onlineIndex].isLocal +
            " | isOnline: " + instance.players[onlineIndex].isOnline +
            " | isAssigned: " + instance.players[onlineIndex].isAssigned +
            " | online: " + instance.players[onlineIndex].onlinePlayer +
            " | local: " + instance.players[onlineIndex].localPlayer);
    }

    public void LogCustomizations(int onlineIndex)
    {
        DLog.Log("PlayerManager.instance.LogCustomizations(" + onlineIndex + ")");
        DLog.Log("replicate: " + instance.players[onlineIndex].replicateCustomizations +
          " | name: " + instance.players[onlineIndex].playerName +
          " | costume: " + instance.players[onlineIndex].playerCostume +
          " | colorIndex: " + instance.players[onlineIndex].playerColor);
    }

    public int GetOnlineIndexFromController(GameObject root)
    {
        // Checks the root object itself for each networked controller type in a fixed order and
        // returns the first one's onlineIndex, or -1 when none is found.
        NetworkedGooberController ngc = root.GetComponent<NetworkedGooberController>();
        if (ngc != null)
        {
            return ngc.onlineIndex;
        }

        NetworkedGooberAdventureController ngac = root.GetComponent<NetworkedGooberAdventureController>();
        if (ngac != null)
        {
            return ngac.onlineIndex;
        }

        NetworkedGooberBubbleController ngbc = root.GetComponent<NetworkedGooberBubbleController>();
        if (ngbc != null)
        {
            return ngbc.onlineIndex;
        }

        NetworkedGooberEatingController ngec = root.GetComponent<NetworkedGooberEatingController>();
        if (ngec != null)
        {
            return ngec.onlineIndex;
        }

        NetworkedGooberFingergunsController ngfc = root.GetComponent<NetworkedGooberFingergunsController>();
        if (ngfc != null)
        {
            return ngfc.onlineIndex;
        }

        NetworkedGooberPaperboyController ngpc = root.GetComponent<NetworkedGooberPaperboyController>();
        if (ngpc != null)
        {
            return ngpc.onlineIndex;
        }

        NetworkedGooberTotemController ngtc = root.GetComponent<NetworkedGooberTotemController>();
        if (ngtc != null)
        {
            return ngtc.onlineIndex;
        }

        TwistedSystemCarBehaviour tscb = root.GetComponent<TwistedSystemCarBehaviour>();
        if (tscb != null)
        {
            return tscb.onlineIndex;
        }

        NetworkedGooberSwimmingController ngsc = root.GetComponent<NetworkedGooberSwimmingController>();
        if (ngsc != null)
        {
            return ngsc.onlineIndex;
        }

        return -1;
    }

    public int GetColorIndexFromColor(Color color)
    {
        for (int i = 0; i < colors.Count; i++)
        {
            if (colors[i].color == color)
            {
                return i;
            }
        }
        return -1;
    }
}

/// <summary>
/// Serializable so palette entries can be edited in the inspector lists above.
/// </summary>
[System.Serializable]
public class NamedColor
{
    public string name;
    public Color color;
}

/// <summary>
/// UpdateColorblindColors copies one of these two values into the palette entry at the same index.
/// </summary>
[System.Serializable]
public class ColorPair
{
    public Color normal;
    public Color colorblind;
}

[System.Serializable]
public class NamedGameObject
{
    public string name;
    public GameObject obj;
}
