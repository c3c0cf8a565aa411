/*
 * Drives the game through HostRun to check how a match flows: one test plays scripted GooberGrab
 * rounds until the score scene names a winner, a theory seeds the score scene with earlier and
 * current scores to check totals, winner and tiebreaker, and the last forces a round to end to
 * check what GameOver confirms. Each test waits for a scene, then sets the shared state (the
 * networked state, PlayerManager.scoreConfirmations, GamesManager counters) before the next scene
 * reads it. Confirmed scores are keyed by round index, which tracks numGamesPlayed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Host;
using UnityEngine.SceneManagement;
using Xunit;

public class MatchFlowTests
{
    /// <summary>
    /// A scripted local match played round by round; the test keeps its own running totals from
    /// each round's confirmed scores and checks them against the displayed scores and the shared
    /// state.
    /// </summary>
    [Fact]
    public void AMatchOfGooberGrabRunsFromTheLobbyToItsWinnerAndBackToTheMenu()
    {
        using (var run = new HostRun(InputScript.Read(HostRun.RepoFile("host", "local-match.txt"))))
        {
            INetworkedPlayerManager state = null;
            var totals = new int[4];
            OnlineScoreScene scores = null;
            // Each pass is one round; the loop ends once a score scene has begun its winner text,
            // and the 12-round cap fails the test rather than letting it run on.
            for (int round = 0; scores == null || !scores.startedWinnerText; round++)
            {
                Assert.True(round < 12, "no winner after 12 rounds");

                // The only enabled game is chosen and loaded; it ends at its time limit and confirms its scores.
                Assert.True(run.Until(() => HostRun.InScene("GooberGrab"), round == 0 ? 60f : 10f));
                state = PlayerManager.instance.networkData.state;
                Assert.Equal(0, state.nextGame);
                var game = (GameManager_GooberGrab)GameManagerBase.instance;
                // Round 0's scores appear under key 0, and numGamesPlayed still equals that index
                // while the game scene is up.
                Assert.True(run.Until(() => PlayerManager.scoreConfirmations.ContainsKey(round), 60f));
                Assert.True(game.gameOver);
                Assert.True(game.gameTime > game.timeLimit);
                Assert.Equal(round, GamesManager.instance.numGamesPlayed);
                List<int> confirmed = PlayerManager.scoreConfirmations[round];
                Assert.Equal(game.scores, confirmed);
                // A score passes if it is a multiple of 35 up to 1000, or exactly 1000: 700 passes
                // (20 × 35), 1000 passes though it is no multiple of 35, 950 fails.
                Assert.All(confirmed, s => Assert.True(s % 35 == 0 && s <= 1000 || s == 1000, "score " + s));
                Assert.True(confirmed.Skip(1).Sum() > 0, "the bots picked nothing up");

                // The score scene counts the round into the totals, then waits for every seat to be ready.
                Assert.True(run.Until(() => HostRun.InScene("OnlineScoreScene"), 10f));
                scores = (OnlineScoreScene)GameManagerBase.instance;
                OnlineScoreScene scene = scores;
                // The scene has settled once its scores have counted up and it has either started
                // the winner text or finished its press-ready step.
                Assert.True(run.Until(() => scene.doneScores && (scene.startedWinnerText || scene.pressReadyDone), 30f));
                for (int i = 0; i < 4; i++)
                {
                    // The test sums the rounds itself, so displayedScore must carry the whole
                    // match so far, not only this round.
                    totals[i] += confirmed[i];
                    Assert.Equal(confirmed[i], scene.gameScores[i]);
                    Assert.Equal(totals[i], PlayerManager.instance.players[i].displayedScore);
                }
                if (scene.startedWinnerText) break;
                // With no winner yet, either every total is still below scoreNeeded or a tie sent
                // the match to the tiebreaker.
                Assert.True(totals.Max() < GamesManager.instance.scoreNeeded || scene.tiebreaker.activeSelf);
                Assert.True(run.Until(() => TransitionManager.instance.isLoadingLevel, 30f));
                Assert.All(PlayerManager.instance.players, p => Assert.True(p.isReady));
                // The next level only starts loading after every seat is ready, and the networked
                // state then holds the same totals.
                Assert.Equal(totals, Enumerable.Range(0, 4).Select(i => state.scores[i]).ToArray());
            }

            // The winner: the first seat to reach the target, ahead of everyone; A then returns to the menu.
            Assert.Equal(3000, GamesManager.instance.scoreNeeded);
            // The winner must have reached the target and be strictly ahead of every other seat,
            // so a shared top total cannot pass here.
            Assert.True(totals[scores.winner] >= 3000);
            Assert.All(Enumerable.Range(0, 4).Where(i => i != scores.winner), i => Assert.True(totals[i] < totals[scores.winner]));
            Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene"), 10f));
            run.AssertNoExceptions();
        }
    }

    // The score scene's rules, from the confirmed rounds it is given: the totals are the sums of the confirmations, the
    // highest total at or past the target wins, and a tie there sends the match on to a tiebreaker round.
    [Theory]
    [InlineData(new[] { 0, 2000, 1500, 1950 }, new[] { 0, 1035, 700, 1000 }, 1)]
    [InlineData(new[] { 0, 2000, 1500, 1000 }, new[] { 0, 1000, 1500, 35 }, -1)]
    [InlineData(new[] { 100, 900, 1500, 1000 }, new[] { 35, 1000, 700, 35 }, -2)]
    public void TheScoreSceneTalliesTheRoundAndNamesTheWinner(int[] before, int[] round, int winner)
    {
        using (var run = new HostRun(""))
        {
            Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene") && !TransitionManager.instance.isLoadingLevel, 30f));
            INetworkedPlayerManager state = PlayerManager.instance.networkData.state;
            state.gameMode = GamesManager.GAMEMODE_ADVENTURE;
            state.numRounds = 0;
            state.bots = 2;
            state.totalPlayers = 1;
            for (int i = 0; i < 4; i++)
            {
                PlayerManager.instance.players[i].isAI = i > 0;
                PlayerManager.instance.players[i].isEnabled = true;
                // The networked totals start at before, and confirmation key 0 repeats them as an
                // earlier round, so each seat should end at before + round.
                state.scores[i] = before[i];
            }
            PlayerManager.scoreConfirmations[0] = before.ToList();
            PlayerManager.scoreConfirmations[1] = round.ToList();
            GamesManager.instance.numGamesPlayed = 1;
            GamesManager.instance.LoadScoreScreen();

            Assert.True(run.Until(() => HostRun.InScene("OnlineScoreScene"), 10f));
            var scene = (OnlineScoreScene)GameManagerBase.instance;
            Assert.True(run.Until(() => scene.doneScores && (scene.startedWinnerText || scene.pressReadyDone), 30f));
            // Against the 3000 target: row one gives 0, 3035, 2200, 2950, so seat 1 wins; row two
            // gives 0, 3000, 3000, 1035, a tie at the target (-1, tiebreaker); row three gives
            // 135, 1900, 2200, 1035, nobody there (-2, no winner, no tiebreaker).
            for (int i = 0; i < 4; i++) Assert.Equal(before[i] + round[i], PlayerManager.instance.players[i].displayedScore);
            Assert.Equal(winner >= 0, scene.startedWinnerText);
            Assert.Equal(winner == -1, scene.tiebreaker.activeSelf);
            if (winner >= 0)
            {
                Assert.Equal(winner, scene.winner);
                return;
            }

            // No winner: the bots ready at once, seat 0 holds A, and the round goes into the match's totals.
            Assert.False(run.Until(() => TransitionManager.instance.isLoadingLevel, 1f));
            PlayerManager.instance.players.Skip(1).ToList().ForEach(p => Assert.True(p.isReady));
            // Holding A on seat 0's Rewired player readies the last seat; the load must then begin
            // within 2 s and carry the round into the totals.
            Rewired.ReInput.players.GetPlayer(0).SetButton("A", true);
            Assert.True(run.Until(() => TransitionManager.instance.isLoadingLevel, 2f));
            for (int i = 0; i < 4; i++) Assert.Equal(before[i] + round[i], state.scores[i]);
            run.AssertNoExceptions();
        }
    }

    // The round's confirmation rules in GameManagerBase.GameOver: with bots off, a bot's score is confirmed as 0, and
    // 999 is confirmed as 1000.
    [Fact]
    public void TheRoundConfirmsBotScoresAsZeroWhenBotsAreOffAnd999As1000()
    {
        using (var run = new HostRun(""))
        {
            Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene") && !TransitionManager.instance.isLoadingLevel, 30f));
            INetworkedPlayerManager state = PlayerManager.instance.networkData.state;
            state.gameMode = GamesManager.GAMEMODE_ADVENTURE;
            // Zero bots means bots are off, so seat 1, marked AI, must be confirmed as 0 even
            // though it is given 700 below.
            state.bots = 0;
            state.totalPlayers = 1;
            for (int i = 0; i < 4; i++)
            {
                PlayerManager.instance.players[i].isAI = i == 1;
                // Only seats 0 and 1 are enabled; the other two are expected to be confirmed as 0
                // as well.
                PlayerManager.instance.players[i].isEnabled = i < 2;
            }
            state.nextGame = 0;
            GamesManager.instance.LoadNextGame();

            Assert.True(run.Until(() => HostRun.InScene("GooberGrab"), 10f));
            var game = (GameManager_GooberGrab)GameManagerBase.instance;
            Assert.True(run.Until(() => game.gameStarted, 10f));
            // Pushing gameTime just past timeLimit ends the round at its time limit, as the
            // scripted match does, without waiting out the clock.
            game.gameTime = game.timeLimit + 0.01f;
            // The human's 999 is expected back as 1000 in the confirmation.
            game.scores[0] = 999;
            game.scores[1] = 700;
            Assert.True(run.Until(() => PlayerManager.scoreConfirmations.ContainsKey(0), 2f));
            Assert.Equal(new List<int> { 1000, 0, 0, 0 }, PlayerManager.scoreConfirmations[0]);
            Assert.True(run.Until(() => HostRun.InScene("OnlineScoreScene"), 10f));
            run.AssertNoExceptions();
        }
    }
}
