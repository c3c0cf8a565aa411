using UnityEngine;

/// <summary>
/// Player statistics and achievement flags, kept in PlayerPrefs under "Stat_" + name. The
/// PlayerXDrankAll flags only last for one match (ResetGameStats).
/// </summary>
public class StatsManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first StatsManager to wake; every later copy destroys itself.
    /// </summary>
    public static StatsManager instance;

    // Stats
    public int GamesPlayed;
    public int GamesWon;
    public int TotalScore;
    public int TotalDeaths;

    // Achievements
    public bool PerfectGame;
    public bool FourPlayerGame;
    public bool PlayGame_Online;
    public bool SpringCleaning;
    public bool GauntletWithoutDying;
    public bool UnlockDrankAllOne;
    public bool UnlockDrankAllTwo;
    public bool UnlockDrankAllThree;
    public bool UnlockDrankAllFour;

    // Adventure trophies placed in the hall
    public bool TrophyUnlock_Maze;
    public bool TrophyUnlock_Arena;
    public bool TrophyUnlock_Chicken;
    public bool TrophyUnlock_Goober;
    public bool TrophyUnlock_Jungle;
    public bool TrophyUnlock_Cave;
    public bool TrophyUnlock_Mountain;
    public bool TrophyUnlock_Bomb;
    public bool TrophyUnlock_Gem;
    public bool TrophyUnlock_Car;
    public bool TrophyUnlock_Race;
    public bool TrophyUnlock_Pizza;
    public bool TrophyUnlock_All;

    // This match: a seat keeps its flag while it has drunk every round.
    public bool PlayerOneDrankAll = true;
    public bool PlayerTwoDrankAll = true;
    public bool PlayerThreeDrankAll = true;
    public bool PlayerFourDrankAll = true;

    private void Awake()
    {
        // A later copy destroys its own GameObject, so the one kept across scene loads keeps its
        // values, including ones not yet stored.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        // Runs only on the surviving copy. Any value a field held before Awake is replaced by what
        // PlayerPrefs holds.
        LoadStats();
    }

    private void LoadStats()
    {
        GamesPlayed = PlayerPrefs.GetInt("Stat_GamesPlayed", 0);
        GamesWon = PlayerPrefs.GetInt("Stat_GamesWon", 0);
        TotalScore = PlayerPrefs.GetInt("Stat_TotalScore", 0);
        TotalDeaths = PlayerPrefs.GetInt("Stat_TotalDeaths", 0);
        // Flags are stored as ints, and any nonzero value reads as true. A key that was never
        // written reads as false.
        PerfectGame = GetFlag("PerfectGame");
        FourPlayerGame = GetFlag("FourPlayerGame");
        PlayGame_Online = GetFlag("PlayGame_Online");
        SpringCleaning = GetFlag("SpringCleaning");
        GauntletWithoutDying = GetFlag("GauntletWithoutDying");
        UnlockDrankAllOne = GetFlag("UnlockDrankAllOne");
        UnlockDrankAllTwo = GetFlag("UnlockDrankAllTwo");
        UnlockDrankAllThree = GetFlag("UnlockDrankAllThree");
        UnlockDrankAllFour = GetFlag("UnlockDrankAllFour");
        TrophyUnlock_Maze = GetFlag("TrophyUnlock_Maze");
        TrophyUnlock_Arena = GetFlag("TrophyUnlock_Arena");
        TrophyUnlock_Chicken = GetFlag("TrophyUnlock_Chicken");
        TrophyUnlock_Goober = GetFlag("TrophyUnlock_Goober");
        TrophyUnlock_Jungle = GetFlag("TrophyUnlock_Jungle");
        TrophyUnlock_Cave = GetFlag("TrophyUnlock_Cave");
        TrophyUnlock_Mountain = GetFlag("TrophyUnlock_Mountain");
        TrophyUnlock_Bomb = GetFlag("TrophyUnlock_Bomb");
        TrophyUnlock_Gem = GetFlag("TrophyUnlock_Gem");
        TrophyUnlock_Car = GetFlag("TrophyUnlock_Car");
        TrophyUnlock_Race = GetFlag("TrophyUnlock_Race");
        TrophyUnlock_Pizza = GetFlag("TrophyUnlock_Pizza");
        TrophyUnlock_All = GetFlag("TrophyUnlock_All");
    }

    /// <summary>
    /// Writes every stat and achievement and saves PlayerPrefs.
    /// </summary>
    public void StoreStats()
    {
        // Field changes reach PlayerPrefs only through this method. The PlayerXDrankAll flags are
        // never written, so they last only for this run.
        PlayerPrefs.SetInt("Stat_GamesPlayed", GamesPlayed);
        PlayerPrefs.SetInt("Stat_GamesWon", GamesWon);
        PlayerPrefs.SetInt("Stat_TotalScore", TotalScore);
        PlayerPrefs.SetInt("Stat_TotalDeaths", TotalDeaths);
        SetFlag("PerfectGame", PerfectGame);
        SetFlag("FourPlayerGame", FourPlayerGame);
        SetFlag("PlayGame_Online", PlayGame_Online);
        SetFlag("SpringCleaning", SpringCleaning);
        SetFlag("GauntletWithoutDying", GauntletWithoutDying);
        SetFlag("UnlockDrankAllOne", UnlockDrankAllOne);
        SetFlag("UnlockDrankAllTwo", UnlockDrankAllTwo);
        SetFlag("UnlockDrankAllThree", UnlockDrankAllThree);
        SetFlag("UnlockDrankAllFour", UnlockDrankAllFour);
        SetFlag("TrophyUnlock_Maze", TrophyUnlock_Maze);
        SetFlag("TrophyUnlock_Arena", TrophyUnlock_Arena);
        SetFlag("TrophyUnlock_Chicken", TrophyUnlock_Chicken);
        SetFlag("TrophyUnlock_Goober", TrophyUnlock_Goober);
        SetFlag("TrophyUnlock_Jungle", TrophyUnlock_Jungle);
        SetFlag("TrophyUnlock_Cave", TrophyUnlock_Cave);
        SetFlag("TrophyUnlock_Mountain", TrophyUnlock_Mountain);
        SetFlag("TrophyUnlock_Bomb", TrophyUnlock_Bomb);
        SetFlag("TrophyUnlock_Gem", TrophyUnlock_Gem);
        SetFlag("TrophyUnlock_Car", TrophyUnlock_Car);
        SetFlag("TrophyUnlock_Race", TrophyUnlock_Race);
        SetFlag("TrophyUnlock_Pizza", TrophyUnlock_Pizza);
        SetFlag("TrophyUnlock_All", TrophyUnlock_All);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Start of a match: every seat may still earn the drank-every-round achievement.
    /// </summary>
    public void ResetGameStats()
    {
        // Every seat starts a match able to earn the flag again; any seat that misses a round has
        // to be cleared elsewhere.
        PlayerOneDrankAll = true;
        PlayerTwoDrankAll = true;
        PlayerThreeDrankAll = true;
        PlayerFourDrankAll = true;
    }

    /// <summary>
    /// Takes every adventure trophy out of the hall again and saves that.
    /// </summary>
    public void ResetTrophies()
    {
        TrophyUnlock_Maze = false;
        TrophyUnlock_Arena = false;
        TrophyUnlock_Chicken = false;
        TrophyUnlock_Goober = false;
        TrophyUnlock_Jungle = false;
        TrophyUnlock_Cave = false;
        TrophyUnlock_Mountain = false;
        TrophyUnlock_Bomb = false;
        TrophyUnlock_Gem = false;
        TrophyUnlock_Car = false;
        TrophyUnlock_Race = false;
        TrophyUnlock_Pizza = false;
        // The all-trophies flag is cleared too, although UnlockedAllTrophies never reads it.
        TrophyUnlock_All = false;
        StoreStats();
    }

    /// <summary>
    /// True once all twelve adventure trophies are in the hall.
    /// </summary>
    public bool UnlockedAllTrophies()
    {
        // TrophyUnlock_All is not part of this check; it is a separate stored flag.
        return TrophyUnlock_Maze && TrophyUnlock_Arena && TrophyUnlock_Chicken && TrophyUnlock_Goober
            && TrophyUnlock_Jungle && TrophyUnlock_Cave && TrophyUnlock_Mountain && TrophyUnlock_Bomb
            && TrophyUnlock_Gem && TrophyUnlock_Car && TrophyUnlock_Race && TrophyUnlock_Pizza;
    }

    private static bool GetFlag(string name)
    {
        // For example, GetFlag("PerfectGame") reads "Stat_PerfectGame": 1 gives true, while 0 or
        // no key gives false.
        return PlayerPrefs.GetInt("Stat_" + name, 0) != 0;
    }

    private static void SetFlag(string name, bool value)
    {
        // Writes 1 or 0, which GetFlag reads back as true or false.
        PlayerPrefs.SetInt("Stat_" + name, value ? 1 : 0);
    }
}
