using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class TileDriverTests
{
    // From the start: the lobby picks Tile Driver alone; the round starts once every seat has set the tiles' pictures
    // from the server's seed, and seat 0's car drives up the grid's left column, along the far row and down. Each tile
    // a car drives onto turns to its next picture (0, 1, 2, then 0 again), so every tile shows its seed picture moved
    // on once for each time it was driven onto. Nothing scores: the round confirms 0 for every seat at its time limit.
    [Fact]
    public void ARoundOfTileDriverTurnsTheTilesSeat0DrivesOntoFromTheLobby()
    {
        using (var run = HostRun.Game("tiledriver.txt"))
        {
            EventLog log = EventLog.Start();
            Assert.True(run.Until(() => HostRun.InScene("TileDriver") && GameManagerBase.instance.gameStarted, 60f));
            var game = (GameManager_TileDriver)GameManagerBase.instance;
            Assert.NotEqual(-1, game.seed);
            Assert.All(game.waitingForResponse, waiting => Assert.False(waiting));
            var confirmed = run.UntilConfirmed("TileDriver");

            var rng = new System.Random(game.seed);
            var drives = log.Of<TileBrawl_TargetEvent>().ToList();
            Assert.True(drives.Count(e => e.onlineIndex == 0) >= 9, "seat 0 drove onto " + drives.Count(e => e.onlineIndex == 0) + " tiles");
            foreach (TileDriversVFX tile in game.tiles)
                Assert.Equal((rng.Next(0, 3) + drives.Count(e => e.tileNum == tile.tileIndex)) % 3, tile.currentIndex);
            Assert.Equal(new[] { 0, 0, 0, 0 }, confirmed.ToArray());
            run.AssertNoExceptions();
        }
    }

    // A car whose body drives onto a tile turns it to its next picture once, with a glow
    // that fades out in 0.2 s; driven onto three times, the tile is back at its first picture.
    [Fact]
    public void ACarDrivingOntoATileTurnsItToItsNextPictureOnce()
    {
        using (var run = new HostRun(""))
        {
            EventLog log = EventLog.Start();
            var game = run.Round<GameManager_TileDriver>(37, "HB--");
            TileDriversVFX tile = game.tiles[12];
            int first = tile.currentIndex;
            Transform car = game.characters[1].transform;
            for (int turn = 1; turn <= 3; turn++)
            {
                car.position = tile.transform.position + new Vector3(0f, BubblePrefab.Radius, 0f);
                Assert.True(run.Until(() => tile.currentIndex != (first + turn - 1) % 3, 0.5f));
                Assert.Equal((first + turn) % 3, tile.currentIndex);
                Assert.InRange(tile.mat.GetFloat("_GlowStrength"), 0.7f, 1f);
                Assert.False(run.Until(() => tile.currentIndex != (first + turn) % 3, 0.3f));
                Assert.Equal(0f, tile.mat.GetFloat("_GlowStrength"));
                car.position = new Vector3(9f, BubblePrefab.Radius, -11f);
                run.Until(() => false, 0.2f);
            }
            Assert.Equal(3, log.Of<TileBrawl_TargetEvent>().Count());
            Assert.All(log.Of<TileBrawl_TargetEvent>(), e => Assert.Equal((1, 12), (e.onlineIndex, e.tileNum)));
            run.AssertNoExceptions();
        }
    }
}
