using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PaperboyTests
{
    // From the start: the lobby picks Paperboy alone; once every seat has built the street from the server's seed the
    // round rides down it, seat 0 throwing left (punch) and right (kick) in turn and the bots when a doorstep comes into
    // reach. Each paper on a doorstep scores +50 for its thrower and each one on a car -50, the total kept between 0 and
    // 1000 as it goes; scores that arrive after the time limit are not counted.
    [Fact]
    public void ARoundOfPaperboyScoresItsDoorstepsLessItsCarsFromTheLobby()
    {
        using (var run = HostRun.Game("paperboy.txt"))
        {
            EventLog log = EventLog.Start();
            Assert.True(run.Until(() => HostRun.InScene("Paperboy") && GameManagerBase.instance.gameStarted, 60f));
            var game = (GameManager_Paperboy)GameManagerBase.instance;
            Assert.NotEqual(-1, game.seed);
            Assert.All(game.waitingForResponse, waiting => Assert.False(waiting));
            Assert.True(run.Until(() => game.gameTime > game.timeLimit, 60f));
            var counted = log.Of<Game_ScoreEvent>().ToList();
            var confirmed = run.UntilConfirmed("Paperboy");

            var throws = log.Of<Game_PaperboyThrow>().ToList();
            Assert.Contains(throws, t => t.onlineIndex == 0 && t.direction);
            Assert.Contains(throws, t => t.onlineIndex == 0 && !t.direction);
            Assert.Contains(counted, e => e.score == 50);
            for (int i = 0; i < 4; i++)
            {
                Assert.Contains(throws, t => t.onlineIndex == i);
                int total = 0;
                foreach (Game_ScoreEvent e in counted.Where(e => e.onlineIndex == i))
                    total = Mathf.Clamp(total + e.score, 0, 1000);
                Assert.Equal(total, confirmed[i]);
            }
            run.AssertNoExceptions();
        }
    }

    // Paperboy booted straight from the lobby's state, seat 0 and a bot, up to the built street.
    private static GameManager_Paperboy Street(HostRun run)
    {
        Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene") && !TransitionManager.instance.isLoadingLevel, 30f));
        INetworkedPlayerManager state = PlayerManager.instance.networkData.state;
        state.totalPlayers = 1;
        for (int i = 0; i < 4; i++)
        {
            PlayerManager.instance.players[i].isAI = i == 1;
            PlayerManager.instance.players[i].isEnabled = i < 2;
        }
        state.nextGame = 4;
        GamesManager.instance.LoadNextGame();
        Assert.True(run.Until(() => HostRun.InScene("Paperboy") && GameManagerBase.instance.gameStarted, 20f));
        return (GameManager_Paperboy)GameManagerBase.instance;
    }

    // Every peer builds the same street from the seed: two rows of 30 houses from spawnStart, the second turned to face
    // the first, each house 25-35 further than the last, dressed by the draws in the code's order (gap, colour, four
    // props, car chance and car).
    [Fact]
    public void TheStreetIsTheSeedsDrawsInTheCodesOrder()
    {
        using (var run = new HostRun(""))
        {
            GameManager_Paperboy game = Street(run);
            List<Paperboy_House> houses = Object.FindObjectsOfType<Paperboy_House>().Where(h => h.gameObject != game.housePrefab).ToList();
            Assert.Equal(60, houses.Count);
            var rng = new System.Random(game.seed);
            for (int row = 0; row < 2; row++)
            {
                float z = game.spawnStart.position.z;
                for (int i = 0; i < 30; i++)
                {
                    Paperboy_House house = houses[row * 30 + i];
                    if (i > 0) z += Mathf.Lerp(25f, 35f, (float)rng.NextDouble());
                    Assert.Equal(z, house.transform.position.z, 3);
                    Assert.Equal(row == 0 ? 1f : -1f, house.transform.forward.z, 3);
                    Assert.Equal(house.colours[rng.Next(0, 10)], house.wallRenderers[0].material.color);
                    foreach (GameObject prop in house.props) Assert.Equal(rng.Next(0, 2) == 1, prop.activeSelf);
                    bool parked = rng.NextDouble() < house.carChance;
                    int car = rng.Next(0, 6);
                    for (int c = 0; c < house.cars.Count; c++) Assert.Equal(parked && c == car, house.cars[c].activeSelf);
                }
            }
            run.AssertNoExceptions();
        }
    }

    // A paper that hits a parked car costs its thrower 50, once: it stops there.
    [Fact]
    public void APaperOnACarCosts50()
    {
        using (var run = new HostRun(""))
        {
            GameManager_Paperboy game = Street(run);
            GameObject car = Object.FindObjectsOfType<ProcessCollision>().First(c => c.id == "Car" && c.transform.root.gameObject != game.housePrefab).gameObject;
            float side = car.transform.position.x > 0f ? 1f : -1f;
            game.scores[0] = 100;
            BoltEntity paper = BoltNetwork.Instantiate(BoltPrefabs.Paperboy_Package, new Vector4Token(), car.transform.position - new Vector3(side * 3f, 0f, 0f), Quaternion.identity);
            paper.GetComponent<Owner>().index = 0;
            paper.GetComponent<Rigidbody>().isKinematic = false;
            paper.GetComponent<ConstantVelocity>().velocity = new Vector3(side * 25f, 0f, 0f);
            Assert.True(run.Until(() => game.scores[0] != 100, 1f));
            Assert.Equal(50, game.scores[0]);
            Assert.True(paper.GetComponent<ConstantVelocity>().disabled);
            Assert.False(run.Until(() => game.scores[0] != 50, 0.5f));
            run.AssertNoExceptions();
        }
    }
}
