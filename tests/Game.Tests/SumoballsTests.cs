using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SumoballsTests
{
    // From the start: the lobby picks Sumo Balls alone, under gravity (0, −75, 0); seat 0 rolls into the ball opposite
    // and dashes, the bots chase the balls near the centre. Balls that bump explode, and each fall scores as in Rolling
    // Racers: with four seats the faller's −25 and its last toucher's +150, confirmed at the time limit.
    [Fact]
    public void ARoundOfSumoBallsScoresEachFallForItsLastToucherFromTheLobby()
    {
        using (var run = HostRun.Game("sumoballs.txt"))
        {
            EventLog log = EventLog.Start();
            Assert.True(run.Until(() => GameManagerBase.instance is GameManager_Sumoballs g && g.gameStarted, 60f));
            Assert.Equal(new Vector3(0f, -75f, 0f), Physics.gravity);
            Assert.True(run.Until(() => Object.FindObjectsOfType<ScreenShaker>().Length > 1, 10f), "no two balls bumped");
            List<int> confirmed = run.UntilConfirmed("Sumoballs");
            RollingRacersTests.AssertFallsScored(log, confirmed);
            run.AssertNoExceptions();
        }
    }

    // Seat 1's ball, falling at 30, is below −15. The fall is checked both after the physics step and in the game's
    // FixedUpdate; whichever runs first puts the ball back at its spawn, stopped, and scores it, so its last toucher
    // gains 100 once; for 2 s after it the ball is no bot's target.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AFallIsScoredOnceWhicheverCheckRunsFirst(bool postStepFirst)
    {
        using (var run = new HostRun(""))
        {
            var game = (GameManager_Sumoballs)RollingRacersTests.Round(run, 15, 2);
            Assert.True(run.Until(() => game.validTargets[1], 3f));
            game.lastTouched[1] = 0;
            game.lastTouchedTimer[1] = 3f;
            Rigidbody ball = game.controllers[1].r;
            ball.position = new Vector3(30f, -16f, 30f);
            ball.velocity = new Vector3(0f, -30f, 0f);
            if (postStepFirst) game.PostPhysicsStepCallback(PhysicsManager.instance.currentFrame);
            else game.FixedUpdate();
            Assert.Equal(game.spawns[1].position, ball.position);
            Assert.Equal(0f, ball.velocity.y);
            run.Until(() => false, 0.2f);
            Assert.Equal(100, game.scores[0]);
            Assert.False(game.validTargets[1]);
            run.AssertNoExceptions();
        }
    }
}
