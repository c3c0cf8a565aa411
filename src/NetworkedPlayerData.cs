/*
 * Replicated fields for one roster seat: identity, indexes, assignment and ready flags, name,
 * colour, a three-slot costume and a drink flag. Every setter passes its backing field and its own
 * name to Set. The costume array has no setter and exists from construction.
 */
using System;
using Bolt;

/// <summary>
/// Bolt object for one seat of the player roster (INetworkedPlayerManager.playerData), generated from the project's Bolt assets.
/// </summary>
public class NetworkedPlayerData : NetworkObject
{
    private Guid _guid;
    private int _onlineIndex;
    private int _localIndex;
    private bool _isAssigned;
    private bool _ready;
    /// <summary>
    /// The name starts as an empty string rather than null, so a seat that has not been written to
    /// can still be read as text.
    /// </summary>
    private string _playerName = string.Empty;
    private int _playerColor;
    private bool _doneDrink;

    public NetworkedPlayerData()
    {
        // The costume holds exactly 3 integers, at indexes 0 to 2.
        playerCostume = IntegerArray("playerCostume", 3);
    }

    public Guid guid
    {
        get { return _guid; }
        set { Set(ref _guid, value, "guid"); }
    }

    public int onlineIndex
    {
        get { return _onlineIndex; }
        set { Set(ref _onlineIndex, value, "onlineIndex"); }
    }

    public int localIndex
    {
        get { return _localIndex; }
        set { Set(ref _localIndex, value, "localIndex"); }
    }

    public bool isAssigned
    {
        get { return _isAssigned; }
        set { Set(ref _isAssigned, value, "isAssigned"); }
    }

    public bool ready
    {
        get { return _ready; }
        set { Set(ref _ready, value, "ready"); }
    }

    public string playerName
    {
        get { return _playerName; }
        set { Set(ref _playerName, value, "playerName"); }
    }

    public int playerColor
    {
        get { return _playerColor; }
        set { Set(ref _playerColor, value, "playerColor"); }
    }

    public NetworkArray_Integer playerCostume { get; }

    public bool doneDrink
    {
        get { return _doneDrink; }
        set { Set(ref _doneDrink, value, "doneDrink"); }
    }
}
