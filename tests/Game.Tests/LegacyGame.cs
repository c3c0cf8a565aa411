using UnityEngine;
using Xunit;

/// <summary>
/// Starts one of the legacy local games straight from the lobby, with the seats a rules test asks for (a seat that is
/// neither human nor bot stays empty), and runs it until its round has started.
/// </summary>
internal static class LegacyGame
{
    public const int Human = 0, Bot = 1, Empty = 2;

    public static T Start<T>(HostRun run, int gameIndex, params int[] seats) where T : GameManagerBase
    {
        Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene") && !TransitionManager.instance.isLoadingLevel, 30f));
        INetworkedPlayerManager state = PlayerManager.instance.networkData.state;
        state.gameMode = GamesManager.GAMEMODE_ADVENTURE;
        state.bots = 2;
        state.totalPlayers = System.Array.FindAll(seats, s => s == Human).Length;
        for (int i = 0; i < 4; i++)
        {
            PlayerManager.instance.players[i].isAI = seats[i] == Bot;
            PlayerManager.instance.players[i].isEnabled = seats[i] != Empty;
        }
        state.nextGame = gameIndex;
        GamesManager.instance.LoadNextGame();
        Assert.True(run.Until(() => GameManagerBase.instance is T game && game.gameStarted, 20f));
        return (T)GameManagerBase.instance;
    }

    // The body a seat plays with: its goober's character.
    public static GameObject Body(int seat)
    {
        return PlayerManager.instance.players[seat].player.GetComponent<Character>().character;
    }
}
