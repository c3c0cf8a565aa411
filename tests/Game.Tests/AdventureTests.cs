using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class AdventureTests
{
    private static void CopyFolder(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
    }

    // From the start: the game setup picks Island cruise and seat 0 readies alone. On the island it walks over the gems,
    // the last of which spawns the gem trophy; it carries the trophy to the hall and drops it in the gem's slot, which
    // unlocks it in the profile with 1000 experience; the quit menu takes it back to the menu. A second run on that
    // profile starts with the gem trophy standing in the hall.
    [Fact]
    public void ATrophyPlacedInItsHallSlotStaysUnlockedForTheNextRun()
    {
        string script = InputScript.Read(HostRun.RepoFile("host", "adventure.txt"));
        string profile = Path.Combine(Path.GetTempPath(), "host-tests-" + System.Guid.NewGuid().ToString("N"));
        using (var run = new HostRun(script))
        {
            GameManager_Adventure game = run.Started<GameManager_Adventure>();
            Assert.False(StatsManager.instance.TrophyUnlock_Gem);
            Assert.Null(game.gemTrophy);
            Assert.Equal(0, SaveManager.instance.data.playerExp);

            Assert.True(run.Until(() => game.gemTrophy != null, 10f), "the gems were not all collected");
            Assert.True(run.Until(() => game.controllers[0].holdingObject == game.gemTrophy, 5f), "seat 0 did not pick the trophy up");
            Assert.True(run.Until(() => StatsManager.instance.TrophyUnlock_Gem, 10f), "the trophy was not placed");
            Assert.Equal(game.gemTrophyHallPos.transform.position, game.gemTrophy.transform.position);
            Assert.Equal(1000, SaveManager.instance.data.playerExp);
            Assert.Equal(1, PlayerPrefs.GetInt("Stat_TrophyUnlock_Gem", 0));
            Assert.False(StatsManager.instance.TrophyUnlock_Chicken);

            Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene"), 10f), "the quit menu did not leave");
            run.AssertNoExceptions();
            CopyFolder(run.DataFolder, profile);
        }

        using (var run = new HostRun(script, dataFolder: profile))
        {
            GameManager_Adventure game = run.Started<GameManager_Adventure>();
            Assert.True(StatsManager.instance.TrophyUnlock_Gem);
            Assert.NotNull(game.gemTrophy);
            Assert.Equal(game.gemTrophyHallPos.transform.position, game.gemTrophy.transform.position);
            Assert.Null(game.chickenTrophy);
            Assert.Equal(1000, SaveManager.instance.data.playerExp);
            run.AssertNoExceptions();
        }
    }

    // From the lobby, seat 0 alone on the island (the setup's Island cruise loads it the same way).
    private static GameManager_Adventure Island(HostRun run)
    {
        Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene") && !TransitionManager.instance.isLoadingLevel, 30f));
        PlayerManager.instance.networkData.state.totalPlayers = 1;
        for (int i = 0; i < 4; i++)
        {
            PlayerManager.instance.players[i].isAI = false;
            PlayerManager.instance.players[i].isEnabled = i == 0;
        }
        GamesManager.instance.LoadAdventure();
        return run.Started<GameManager_Adventure>();
    }

    private static void Press(HostRun run, string button)
    {
        Rewired.Player pad = Rewired.ReInput.players.GetPlayer(0);
        pad.SetButton(button, true);
        run.Until(() => false, 0.05f);
        pad.SetButton(button, false);
        run.Until(() => false, 0.05f);
    }

    private static T Scene<T>(string name) where T : Component
    {
        return Object.FindObjectsOfType<T>().First(c => c.name == name);
    }

    // The coop's challenge: its trophy spawns (once) on the server when exactly five chickens are in the coop, not four.
    [Fact]
    public void FiveChickensInTheCoopSpawnTheChickenTrophy()
    {
        using (var run = new HostRun(""))
        {
            GameManager_Adventure game = Island(run);
            Chicken[] chickens = Object.FindObjectsOfType<Chicken>();
            Vector3 coop = game.chickenCoop.transform.position;
            for (int i = 0; i < 4; i++) chickens[i].transform.position = coop + new Vector3(i - 1.5f, 0f, -1f);
            run.Until(() => false, 1f);
            Assert.Null(game.chickenTrophy);
            chickens[4].transform.position = coop + new Vector3(0f, 0f, 1f);
            Assert.True(run.Until(() => game.chickenTrophy != null, 1f));
            Assert.Equal("Chicken", game.chickenTrophy.GetComponent<Trophy>().trophyName);
            Assert.True(Vector3.Distance(game.chickenTrophySpawn.position, game.chickenTrophy.transform.position) < 0.5f);
            run.Until(() => false, 0.5f);
            Assert.Single(Object.FindObjectsOfType<Trophy>(), t => t.trophyName == "Chicken");
            Assert.False(StatsManager.instance.TrophyUnlock_Chicken);
            run.AssertNoExceptions();
        }
    }

    // The pizza dropped in the whale's mouth is eaten: the pizza trophy spawns and the server sends the whale's start, 10
    // s on, to everyone; the whale's platform comes on and stays at its first waypoint until then, then moves between
    // its waypoints by the time since (halfway at 2.5 s of its 5 s leg).
    [Fact]
    public void ThePizzaFedToTheWhaleSpawnsItsTrophyAndStartsThePlatform()
    {
        using (var run = new HostRun(""))
        {
            GameManager_Adventure game = Island(run);
            GameObject pizza = Scene<ProcessTrigger>("Pizza").gameObject;
            PlatformMovement platform = game.whalePlatform;
            Vector3 start = platform.waypoints[0].transform.position, end = platform.waypoints[1].transform.position;
            Assert.False(platform.gameObject.activeSelf);
            pizza.transform.position = game.whalePizza.transform.position;
            Assert.True(run.Until(() => game.pizzaTrophy != null, 1f));
            float fed = BoltNetwork.serverTime;
            Assert.True(pizza == null);
            Assert.True(run.Until(() => platform.gameObject.activeSelf, 0.5f));
            Assert.InRange(platform.serverTimeOffset - fed, 9.8f, 10.1f);

            run.Until(() => BoltNetwork.serverTime > platform.serverTimeOffset - 1f, 12f);
            Assert.Equal(start, platform.transform.position);
            run.Until(() => BoltNetwork.serverTime >= platform.serverTimeOffset + 2.5f, 12f);
            Assert.True(Vector3.Distance(Vector3.Lerp(start, end, 0.5f), platform.transform.position) < 0.3f, platform.transform.position.ToString());
            run.AssertNoExceptions();
        }
    }

    // Seat 0 kicks (Y) beside the car and drives it. The car trophy spawns once the driven car has been through all nine
    // goals. The race: each checkpoint in turn adds 15 s and shows the next, the server sending the frame the time runs
    // out at; through the last one the race is won and its trophy spawns.
    [Fact]
    public void TheDrivenCarHitsTheGoalsAndWinsTheRace()
    {
        using (var run = new HostRun(""))
        {
            GameManager_Adventure game = Island(run);
            GooberCarController car = Object.FindObjectsOfType<GooberCarController>().Single();
            NetworkedGooberAdventureController goober = game.controllers[0];
            goober.transform.position = car.transform.position + new Vector3(0f, -0.55f, -2.2f);
            run.Until(() => false, 0.2f);
            Press(run, "Y");
            Assert.True(run.Until(() => car.driver == 0, 1f), "seat 0 did not get in");
            Assert.Same(car.gameObject, goober.driving);

            for (int i = 0; i < 9; i++)
            {
                Assert.Null(game.carTrophy);
                car.transform.position = Scene<ProcessTrigger>("CarGoal_" + i).transform.position;
                Assert.True(run.Until(() => game.cargoals[i], 1f), "goal " + i);
            }
            Assert.True(run.Until(() => game.carTrophy != null, 1f));

            for (int i = 0; i < 3; i++)
            {
                Assert.True(game.raceTriggers[i].activeSelf, "checkpoint " + i);
                int frame = BoltNetwork.serverFrame;
                car.transform.position = game.raceTriggers[i].transform.position;
                if (i < 2)
                {
                    Assert.True(run.Until(() => game.raceTriggers[i + 1].activeSelf, 1f));
                    Assert.InRange(game.raceTimer, 14f, 30f);
                    Assert.InRange(game.raceExpireFrame - frame, (int)(60f * game.raceTimer), (int)(60f * game.raceTimer) + 120);
                }
                else
                {
                    Assert.True(run.Until(() => game.wonRace, 1f));
                }
                Assert.False(game.raceTriggers[i].activeSelf);
            }
            Assert.True(run.Until(() => game.raceTrophy != null, 1f));
            run.AssertNoExceptions();
        }
    }
}
