/// <summary>
/// Which victory/tie jingle a minigame plays; the value indexes AudioManager.minigameVictory and
/// minigameTie.
/// </summary>
public enum GameMusicType
{
    Random
}
