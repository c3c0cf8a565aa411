/// <summary>
/// Steps of a board game round, in the order a round goes through them.
/// </summary>
public enum BoardGameState
{
    PLAYER_TURN_PRE_START,
    PLAYER_TURN_START,
    PLAYER_TURN,
    PLAYER_TURN_END,
    CHOOSING_MINIGAME,
    WAITING_FOR_MINIGAME_READY,
    LOADING_MINIGAME,
    POST_MINIGAME
}
