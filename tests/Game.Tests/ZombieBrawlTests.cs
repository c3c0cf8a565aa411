using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ZombieBrawlTests
{
    // From the start: the lobby picks Zombie Brawl alone, bots on; seat 0 picks up a brain at the table, holds it while
    // the zombies wake, then drops it in front of the zombie it faces. A zombie eats a brain only once it is awake and
    // while its mouth is empty, and each brain eaten scores 500 for the seat that carried it; the round confirms those
    // scores at its time limit.
    [Fact]
    public void ARoundOfZombieBrawlScores500ABrainFedFromTheLobby()
    {
        using (var run = HostRun.Game("zombie-brawl.txt"))
        {
            EventLog log = EventLog.Start();
            var confirmed = run.UntilConfirmed("ZombieBrawl");
            var game = (GameManager_ZombieBrawl)GameManagerBase.instance;

            Assert.Contains(log.Of<PlayerPickupEvent>(), e => e.onlineIndex == 0 && HoldableObject.GetObjectByID(e.objectIndex) is HoldableObjectGravity);
            Assert.Equal(Enumerable.Range(0, 7), log.Of<Game_EnableZombie>().Select(e => e.index).OrderBy(k => k));
            var eaten = log.Of<Game_DisableZombie>().ToList();
            Assert.Contains(eaten, e => e.onlineIndex == 0);
            foreach (Game_DisableZombie e in eaten)
            {
                int woke = log.events.FindIndex(w => w is Game_EnableZombie z && z.index == e.index);
                Assert.InRange(woke, 0, log.events.IndexOf(e));
                Assert.Same(HoldableObject.holdableObjects[e.brainIndex].gameObject, game.zombies[e.index].GetComponent<ZombieEating>().eating);
            }
            Assert.Equal(eaten.Count, eaten.Select(e => e.index).Distinct().Count());
            for (int i = 0; i < 4; i++)
                Assert.Equal(System.Math.Min(1000, 500 * eaten.Count(e => e.onlineIndex == i)), confirmed[i]);
            Assert.True(game.gameTime > game.timeLimit);
            run.AssertNoExceptions();
        }
    }

    // Zombie Brawl with the bots setting given and the first `humans` seats humans (who stand still here), the others
    // bots, its round started.
    private static GameManager_ZombieBrawl Start(HostRun run, int bots, int humans)
    {
        Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene") && !TransitionManager.instance.isLoadingLevel, 30f));
        INetworkedPlayerManager state = PlayerManager.instance.networkData.state;
        state.gameMode = GamesManager.GAMEMODE_ADVENTURE;
        state.bots = bots;
        state.totalPlayers = humans;
        for (int i = 0; i < 4; i++)
        {
            PlayerManager.instance.players[i].isAI = i >= humans;
            PlayerManager.instance.players[i].isEnabled = true;
        }
        state.nextGame = 20;
        GamesManager.instance.LoadNextGame();
        Assert.True(run.Until(() => HostRun.InScene("ZombieBrawl"), 10f));
        var game = (GameManager_ZombieBrawl)GameManagerBase.instance;
        Assert.True(run.Until(() => game.gameStarted, 10f));
        return game;
    }

    // Seat 0 picks up the brain (set down in front of it away from the zombies), carries it to zombie k and drops it
    // in front of it.
    private static void Feed(HostRun run, GameManager_ZombieBrawl game, GameObject brain, int k)
    {
        NetworkedGooberController goober = game.controllers[0];
        Place(goober.gameObject, new Vector3(-4f, 0f, 2f));
        goober.transform.rotation = Quaternion.identity;
        Place(brain, new Vector3(-4f, 1f, 2.9f));
        run.Until(() => false, 0.05f);
        goober.SendPickupRequestEvent(0);
        Assert.True(run.Until(() => goober.holdingObject == brain, 1f));
        Place(goober.gameObject, game.zombies[k].transform.position + new Vector3(0f, 0f, -1.2f));
        run.Until(() => false, 0.05f);
        goober.SendDropEvent(0);
        run.Until(() => false, 0.3f);
    }

    private static void Place(GameObject go, Vector3 position)
    {
        go.transform.position = position;
        go.GetComponent<Rigidbody>().velocity = Vector3.zero;
    }

    // The server wakes two zombies on the round's first frame, two more 5 s later, then one every 5 s, each at random
    // among those still asleep: its spotlight comes on and a brain falls from the brain spawn.
    [Fact]
    public void ZombiesWakeTwoTwoThenOneEveryFiveSecondsEachWithABrain()
    {
        using (var run = new HostRun(""))
        {
            GameManager_ZombieBrawl game = Start(run, 2, 1);
            int[] awake = { 2, 4, 5, 6, 7 };
            float woke = 0f;
            for (int loop = 1; loop <= 5; loop++)
            {
                Assert.True(run.Until(() => game.numLoops == loop, 6f));
                Assert.InRange(game.gameTime - woke, loop == 1 ? -0.01f : 4.99f, loop == 1 ? 0.15f : 5.15f);
                woke = game.gameTime;
                run.Until(() => false, 0.1f);
                Assert.Equal(awake[loop - 1], game.zombiesDone.Count(d => d));
                for (int k = 0; k < 7; k++)
                {
                    Assert.Equal(game.zombiesDone[k], game.spotlights[k].gameObject.activeSelf);
                    Assert.Equal(game.zombiesDone[k], game.zombies[k].GetComponent<ZombieEating>().canEat);
                }
                Assert.Equal(awake[loop - 1], game.activeBrains.Count);
                Vector3 spawn = game.brainSpawn.position;
                Assert.All(game.activeBrains, b => Assert.True(Mathf.Abs(b.transform.position.x - spawn.x) < 1f && Mathf.Abs(b.transform.position.z - spawn.z) < 1f));
            }
            run.AssertNoExceptions();
        }
    }

    // A brain eaten scores for the seat that carried it: 500 with bots on; with bots off, 200 when two humans play, 350
    // for three, 500 otherwise.
    [Theory]
    [InlineData(2, 1, 500)]
    [InlineData(0, 2, 200)]
    [InlineData(0, 3, 350)]
    [InlineData(0, 4, 500)]
    public void ABrainEatenScoresByTheHumansPlayingWhenBotsAreOff(int bots, int humans, int points)
    {
        using (var run = new HostRun(""))
        {
            GameManager_ZombieBrawl game = Start(run, bots, humans);
            EventLog log = EventLog.Start();
            run.Until(() => false, 0.5f);
            int k = game.zombiesDone.IndexOf(true);
            GameObject brain = game.activeBrains[0];
            Feed(run, game, brain, k);
            Assert.Same(brain, game.zombies[k].GetComponent<ZombieEating>().eating);
            var eaten = log.Of<Game_DisableZombie>().Single();
            Assert.Equal((k, 0), (eaten.index, eaten.onlineIndex));
            Assert.Equal(points, game.scores[0]);
            Assert.Equal("+" + points, game.scoresText.popups.Last().text);
            run.AssertNoExceptions();
        }
    }

    // A zombie eats nothing while asleep, nor a second brain; the round ends as soon as all seven eat, before its time
    // limit.
    [Fact]
    public void AZombieEatsOnlyAwakeAndEmptyAndTheRoundEndsWhenAllSevenEat()
    {
        using (var run = new HostRun(""))
        {
            GameManager_ZombieBrawl game = Start(run, 2, 1);
            EventLog log = EventLog.Start();
            run.Until(() => false, 0.5f);
            int asleep = game.zombiesDone.IndexOf(false), awake = game.zombiesDone.IndexOf(true);
            Feed(run, game, game.activeBrains[0], asleep);
            Feed(run, game, game.activeBrains[1], awake);
            GameObject first = game.zombies[awake].GetComponent<ZombieEating>().eating;
            Assert.NotNull(first);
            Assert.Null(game.zombies[asleep].GetComponent<ZombieEating>().eating);
            Feed(run, game, game.activeBrains[0], awake);
            Assert.Same(first, game.zombies[awake].GetComponent<ZombieEating>().eating);
            Assert.Single(log.Of<Game_DisableZombie>());

            Assert.True(run.Until(() => game.numLoops == 5, 25f));
            run.Until(() => false, 0.1f);
            for (int k = 0; k < 7; k++)
                if (game.zombies[k].GetComponent<ZombieEating>().eating == null)
                {
                    Assert.False(PlayerManager.scoreConfirmations.ContainsKey(0));
                    Feed(run, game, game.activeBrains[0], k);
                }
            Assert.True(run.Until(() => PlayerManager.scoreConfirmations.ContainsKey(0), 2f));
            Assert.True(game.gameTime < game.timeLimit);
            Assert.Equal(new List<int> { 1000, 0, 0, 0 }, PlayerManager.scoreConfirmations[0]);
            run.AssertNoExceptions();
        }
    }
}
