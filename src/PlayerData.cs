using System;
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class PlayerData
{
    /// <summary>
    /// The parameterless constructor yields the empty Guid, so this field starts the same for every
    /// player.
    /// </summary>
    public Guid guid = new Guid();
    public bool isOnline;
    public bool isEnabled = true;
    public bool isAI;
    public bool isLocal = true;
    public bool isReady;
    public bool replicateCustomizations = true;
    [Range(0, 1)]
    public float aiDifficulty = 0.5f;

    /// <summary>
    /// Controller number on this device, or -1 if not local.
    /// </summary>
    public int localPlayer = -1;
    /// <summary>
    /// Controller number on a remote device, or -1 if not online.
    /// </summary>
    public int onlinePlayer = -1;
    /// <summary>
    /// Controller number of the player, corresponds to controller.playerNum.
    /// </summary>
    public int controllerNum;
    public bool isAssigned;
    public Color playerColor;
    /// <summary>
    /// The player color index sent to the server.
    /// If colorblind mode is enabled, the index will be set to the player's index in the local player array.
    /// </summary>
    public int PlayerColorIndex
    {
        get
        {
            // With colorblind mode on, the local controller slot is returned instead of the stored
            // index, which is -1 for players not local.
            if(OptionsManager.instance.colorblindModeOn)
            {
                return localPlayer;
            }
            return playerColorIndex;
        }  
        set { playerColorIndex = value; }
    }
    private int playerColorIndex;
    public string playerName = string.Empty;
    public string playerHead = string.Empty;
    /// <summary>
    /// Three costume slots, each starting at index 0.
    /// </summary>
    public List<int> playerCostume = new List<int>() { 0, 0, 0 };

    public GameObject player;
    #region Score
    /// <summary>
    /// The number of points the player collected in the last game.
    /// </summary>
    public int gameScore;
    /// <summary>
    /// The cumulative score for this match.
    /// </summary>
    public int score;
    /// <summary>
    /// Used for the win order: 
    /// 1. the score that is actually displayed is prioritized.
    /// 2. if the displayed score is the same, the actual score
    ///    is also part of the sorting alongside the already existing player index.
    /// </summary>
    public int displayedScore;
    #endregion
    /// <summary>
    /// Players start out counted as dead.
    /// </summary>
    public bool isDead = true;

    public BoltConnection connection;
    public Vector3 lastCharacterPosition;
}
