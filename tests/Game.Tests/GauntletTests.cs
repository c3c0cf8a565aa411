using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class GauntletTests
{
    // From the start: the game setup picks Party, seat 0 readies alone and runs the course of 5 rooms from the server's
    // seed, holding forward and jumping. The first goober on the finish tile is the winner: its seat alone is done, its
    // name shows, the profile gains 5 rooms x 100 experience, and A leaves for the menu.
    [Fact]
    public void TheFinisherOfTheCourseIsTheWinnerAndGainsItsExperienceFromTheStart()
    {
        using (var run = new HostRun(InputScript.Read(HostRun.RepoFile("host", "gauntlet.txt"))))
        {
            Assert.True(run.Until(() => HostRun.InScene("Gauntlet"), 40f));
            var game = (GameManager_Gauntlet)GameManagerBase.instance;
            Assert.Equal(0, SaveManager.instance.data.playerExp);
            Assert.True(run.Until(() => game.movedWinner, 120f), "nobody finished");
            Assert.Equal(5, game.numRooms);
            Assert.Equal(new[] { true, false, false, false }, game.playerDone);
            Assert.Equal(0, game.GetWinner());
            Assert.Equal(PlayerManager.instance.players[0].playerName, game.winnerText.text);
            Assert.Equal(500, SaveManager.instance.data.playerExp);
            Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene"), 5f));
            run.AssertNoExceptions();
        }
    }

    // The lobby's seats ('H' a local player, '-' empty) go to the gauntlet of `rooms` rooms; the test sends the seed
    // the server would, before it sends its own.
    private static GameManager_Gauntlet Course(HostRun run, string seats, int seed, int rooms = 5)
    {
        Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene") && !TransitionManager.instance.isLoadingLevel, 30f));
        INetworkedPlayerManager state = PlayerManager.instance.networkData.state;
        state.gameMode = GamesManager.GAMEMODE_PARTY;
        state.numRounds = rooms;
        state.totalPlayers = seats.Count(s => s == 'H');
        for (int i = 0; i < 4; i++)
        {
            PlayerManager.instance.players[i].isAI = false;
            PlayerManager.instance.players[i].isEnabled = seats[i] == 'H';
        }
        GamesManager.instance.LoadGauntlet(0);
        Assert.True(run.Until(() => GameManagerBase.instance is GameManager_Gauntlet, 10f));
        var game = (GameManager_Gauntlet)GameManagerBase.instance;
        Assert.False(game.serverSentSeed);
        game.serverSentSeed = true;
        var evnt = Game_SendRandomSeed.Create();
        evnt.seed = seed;
        evnt.Send();
        Assert.True(run.Until(() => game.generationDone && game.gameStarted, 20f));
        return game;
    }

    // Puts a seat's goober at a point of the course (as a fall or a push would).
    private static void Put(GameManager_Gauntlet game, int seat, Vector3 position)
    {
        game.controllers[seat].transform.position = position;
    }

    // Moves a seat room by room (only the rooms beside its own are active) into the given room, 3 past its spawn.
    private static void Reach(HostRun run, GameManager_Gauntlet game, int seat, int room)
    {
        while (game.currentChunk[seat] != room)
        {
            int next = game.currentChunk[seat] + (room > game.currentChunk[seat] ? 1 : -1);
            Put(game, seat, game.spawnedChunks[next].spawnPos.position + new Vector3(0f, 0f, 3f));
            Assert.True(run.Until(() => game.currentChunk[seat] == next, 1f), "room " + next);
        }
    }

    // Every room is drawn from the seed, never the same as the one before, laid with its start on the last one's end;
    // the finish room comes last. 25 rooms from four, as Random(seed) draws them.
    [Fact]
    public void TheCourseIsTheSeedsDrawsNeverTheSameRoomTwiceInARow()
    {
        using (var run = new HostRun(""))
        {
            GameManager_Gauntlet game = Course(run, "H---", 77, 25);
            var rnd = new System.Random(77);
            int last = -1;
            for (int i = 0; i < 25; i++)
            {
                int n = rnd.Next(0, 4);
                while (n == last) n = rnd.Next(0, 4);
                Assert.Equal(game.chunkPrefabs[n].name + "(Clone)", game.spawnedChunks[i].name);
                Assert.Equal(i, game.spawnedChunks[i].chunkNum);
                Vector3 previousEnd = i == 0 ? game.spawnStartPosition.position + new Vector3(0f, 0f, 10f) : game.spawnedChunks[i - 1].end.position;
                Assert.Equal(previousEnd, game.spawnedChunks[i].start.position);
                last = n;
            }
            Assert.Equal(26, game.spawnedChunks.Count);
            Assert.Equal(game.finishRoomPrefab.name + "(Clone)", game.spawnedChunks[25].name);
            Assert.Equal(game.spawnedChunks[24].end.position, game.spawnedChunks[25].start.position);
            run.AssertNoExceptions();
        }
    }

    // The course of seed 1: hammer, spinner, pusher, pit, spinner. Seat 0 reaches room 4, so its spawn moves there;
    // back in an earlier room, a hazard knocks it down ("Ragdoll" and "Respawn" as they are, the hammer and spinner
    // with their push), which counts a death on its label and in the profile's stats; 4 s later it respawns above its
    // spawn, in room 4, the highest reached.
    [Theory]
    [InlineData("Hazard_Hammer", 0)]
    [InlineData("Hazard_Spinner", 1)]
    [InlineData("Ragdoll", 2)]
    [InlineData("Respawn", 3)]
    public void AKnockdownCountsADeathAndRespawnsInTheHighestRoom(string hazard, int room)
    {
        using (var run = new HostRun(""))
        {
            GameManager_Gauntlet game = Course(run, "H---", 1);
            Transform highest = game.spawnedChunks[4].spawnPos;
            Reach(run, game, 0, 4);
            Assert.Equal(4, game.highestChunk[0]);
            Assert.Equal(highest.position + new Vector3(-1.5f, 0f, 0f), game.spawns[0].position);
            Reach(run, game, 0, room);

            Component hit = game.spawnedChunks[room].GetComponentsInChildren<ProcessTrigger>().Where(t => t.id == hazard).Cast<Component>()
                .Concat(game.spawnedChunks[room].GetComponentsInChildren<ProcessCollision>().Where(c => c.id == hazard)).Single();
            NetworkedGooberController goober = game.controllers[0];
            Assert.True(run.Until(() =>
            {
                if (!goober.ragdolling) Put(game, 0, hit.transform.position - new Vector3(0f, 1f, 0f));
                return goober.ragdolling;
            }, 6f), hazard + " knocked nobody down");
            Assert.Equal(1, game.deaths[0]);
            Assert.Equal("1", game.scoresText.text[0].text);
            Assert.Equal(room, game.currentChunk[0]);

            Assert.True(run.Until(() => !goober.ragdolling, 5f));
            Assert.Equal(1, StatsManager.instance.TotalDeaths);
            Assert.True(Vector3.Distance(goober.transform.position, highest.position + new Vector3(-1.5f, 1f, 0f)) < 1.5f, goober.transform.position.ToString());
            Assert.Equal(4, game.currentChunk[0]);
            Assert.Equal(1, game.deaths[0]);
            run.AssertNoExceptions();
        }
    }

    // The rubber band: by progress along the course, last place runs at orderSpeeds[0] and first at orderSpeeds[3].
    [Fact]
    public void TheLastPlaceRunsFastest()
    {
        using (var run = new HostRun(""))
        {
            GameManager_Gauntlet game = Course(run, "HHHH", 1);
            float[] z = { 5f, 9f, 2.5f, 7f };
            for (int i = 0; i < 4; i++) Put(game, i, new Vector3(0f, 0.05f, z[i]));
            run.Until(() => false, 0.1f);
            Assert.Equal(game.orderSpeeds[1], game.controllers[0].maxSpeed);
            Assert.Equal(game.orderSpeeds[3], game.controllers[1].maxSpeed);
            Assert.Equal(game.orderSpeeds[0], game.controllers[2].maxSpeed);
            Assert.Equal(game.orderSpeeds[2], game.controllers[3].maxSpeed);
            Assert.True(game.progressMarkers[2].value < game.progressMarkers[0].value);
            run.AssertNoExceptions();
        }
    }

    // Three local players with an empty seat between them: each takes its own part of the split screen (top, bottom
    // left, bottom right).
    [Fact]
    public void EachLocalPlayerHasItsOwnCamera()
    {
        using (var run = new HostRun(""))
        {
            GameManager_Gauntlet game = Course(run, "H-HH", 1);
            Assert.Same(game.cameras[1], game.playerCameras[0]);
            Assert.Same(game.cameras[5], game.playerCameras[2]);
            Assert.Same(game.cameras[6], game.playerCameras[3]);
            run.AssertNoExceptions();
        }
    }

    // Culling: only each player's room and the rooms either side of it stay active, and in them a hazard's boxes are
    // enabled only within 7.5 of a player.
    [Fact]
    public void OnlyTheRoomsBesidePlayersStayActiveAndOnlyTheHazardsNearThem()
    {
        using (var run = new HostRun(""))
        {
            GameManager_Gauntlet game = Course(run, "H-H-", 1, 7);
            Reach(run, game, 0, 1);
            Reach(run, game, 2, 5);
            run.Until(() => false, 0.1f);
            Assert.Equal(new[] { true, true, true, false, true, true, true, false }, game.spawnedChunks.Select(c => c.gameObject.activeSelf));

            // Room 2's pusher, far from both players, then with seat 0 3 in front of it.
            List<BoxCollider> pusher = game.spawnedChunks[2].GetComponent<GauntletProximityCuller>().colliders;
            Assert.All(pusher, c => Assert.False(c.enabled));
            Put(game, 0, pusher[0].transform.position + new Vector3(0f, -1f, -3f));
            run.Until(() => false, 0.1f);
            Assert.All(pusher, c => Assert.True(c.enabled));
            run.AssertNoExceptions();
        }
    }
}
