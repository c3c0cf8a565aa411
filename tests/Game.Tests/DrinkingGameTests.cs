using System.Linq;
using Host;
using Xunit;

public class DrinkingGameTests
{
    // From the start: the game setup turns the drinking game on and seat 0, the only human, plays a round of Goober
    // Grab against three bots. The score scene's server picks the humans with the lowest round score (a lone human
    // always drinks), sends the list, and, all of them drinking, shows the one popup; seat 0's A sends its drink and
    // only then does the scene go on to the next round. The bots, who did not drink, lose the drank-every-round stat.
    [Fact]
    public void TheScoreSceneHasTheLoneHumanDrinkAndWaitsForItsAFromTheStart()
    {
        using (var run = new HostRun(InputScript.Read(HostRun.RepoFile("host", "drinking-game.txt"))))
        {
            EventLog log = EventLog.Start();
            Assert.True(run.Until(() => HostRun.InScene("GooberGrab"), 40f));
            Assert.Equal(1, PlayerManager.instance.networkData.state.drinkingGame);
            Assert.True(OptionsManager.instance.hydrationMode);
            Assert.True(run.Until(() => GameManagerBase.instance is OnlineScoreScene, 70f));
            var scene = (OnlineScoreScene)GameManagerBase.instance;
            Assert.True(run.Until(() => log.Of<InitializePlayerDrink>().Any(), 5f));
            InitializePlayerDrink list = log.Of<InitializePlayerDrink>().Single();
            Assert.Equal(new[] { true, false, false, false }, new[] { list.playerOne, list.playerTwo, list.playerThree, list.playerFour });
            Assert.True(scene.allDrink);
            Assert.Equal(new[] { true, false, false, false }, new[] { StatsManager.instance.PlayerOneDrankAll, StatsManager.instance.PlayerTwoDrankAll,
                StatsManager.instance.PlayerThreeDrankAll, StatsManager.instance.PlayerFourDrankAll });

            Assert.True(run.Until(() => log.Of<PlayerDrinkEvent>().Any(), 20f), "seat 0 did not drink");
            Assert.Equal(0, log.Of<PlayerDrinkEvent>().Single().onlineIndex);
            Assert.False(scene.waitingForDrinker[0]);
            Assert.False(TransitionManager.instance.isLoadingLevel);
            Assert.True(run.Until(() => TransitionManager.instance.isLoadingLevel, 10f));
            run.AssertNoExceptions();
        }
    }

    // The score scene's picks, seats 0 and 2 human and 1 and 3 bots: the humans whose round score is above no other
    // human's drink. One of two drinks alone, and the scene waits for its A while the other human's A does
    // nothing; two who tie drink at once, each with its A. The humans ready with an A pressed after the
    // drinks. With the drinking game off nobody drinks and the first A readies them. Each seat that did not drink loses
    // its drank-every-round stat.
    [Theory]
    [InlineData(1, new[] { 350, 0, 200, 0 }, new[] { 2 })]
    [InlineData(1, new[] { 300, 900, 300, 0 }, new[] { 0, 2 })]
    [InlineData(0, new[] { 300, 900, 200, 0 }, new int[0])]
    public void TheHumansWithTheLowestRoundDrinkAndTheSceneWaitsForEachOnesA(int drinkingGame, int[] round, int[] drinkers)
    {
        using (var run = new HostRun(""))
        {
            EventLog log = ScoreScene(run, drinkingGame, new[] { 0, 0, 0, 0 }, round);
            Assert.True(run.Until(() => GameManagerBase.instance is OnlineScoreScene scene && scene.doneScores, 30f));
            var scores = (OnlineScoreScene)GameManagerBase.instance;
            bool[] drink = Enumerable.Range(0, 4).Select(i => drinkers.Contains(i)).ToArray();
            Assert.Equal(drinkingGame != 0, log.Of<InitializePlayerDrink>().Any());
            Assert.Equal(drinkers.Length == 2, scores.allDrink);
            Assert.Equal(Enumerable.Range(0, 4).Select(i => drinkingGame == 0 || drink[i]), new[] { StatsManager.instance.PlayerOneDrankAll,
                StatsManager.instance.PlayerTwoDrankAll, StatsManager.instance.PlayerThreeDrankAll, StatsManager.instance.PlayerFourDrankAll });

            foreach (int seat in new[] { 0, 2 }.Where(i => !drink[i])) Rewired.ReInput.players.GetPlayer(seat).SetButton("A", true);
            if (drinkers.Length > 0)
            {
                Assert.False(run.Until(() => TransitionManager.instance.isLoadingLevel, 2f));
                Assert.Empty(log.Of<PlayerDrinkEvent>());
                foreach (int seat in drinkers) Rewired.ReInput.players.GetPlayer(seat).SetButton("A", true);
                Assert.True(run.Until(() => log.Of<PlayerDrinkEvent>().Count() == drinkers.Length, 2f));
                Assert.Equal(drinkers, log.Of<PlayerDrinkEvent>().Select(e => e.onlineIndex).OrderBy(i => i));
                // A press while the drinks went on readies nobody: the humans press again.
                Assert.False(run.Until(() => TransitionManager.instance.isLoadingLevel, 1f));
                foreach (int seat in new[] { 0, 2 }) Rewired.ReInput.players.GetPlayer(seat).SetButton("A", false);
                run.Until(() => false, 0.2f);
                foreach (int seat in new[] { 0, 2 }) Rewired.ReInput.players.GetPlayer(seat).SetButton("A", true);
            }
            Assert.True(run.Until(() => TransitionManager.instance.isLoadingLevel, 5f));
            Assert.Empty(log.Of<PlayerDrinkEvent>().Where(e => !drink[e.onlineIndex]));
            run.AssertNoExceptions();
        }
    }

    // The match's end in the drinking game: seat 0 wins, and each human who drank every round of the match (here seat 2,
    // the last round's lowest) earns its drank-all stat, stored with the others.
    [Fact]
    public void AtTheMatchsEndAHumanWhoDrankEveryRoundEarnsItsStat()
    {
        using (var run = new HostRun(""))
        {
            ScoreScene(run, 1, new[] { 2900, 0, 0, 0 }, new[] { 350, 0, 100, 0 });
            Assert.True(run.Until(() => GameManagerBase.instance is OnlineScoreScene scene && scene.startedWinnerText, 30f));
            Assert.Equal(0, ((OnlineScoreScene)GameManagerBase.instance).winner);
            Assert.Equal(new[] { false, true }, new[] { StatsManager.instance.UnlockDrankAllOne, StatsManager.instance.UnlockDrankAllThree });
            Assert.Equal(new[] { 0, 1 }, new[] { UnityEngine.PlayerPrefs.GetInt("Stat_UnlockDrankAllOne"), UnityEngine.PlayerPrefs.GetInt("Stat_UnlockDrankAllThree") });
            run.AssertNoExceptions();
        }
    }

    // From the lobby, the score scene after a round with seats 0 and 2 human and 1 and 3 bots, the drinking game set as
    // the game setup sets it, the totals before the round and the round's scores as its end confirms them.
    private static EventLog ScoreScene(HostRun run, int drinkingGame, int[] before, int[] round)
    {
        Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene") && !TransitionManager.instance.isLoadingLevel, 30f));
        INetworkedPlayerManager state = PlayerManager.instance.networkData.state;
        state.gameMode = GamesManager.GAMEMODE_ADVENTURE;
        state.numRounds = 0;
        state.bots = 2;
        state.drinkingGame = drinkingGame;
        state.totalPlayers = 2;
        for (int i = 0; i < 4; i++)
        {
            PlayerManager.instance.players[i].isAI = i % 2 == 1;
            PlayerManager.instance.players[i].isEnabled = true;
            state.scores[i] = before[i];
            state.gameScores[i] = round[i];
        }
        PlayerManager.scoreConfirmations[0] = before.ToList();
        PlayerManager.scoreConfirmations[1] = round.ToList();
        GamesManager.instance.numGamesPlayed = 1;
        EventLog log = EventLog.Start();
        GamesManager.instance.LoadScoreScreen();
        return log;
    }
}
