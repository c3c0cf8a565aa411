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
    private static GameManager_Adventure Island(HostRun run, int seats = 1)
    {
        Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene") && !TransitionManager.instance.isLoadingLevel, 30f));
        PlayerManager.instance.networkData.state.totalPlayers = seats;
        for (int i = 0; i < 4; i++)
        {
            PlayerManager.instance.players[i].isAI = false;
            PlayerManager.instance.players[i].isEnabled = i < seats;
        }
        GamesManager.instance.LoadAdventure();
        return run.Started<GameManager_Adventure>();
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

    // The whale opens its mouth while someone is in front of it. A bomb dropped in its mouth is only destroyed. The
    // pizza dropped there is eaten: the pizza trophy spawns and the server sends the whale's start, 10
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
            game.controllers[0].transform.position = game.whaleTrigger.transform.position - new Vector3(0f, 1f, 0f);
            Assert.True(run.Until(() => game.whale.GetBool("Open"), 0.5f), "the whale stays shut");
            game.controllers[0].transform.position = game.spawns[0].position;
            Assert.True(run.Until(() => !game.whale.GetBool("Open"), 0.5f), "the whale stays open");
            HoldableBomb bomb = Object.FindObjectsOfType<HoldableBomb>().Single();
            bomb.transform.position = game.whalePizza.transform.position;
            Assert.True(run.Until(() => bomb == null, 1f), "the whale left the bomb");
            run.Until(() => false, 0.2f);
            Assert.Null(game.pizzaTrophy);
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

    // Seat 0 stands beside the car and kicks (Y): it gets in.
    private static GooberCarController Drive(HostRun run, GameManager_Adventure game)
    {
        GooberCarController car = Object.FindObjectsOfType<GooberCarController>().Single();
        game.controllers[0].transform.position = car.transform.position + new Vector3(0f, -0.55f, -2.2f);
        run.Until(() => false, 0.2f);
        run.Press("Y");
        Assert.True(run.Until(() => car.driver == 0, 1f), "seat 0 did not get in");
        return car;
    }

    // Seat 0 kicks (Y) beside the car and drives it. The car trophy spawns once the driven car has been through all nine
    // goals. The race: each checkpoint in turn adds 15 s and shows the next, the server sending the frame the time runs
    // out at, which the race timer counts down to; when it runs out the race is back at its first checkpoint; through
    // the last one in time the race is won and its trophy spawns.
    [Fact]
    public void TheDrivenCarHitsTheGoalsAndWinsTheRace()
    {
        using (var run = new HostRun(""))
        {
            GameManager_Adventure game = Island(run);
            GooberCarController car = Drive(run, game);
            Assert.Same(car.gameObject, game.controllers[0].driving);
            for (int i = 0; i < 9; i++)
            {
                Assert.Null(game.carTrophy);
                car.transform.position = Scene<ProcessTrigger>("CarGoal_" + i).transform.position;
                Assert.True(run.Until(() => game.cargoals[i], 1f), "goal " + i);
            }
            Assert.True(run.Until(() => game.carTrophy != null, 1f));

            // The first checkpoint alone, then the time runs out: the race is back at its first checkpoint.
            car.transform.position = game.raceTriggers[0].transform.position;
            Assert.True(run.Until(() => game.raceTriggers[1].activeSelf, 1f));
            run.Until(() => false, 0.1f);
            Assert.True(game.raceTimerUI.gameObject.activeSelf);
            Assert.InRange(float.Parse(game.raceTimerUI.text, System.Globalization.CultureInfo.InvariantCulture), 14f, 15f);
            car.transform.position = car.transform.position + new Vector3(0f, 0f, 6f);
            Assert.True(run.Until(() => game.raceTriggers[0].activeSelf && !game.raceTriggers[1].activeSelf, 16f));
            Assert.True(run.Until(() => !game.raceTimerUI.gameObject.activeSelf, 0.2f), game.raceTimerUI.text);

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

    // The ghost house: while someone is in it the server sends waves of 1, 3, 5, 8, 10 and 13 ghosts, each when the last
    // is gone, then all its spawns but one as ghosts and the boss; once those are gone the bomb trophy spawns. Leaving
    // starts the waves over, and the ghosts left go 4 s after the house is empty.
    [Fact]
    public void TheGhostWavesEndInTheBombTrophy()
    {
        using (var run = new HostRun(""))
        {
            GameManager_Adventure game = Island(run);
            NetworkedGooberAdventureController goober = game.controllers[0];
            Vector3 house = game.ghostTrigger.transform.position + new Vector3(3f, -1f, 4f);
            goober.transform.position = house;
            Assert.True(run.Until(() => game.ghosts.Count == 1, 1f));
            BoltNetwork.Destroy(game.ghosts[0].gameObject);
            Assert.True(run.Until(() => game.ghosts.Count == 3, 1f));
            goober.transform.position = game.spawns[0].position;
            run.Until(() => false, 3.5f);
            Assert.Equal(3, game.ghosts.Count(g => g != null));
            Assert.True(run.Until(() => game.ghosts.Count == 0, 5f));

            goober.transform.position = house;
            foreach (int wave in new[] { 1, 3, 5, 8, 10, 13, 14 })
            {
                Assert.True(run.Until(() => game.ghosts.Count == wave, 1f), "wave of " + wave);
                Assert.Null(game.bombTrophy);
                Assert.Equal(wave == 14 ? 1 : 0, game.ghosts.Count(g => g.name.StartsWith("Boss")));
                foreach (GhostBehaviour ghost in game.ghosts.ToList()) BoltNetwork.Destroy(ghost.gameObject);
            }
            Assert.True(run.Until(() => game.bombTrophy != null, 1f));
            Assert.Equal("Bomb", game.bombTrophy.GetComponent<Trophy>().trophyName);
            run.AssertNoExceptions();
        }
    }

    // Seat 0 picks up the sword (B) and swings it (X) in the ghost house: a calm ghost that meets the blade mid-swing is
    // gone; an angry one stays, and its touch kills the goober.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ASwungSwordDestroysACalmGhost(bool angry)
    {
        using (var run = new HostRun(""))
        {
            GameManager_Adventure game = Island(run);
            NetworkedGooberAdventureController goober = game.controllers[0];
            HoldableSword sword = Object.FindObjectsOfType<HoldableSword>().Single(s => s.type == WeaponType.MASTER_SWORD);
            goober.transform.position = sword.transform.position + new Vector3(0f, -0.3f, -1f);
            run.Until(() => false, 0.2f);
            run.Press("B");
            Assert.True(run.Until(() => sword.holder == goober.gameObject, 1f), "seat 0 did not take the sword");
            goober.transform.position = game.ghostTrigger.transform.position + new Vector3(0f, -1f, -4f);
            Assert.True(run.Until(() => game.ghosts.Count == 1, 1f));
            GhostBehaviour ghost = game.ghosts[0];
            ghost.transform.position = goober.transform.position + new Vector3(0f, 0f, 12f);
            run.Press("X");
            Assert.True(run.Until(() => goober.swingStateMonitor.isInState, 0.5f), "no swing");
            ghost.localIsAngry = angry;
            ghost.transform.position = sword.GetComponentInChildren<ProcessTrigger>().transform.position;
            run.Until(() => false, 0.2f);
            Assert.Equal(!angry, ghost == null);
            if (angry)
            {
                Assert.True(run.Until(() => goober.dead, 1f));
            }
            run.AssertNoExceptions();
        }
    }

    // While someone is on the mountain, the server drops a rock every 2 to 3 s somewhere on the line between its two
    // spawns, 1 to 3 times its size; a rock that hits a goober knocks it down.
    [Fact]
    public void RocksFallOnTheMountainAndKnockGoobersDown()
    {
        using (var run = new HostRun(""))
        {
            GameManager_Adventure game = Island(run);
            NetworkedGooberAdventureController goober = game.controllers[0];
            run.Until(() => false, 3f);
            Assert.Empty(Object.FindObjectsOfType<Collectable>());
            goober.transform.position = game.mountainRocks.transform.position - new Vector3(0f, 1f, 0f);
            Assert.True(run.Until(() => Object.FindObjectsOfType<Collectable>().Length == 1, 3.1f));
            Transform rock = Object.FindObjectsOfType<Collectable>()[0].transform;
            Vector3 a = game.rockSpawnPos.position, b = game.rockSpawnPos2.position;
            Assert.True(Vector3.Distance(rock.position, a) + Vector3.Distance(rock.position, b) < Vector3.Distance(a, b) + 0.5f, rock.position.ToString());
            Assert.InRange(rock.localScale.x, 1f, 3f);
            Assert.True(run.Until(() => Object.FindObjectsOfType<Collectable>().Length == 2, 3.1f));

            rock.position = goober.transform.position + new Vector3(0f, 3f, 0f);
            rock.GetComponent<Rigidbody>().velocity = new Vector3(0f, -5f, 0f);
            Assert.True(run.Until(() => goober.ragdolling, 1f), "the rock knocked nobody down");
            run.AssertNoExceptions();
        }
    }

    // A trophy in another trophy's slot stays as it is; in its own it is pinned there and unlocked, with 1000 experience
    // the first time only.
    [Fact]
    public void OnlyItsOwnSlotUnlocksATrophyAndOnlyOnceGivesExperience()
    {
        using (var run = new HostRun(""))
        {
            GameManager_Adventure game = Island(run);
            Trophy maze = Object.FindObjectsOfType<Trophy>().Single(t => t.trophyName == "Maze");
            maze.transform.position = game.arenaTrophyHallPos.transform.position + new Vector3(0f, 0.3f, 0f);
            run.Until(() => false, 0.5f);
            Assert.False(StatsManager.instance.TrophyUnlock_Maze || StatsManager.instance.TrophyUnlock_Arena);
            Assert.Equal(0, SaveManager.instance.data.playerExp);

            maze.transform.position = game.mazeTrophyHallPos.transform.position + new Vector3(0.5f, 0.3f, 0.5f);
            Assert.True(run.Until(() => StatsManager.instance.TrophyUnlock_Maze, 0.5f));
            run.Until(() => false, 0.1f);
            Assert.Equal(game.mazeTrophyHallPos.transform.position, maze.transform.position);
            Assert.Equal(1000, SaveManager.instance.data.playerExp);
            maze.transform.position = game.mazeTrophyHallPos.transform.position + new Vector3(0f, 0f, 5f);
            run.Until(() => false, 0.3f);
            maze.transform.position = game.mazeTrophyHallPos.transform.position;
            run.Until(() => false, 0.3f);
            Assert.Equal(1000, SaveManager.instance.data.playerExp);
            Assert.False(StatsManager.instance.UnlockedAllTrophies());
            run.AssertNoExceptions();
        }
    }

    // The "RespawnTrophy" volume puts a fallen trophy back: an unlocked one in its hall slot, a locked one at its zone
    // spawn; a chicken that falls there is gone.
    [Fact]
    public void AFallenTrophyReturnsToItsSlotOrSpawnAndAFallenChickenIsGone()
    {
        using (var run = new HostRun(""))
        {
            GameManager_Adventure game = Island(run);
            Trophy maze = Object.FindObjectsOfType<Trophy>().Single(t => t.trophyName == "Maze");
            Trophy arena = Object.FindObjectsOfType<Trophy>().Single(t => t.trophyName == "Arena");
            maze.transform.position = game.mazeTrophyHallPos.transform.position;
            Assert.True(run.Until(() => StatsManager.instance.TrophyUnlock_Maze, 0.5f));
            Chicken chicken = Object.FindObjectsOfType<Chicken>()[0];
            Vector3 below = Scene<ProcessTrigger>("RespawnTrophy").transform.position;
            maze.transform.position = below;
            arena.transform.position = below + new Vector3(3f, 0f, 0f);
            chicken.transform.position = below + new Vector3(6f, 0f, 0f);
            run.Until(() => false, 0.2f);
            Assert.True(Vector3.Distance(game.mazeTrophyHallPos.transform.position, maze.transform.position) < 0.5f, maze.transform.position.ToString());
            Assert.True(Vector3.Distance(game.arenaTrophySpawn.position, arena.transform.position) < 0.5f, arena.transform.position.ToString());
            Assert.True(chicken == null);
            run.AssertNoExceptions();
        }
    }

    // Touching a checkpoint moves seat 0's spawn there; falling into the "Respawn" volume kills it, and once it has
    // dissolved 4 s it comes back 1 above that spawn.
    [Fact]
    public void AFallKillsAndRespawnsAtTheLastCheckpoint()
    {
        using (var run = new HostRun(""))
        {
            GameManager_Adventure game = Island(run);
            NetworkedGooberAdventureController goober = game.controllers[0];
            Transform checkpoint = Scene<ProcessTrigger>("Checkpoint").transform;
            goober.transform.position = checkpoint.position - new Vector3(0f, 1f, 0f);
            Assert.True(run.Until(() => game.spawns[0].position == checkpoint.position, 0.5f));
            goober.transform.position = Scene<ProcessTrigger>("Respawn").transform.position;
            Assert.True(run.Until(() => goober.dead, 0.5f));
            run.Until(() => false, 3.5f);
            Assert.True(goober.dead);
            Assert.True(run.Until(() => !goober.dead, 3f));
            Assert.True(Vector3.Distance(checkpoint.position + Vector3.up, goober.transform.position) < 1.5f, goober.transform.position.ToString());
            run.AssertNoExceptions();
        }
    }

    // On the ice a goober is slower to start and stop and faster at the top (decel 2, accel 35, top speed 12); off it,
    // back to 10, 80 and 10.
    [Fact]
    public void TheIceChangesHowAGooberMovesWhileItIsOnIt()
    {
        using (var run = new HostRun(""))
        {
            GameManager_Adventure game = Island(run);
            NetworkedGooberAdventureController goober = game.controllers[0];
            Assert.Equal((10f, 80f, 10f), (goober.decel, goober.accel, goober.maxSpeed));
            goober.transform.position = Scene<ProcessTrigger>("IceVolume").transform.position - new Vector3(0f, 1f, 0f);
            Assert.True(run.Until(() => goober.maxSpeed == 12f, 0.5f));
            Assert.Equal((2f, 35f), (goober.decel, goober.accel));
            goober.transform.position = game.spawns[0].position;
            Assert.True(run.Until(() => goober.maxSpeed == 10f, 0.5f));
            Assert.Equal((10f, 80f), (goober.decel, goober.accel));
            run.AssertNoExceptions();
        }
    }

    // Walking into the switch turns it seat 0's colour and opens its gate, once.
    [Fact]
    public void TheSwitchTakesTheColourOfWhoeverHitsItAndOpensItsGate()
    {
        using (var run = new HostRun(""))
        {
            GameManager_Adventure game = Island(run);
            NetworkedGooberAdventureController goober = game.controllers[0];
            Switch lever = Object.FindObjectsOfType<Switch>().Single();
            goober.transform.position = lever.transform.position + new Vector3(0f, -0.5f, -3f);
            Rewired.ReInput.players.GetPlayer(0).SetAxis("Left Stick Y", 0.7f);
            Assert.True(run.Until(() => lever.activated, 2f), "seat 0 did not reach the switch");
            Rewired.ReInput.players.GetPlayer(0).SetAxis("Left Stick Y", 0f);
            Assert.Equal(0, lever.activatedBy);
            Assert.Equal(PlayerManager.instance.players[0].playerColor, lever.GetComponent<Renderer>().material.color);
            Assert.False(lever.toggleObjects[0].activeSelf);
            run.AssertNoExceptions();
        }
    }

    // Seat 0 picks up the bomb (B), which lights its fuse, carries it to the rock and drops it (B): 1 s after the pickup
    // it explodes, knocking down the goober within its blast and breaking the rock.
    [Fact]
    public void TheBombExplodesAfterItsFuseKnockingDownAndBreakingRocks()
    {
        using (var run = new HostRun(""))
        {
            GameManager_Adventure game = Island(run);
            NetworkedGooberAdventureController goober = game.controllers[0];
            HoldableBomb bomb = Object.FindObjectsOfType<HoldableBomb>().Single();
            StringID rock = Object.FindObjectsOfType<StringID>().Single(r => r.id == "DestructableRock");
            goober.transform.position = bomb.transform.position + new Vector3(0f, -0.3f, -1f);
            run.Until(() => false, 0.2f);
            Assert.False(bomb.hasBeenPickedUp);
            run.Press("B");
            Assert.True(bomb.holder == goober.gameObject && bomb.hasBeenPickedUp, "seat 0 did not take the bomb");
            goober.transform.position = rock.transform.position + new Vector3(0f, -1f, -2f);
            run.Until(() => false, 0.2f);
            run.Press("B");
            Assert.Null(bomb.holder);
            run.Until(() => false, 0.3f);
            Assert.False(bomb.exploded);
            Assert.False(goober.ragdolling);
            Assert.True(run.Until(() => bomb == null, 0.5f), "the fuse did not run out");
            Assert.True(rock == null, "the rock stands");
            Assert.True(run.Until(() => goober.ragdolling, 0.5f), "the blast knocked nobody down");
            run.AssertNoExceptions();
        }
    }

    // The sword measures its own speed as it is carried; dropped into the sea below y -23 it is gone after 5 s there.
    [Fact]
    public void ACarriedSwordHasTheSpeedItIsCarriedAtAndOneLostInTheSeaIsGone()
    {
        using (var run = new HostRun(""))
        {
            GameManager_Adventure game = Island(run);
            NetworkedGooberAdventureController goober = game.controllers[0];
            HoldableSword sword = Object.FindObjectsOfType<HoldableSword>().Single(s => s.type == WeaponType.MASTER_SWORD);
            goober.transform.position = sword.transform.position + new Vector3(0f, -0.3f, -1f);
            run.Until(() => false, 0.2f);
            run.Press("B");
            Assert.Same(goober.gameObject, sword.holder);
            goober.transform.position = new Vector3(20f, 0f, 20f);
            goober.transform.rotation = Quaternion.identity;
            Rewired.ReInput.players.GetPlayer(0).SetAxis("Left Stick Y", 0.7f);
            run.Until(() => false, 0.5f);
            Assert.InRange(sword.velocity.z, goober.maxSpeed * 0.6f, goober.maxSpeed * 1.1f);
            Rewired.ReInput.players.GetPlayer(0).SetAxis("Left Stick Y", 0f);
            run.Press("B");
            Assert.Null(sword.holder);

            sword.transform.position = new Vector3(20f, -24f, 20f);
            run.Until(() => false, 4.5f);
            Assert.False(sword == null);
            Assert.True(run.Until(() => sword == null, 1f));
            run.AssertNoExceptions();
        }
    }

    // The house's voice: the server's first line comes once its 30 s have run from the start, to everyone
    // (Adventure_HouseVoice), when a goober walks into the house; then at most one every 20 s.
    [Fact]
    public void TheHouseSpeaksAfter30sAndThenAtMostEvery20s()
    {
        using (var run = new HostRun(""))
        {
            EventLog log = EventLog.Start();
            GameManager_Adventure game = Island(run);
            NetworkedGooberAdventureController goober = game.controllers[0];
            Vector3 house = Scene<ProcessTrigger>("HouseVoice").transform.position - new Vector3(0f, 1f, 0f);
            System.Action visit = () =>
            {
                goober.transform.position = house;
                run.Until(() => false, 0.2f);
                goober.transform.position = game.spawns[0].position;
                run.Until(() => false, 0.2f);
            };
            visit();
            Assert.Empty(log.Of<Adventure_HouseVoice>());
            Assert.True(run.Until(() => game.houseVoiceTimer <= 0f, 31f));
            visit();
            Adventure_HouseVoice line = log.Of<Adventure_HouseVoice>().Single();
            Assert.InRange(line.sfx, 0, AudioManager.instance.houseVoice.Count - 1);
            run.Until(() => false, 15f);
            visit();
            Assert.Single(log.Of<Adventure_HouseVoice>());
            run.Until(() => false, 5f);
            visit();
            Assert.Equal(2, log.Of<Adventure_HouseVoice>().Count());
            run.AssertNoExceptions();
        }
    }

    // A goober near the disappearing blocks switches them on; the block it stands on crumbles a step every 0.5 s (the
    // server's CrumblingTiles_TileEvent) and is gone after the third. Game_ResetDisappearingBlocks puts them back.
    [Fact]
    public void ABlockStoodOnCrumblesAwayUntilTheBlocksAreReset()
    {
        using (var run = new HostRun(""))
        {
            EventLog log = EventLog.Start();
            GameManager_Adventure game = Island(run);
            NetworkedGooberAdventureController goober = game.controllers[0];
            DisappearingBlock block = game.disappearingBlocks[1];
            Assert.All(game.disappearingBlocks, b => Assert.False(b.enabled));
            goober.transform.position = block.transform.position + new Vector3(0f, 0.6f, 0f);
            Assert.True(run.Until(() => block.activated, 0.5f));
            Assert.All(game.disappearingBlocks, b => Assert.True(b.enabled));
            Assert.True(run.Until(() => !block.gameObject.activeSelf, 2f));
            Assert.Equal(new[] { 1, 2, 3 }, log.Of<CrumblingTiles_TileEvent>().Where(e => e.index == 1).Select(e => e.numSteps));
            Assert.True(game.disappearingBlocks[0].gameObject.activeSelf);

            Game_ResetDisappearingBlocks.Create().Send();
            Assert.True(run.Until(() => block.gameObject.activeSelf, 0.5f));
            Assert.Equal(0, block.count);
            run.AssertNoExceptions();
        }
    }

    // Seat 0's steps pick the music: at the start only the house's track is heard; in a zone's music trigger its track
    // fades in as the others fade out. Stepping on into another zone (the mountain), or back into the house, before
    // that fade is done, leaves the new zone's track alone heard, at full volume.
    [Theory]
    [InlineData(2, 2)]
    [InlineData(2, 3)]
    [InlineData(2, 0)]
    public void TheMusicFollowsSeat0FromZoneToZone(int zone, int next)
    {
        using (var run = new HostRun(""))
        {
            GameManager_Adventure game = Island(run);
            float full = AudioManager.instance.gameMusicVolume * AudioManager.instance.gameMusicVolumeScale;
            Assert.Equal(full, game.houseMusic.source.volume);
            Assert.All(Enumerable.Range(1, 9), i => Assert.Equal(0f, game.GetMusicTrack(i).source.volume));
            game.controllers[0].transform.position = Scene<ProcessTrigger>("Music_" + zone).transform.position - new Vector3(0f, 1f, 0f);
            if (next != zone)
            {
                Assert.True(run.Until(() => game.GetMusicTrack(zone).source.volume > 0f, 1f));
                Assert.True(game.GetMusicTrack(zone).source.volume < full);
                game.controllers[0].transform.position = Scene<ProcessTrigger>("Music_" + next).transform.position - new Vector3(0f, 1f, 0f);
                run.Until(() => false, 1f);
            }
            Assert.True(run.Until(() => game.currentMusic == next, 2f), "the fade to track " + next + " never ended");
            Assert.Equal(full, game.GetMusicTrack(next).source.volume);
            Assert.All(Enumerable.Range(0, 10).Where(i => i != next), i => Assert.Equal(0f, game.GetMusicTrack(i).source.volume));
            run.AssertNoExceptions();
        }
    }

    // Seat 1 swings the hammer (X) and its head meets seat 0: seat 0 is knocked down, or killed inside the arena's
    // killzone.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AHammerSwungAtAGooberKnocksItDownOrKillsItInTheArena(bool arena)
    {
        using (var run = new HostRun(""))
        {
            GameManager_Adventure game = Island(run, 2);
            NetworkedGooberAdventureController target = game.controllers[0], swinger = game.controllers[1];
            HoldableSword hammer = Object.FindObjectsOfType<HoldableSword>().Single(s => s.type == WeaponType.HAMMER);
            swinger.transform.position = hammer.transform.position + new Vector3(0f, -0.3f, -1f);
            run.Until(() => false, 0.2f);
            run.Press("B", 1);
            Assert.True(run.Until(() => hammer.holder == swinger.gameObject, 1f), "seat 1 did not take the hammer");
            Vector3 spot = arena ? game.arenaKillzones[0].transform.position - new Vector3(0f, 1f, 0f) : new Vector3(-10f, 0f, 30f);
            swinger.transform.position = spot + new Vector3(-2f, 0f, -4f);
            target.transform.position = spot;
            run.Until(() => false, 0.3f);
            run.Press("X", 1);
            Assert.True(run.Until(() => swinger.swingStateMonitor.isInState, 0.5f), "no swing");
            target.transform.position = hammer.GetComponentInChildren<ProcessTrigger>().transform.position - new Vector3(0f, 0.9f, 0f);
            Assert.True(run.Until(() => target.ragdolling || target.dead, 0.5f), "the hammer hit nobody");
            Assert.Equal(arena, target.dead);
            Assert.False(swinger.ragdolling || swinger.dead);
            run.AssertNoExceptions();
        }
    }

    // A car that runs into a goober faster than about 3.2 a second (speed squared over 10) knocks it down; a slower one
    // only pushes.
    [Theory]
    [InlineData(8f, true)]
    [InlineData(2f, false)]
    public void AFastCarKnocksAGooberDown(float speed, bool knocked)
    {
        using (var run = new HostRun(""))
        {
            GameManager_Adventure game = Island(run);
            NetworkedGooberAdventureController goober = game.controllers[0];
            Rigidbody car = Object.FindObjectsOfType<GooberCarController>().Single().GetComponent<Rigidbody>();
            goober.transform.position = car.position + new Vector3(0f, -0.55f, 4f);
            float start = goober.transform.position.z;
            bool hit = run.Until(() =>
            {
                car.velocity = new Vector3(0f, car.velocity.y, speed);
                return goober.ragdolling;
            }, 3f);
            Assert.Equal(knocked, hit);
            if (!knocked) Assert.True(goober.transform.position.z > start + 1f, "the car did not reach the goober");
            run.AssertNoExceptions();
        }
    }

    // Every challenge done and every trophy placed: with the twelfth unlock the Completed trophy spawns, the profile
    // saves that all are unlocked, and the twelve unlocks' 12000 experience are two levels and 2000.
    [Fact]
    public void AllTwelveTrophiesInTheHallSpawnTheCompletedTrophy()
    {
        using (var run = new HostRun(""))
        {
            GameManager_Adventure game = Island(run);
            NetworkedGooberAdventureController goober = game.controllers[0];
            foreach (Transform gem in game.gemSpawns)
            {
                goober.transform.position = gem.position - new Vector3(0f, 0.8f, 0f);
                run.Until(() => false, 0.15f);
            }
            Chicken[] chickens = Object.FindObjectsOfType<Chicken>();
            for (int i = 0; i < 5; i++) chickens[i].transform.position = game.chickenCoop.transform.position + new Vector3(i - 2f, 0f, 0f);
            Scene<ProcessTrigger>("Pizza").transform.position = game.whalePizza.transform.position;
            goober.transform.position = game.ghostTrigger.transform.position + new Vector3(3f, -1f, 4f);
            foreach (int wave in new[] { 1, 3, 5, 8, 10, 13, 14 })
            {
                Assert.True(run.Until(() => game.ghosts.Count == wave, 1f), "wave of " + wave);
                foreach (GhostBehaviour ghost in game.ghosts.ToList()) BoltNetwork.Destroy(ghost.gameObject);
            }
            Assert.True(run.Until(() => game.bombTrophy != null, 1f));
            Assert.True(run.Until(() => !goober.Immobilized(), 10f));
            GooberCarController car = Drive(run, game);
            for (int i = 0; i < 9; i++)
            {
                car.transform.position = Scene<ProcessTrigger>("CarGoal_" + i).transform.position;
                run.Until(() => false, 0.1f);
            }
            foreach (GameObject checkpoint in game.raceTriggers)
            {
                car.transform.position = checkpoint.transform.position;
                run.Until(() => false, 0.1f);
            }
            Assert.True(run.Until(() => game.raceTrophy != null && game.carTrophy != null, 1f));
            Assert.True(game.gemTrophy != null && game.chickenTrophy != null && game.pizzaTrophy != null);

            foreach (string name in AdventureScene.Trophies)
            {
                Assert.Null(game.gooberFaceTrophy);
                Assert.False(StatsManager.instance.TrophyUnlock_All);
                Trophy trophy = Object.FindObjectsOfType<Trophy>().Single(t => t.trophyName == name);
                var slot = (GameObject)typeof(GameManager_Adventure).GetField(name.ToLower() + "TrophyHallPos").GetValue(game);
                trophy.transform.position = slot.transform.position + new Vector3(0f, 0.3f, 0f);
                Assert.True(run.Until(() => (bool)typeof(StatsManager).GetField("TrophyUnlock_" + name).GetValue(StatsManager.instance), 0.5f), name);
            }
            Assert.True(run.Until(() => game.gooberFaceTrophy != null, 0.5f));
            Assert.Equal("Completed", game.gooberFaceTrophy.GetComponent<Trophy>().trophyName);
            Assert.True(StatsManager.instance.TrophyUnlock_All);
            Assert.Equal(1, PlayerPrefs.GetInt("Stat_TrophyUnlock_All", 0));
            Assert.Equal((2, 2000), (SaveManager.instance.data.playerLevel, SaveManager.instance.data.playerExp));
            run.AssertNoExceptions();
        }
    }
}
