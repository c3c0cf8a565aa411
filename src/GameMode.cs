/// <summary>
/// The session's mode, cast from the networked state.gameMode (0-4). The names come from
/// different generations of the code: NORMAL, MINIGAMES, OFFLINECOINSCORE and LASTTOLOSE all
/// name mode 0, the score-target minigame rotation. DUNGEONS and DEATHMATCH are legacy modes no
/// setup menu offers.
/// </summary>
public enum GameMode
{
    NORMAL = 0,
    MINIGAMES = 0,
    OFFLINECOINSCORE = 0,
    LASTTOLOSE = 0,
    GAUNTLET = 1,
    SINGLEGAME = 2,
    ADVENTURE = 3,
    BOARD = 4,
    DUNGEONS = 5,
    DEATHMATCH = 6
}
