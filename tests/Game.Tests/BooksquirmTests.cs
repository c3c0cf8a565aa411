using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BooksquirmTests
{
    // From the start: the lobby picks Booksquirm alone; seat 0 runs to and fro and jumps, the bots go for the gaps of
    // the wall coming round. The rotor turns and the server gives each wall new gaps as it leaves, in the walls' order;
    // a seat whose head a block meets dies. Each seat confirms the time score of when it went out, and 1000 if it never did.
    [Fact]
    public void ARoundOfBooksquirmScoresTheTimeEachSeatDodgedTheWallsFromTheLobby()
    {
        using (var run = HostRun.Game("booksquirm.txt"))
        {
            EventLog log = EventLog.Start();
            Assert.True(run.Until(() => HostRun.InScene("Booksquirm"), 60f));
            var game = (GameManager_Booksquirm)GameManagerBase.instance;
            var standing = new float[4];
            var down = new float[4];
            List<int> confirmed = run.UntilConfirmedNotingDowns(game.controllers, standing, down);

            Assert.Contains(log.Of<PlayerJumpEvent>(), e => e.onlineIndex == 0);
            List<int> walls = log.Of<Booksquirm_ChangeBlocks>().Select(e => e.wallId).ToList();
            Assert.Equal(new[] { 1, 0, 4, 0 }, walls.Take(4));
            for (int k = 4; k < walls.Count; k++)
                Assert.Equal(k == 4 ? 1 : (walls[k - 1] + 4) % 5, walls[k]);
            Assert.True(game.controllers.All(c => c.dead || c.ragdolling) || game.gameTime > game.timeLimit);
            for (int i = 0; i < 4; i++)
            {
                if (down[i] <= standing[i])
                {
                    Assert.Equal(1000, confirmed[i]);
                    continue;
                }
                Assert.Contains(log.Of<PlayerDieEvent>(), e => e.onlineIndex == i);
                Assert.InRange(confirmed[i], HostRun.TimeScore(game, standing[i]), HostRun.TimeScore(game, down[i]));
            }
            run.AssertNoExceptions();
        }
    }

    // The rotor turns speedCurve(gameTime) degrees a second. As its pitch enters each 72-degree sector the server gives
    // the wall that was next new gaps (the round's first: walls 1, 0 and 4 at its start, then 0 on its first frame, then
    // 1, 0, 4, 3, 2 and round again): up to blocksCurve(gameTime) of blocks 0-13 are taken out, 14-19 never, and every
    // peer shows the wall as the event gives it.
    [Fact]
    public void TheRotorTurnsBySpeedCurveAndEachWallItPassesGetsGapsByBlocksCurve()
    {
        using (var run = new HostRun(""))
        {
            EventLog log = EventLog.Start();
            var game = AvalancheTests.StartRound<GameManager_Booksquirm>(run, 22, "Booksquirm", false);
            game.speedCurve = new AnimationCurve(new Keyframe(0f, 300f));
            game.blocksCurve = new AnimationCurve(new Keyframe(0f, 3f));
            run.Until(() => false, 0.05f);
            int sent = log.Of<Booksquirm_ChangeBlocks>().Count();
            Assert.Equal(new[] { 1, 0, 4, 0 }, log.Of<Booksquirm_ChangeBlocks>().Select(e => e.wallId));
            Quaternion before = game.spinner.transform.rotation;
            run.Until(() => false, 0.05f);
            Assert.Equal(300f * 0.05f, Quaternion.Angle(before, game.spinner.transform.rotation), 1);

            Assert.True(run.Until(() => log.Of<Booksquirm_ChangeBlocks>().Count() >= sent + 6, 2f));
            List<Booksquirm_ChangeBlocks> passes = log.Of<Booksquirm_ChangeBlocks>().Skip(sent).ToList();
            Assert.Equal(new[] { 1, 0, 4, 3, 2, 1 }, passes.Take(6).Select(e => e.wallId));
            Assert.All(passes, e =>
            {
                bool[] blocks = e.blockEnabled.blocks;
                Assert.Equal(20, blocks.Length);
                Assert.InRange(blocks.Take(14).Count(b => !b), 1, 3);
                Assert.All(blocks.Skip(14), Assert.True);
            });
            for (int w = 0; w < 5; w++)
            {
                bool[] last = log.Of<Booksquirm_ChangeBlocks>().Last(e => e.wallId == w).blockEnabled.blocks;
                Assert.Equal(last, game.spinner.walls[w].blocks.Select(b => b.activeSelf));
            }
            run.AssertNoExceptions();
        }
    }

    // Two seats stand on the line the walls sweep: seat 0 under a gap of the wall coming round, seat 1 under a block of
    // it. The block meets seat 1's head and it dies, keeping the score it had; seat 0 stays up. Seat 0 then goes down
    // too (knocked down counts as out) and the round ends early; or the time limit comes first, and seat 0 confirms 1000.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AWallsBlockKillsTheHeadItMeetsAndTheRoundEndsWithEveryoneOutOrAtTheLimit(bool atTimeLimit)
    {
        using (var run = new HostRun(""))
        {
            EventLog log = EventLog.Start();
            var game = AvalancheTests.StartRound<GameManager_Booksquirm>(run, 22, "Booksquirm", false, false);
            BooksquirmWall wall = game.spinner.walls[game.nextWall];
            int gap = wall.blocks.FindIndex(b => !b.activeSelf), block = wall.blocks.FindIndex(b => b.activeSelf);
            game.controllers[0].transform.position = game.aiTargets[gap].position;
            game.controllers[1].transform.position = game.aiTargets[block].position;
            int hit = 0;
            Assert.True(run.Until(() =>
            {
                if (!game.controllers[1].dead) hit = game.scores[1];
                return game.controllers[1].dead;
            }, 4f));
            Assert.True(hit > 0);
            Assert.Equal(new[] { 1 }, log.Of<PlayerDieEvent>().Select(e => e.onlineIndex));
            Assert.False(run.Until(() => game.controllers[0].dead || game.scores[1] != hit, 0.5f));
            Assert.Equal(HostRun.TimeScore(game, game.gameTime), game.scores[0]);

            if (atTimeLimit)
                game.gameTime = game.timeLimit - 0.1f;
            else
                game.controllers[0].DoEnterRagdoll(Vector3.up);
            int standing = atTimeLimit ? 1000 : game.scores[0];
            Assert.True(run.Until(() => PlayerManager.scoreConfirmations.ContainsKey(0), 3f));
            Assert.Equal(new List<int> { standing, hit, 0, 0 }, PlayerManager.scoreConfirmations[0]);
            Assert.Equal(atTimeLimit, game.gameTime > game.timeLimit);
            run.AssertNoExceptions();
        }
    }
}
