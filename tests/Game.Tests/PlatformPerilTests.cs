using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

public class PlatformPerilTests
{
    // From the start: the lobby picks Platform Peril alone; seat 0 jumps and ground-pounds, the bots stand where they
    // spawn (the game's RunAI is empty and the scene has no behaviour tree). Nothing in the game scores, so the round
    // confirms 0 for every seat at its time limit.
    [Fact]
    public void ARoundOfPlatformPerilConfirmsZeroForAllAtItsTimeLimitFromTheLobby()
    {
        using (var run = HostRun.Game("platformperil.txt"))
        {
            EventLog log = EventLog.Start();
            List<int> confirmed = run.UntilConfirmed("PlatformPeril");
            var game = (GameManager_PlatformPeril)GameManagerBase.instance;
            Assert.True(game.gameTime > game.timeLimit);
            Assert.Contains(log.Of<PlayerJumpEvent>(), e => e.onlineIndex == 0);
            Assert.Contains(log.Of<PlayerPoundEvent>(), e => e.onlineIndex == 0);
            Assert.Equal(new List<int> { 0, 0, 0, 0 }, confirmed);
            run.AssertNoExceptions();
        }
    }

    // The goober of Platform Peril falls by its own gravity, not the body's: 5 x 9.81 in the air, none while its front
    // flip plays (the flip hangs), then 10 x 9.81 in the pound, down to the floor. Each is measured over 0.2 s (ten
    // physics steps) inside one state, from 0.1 s after it begins: the gravity follows the animator a few steps late.
    [Fact]
    public void TheGooberFallsByItsOwnGravityHangsInItsFlipAndPoundsAtTwiceTheFall()
    {
        using (var run = new HostRun(""))
        {
            Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene") && !TransitionManager.instance.isLoadingLevel, 30f));
            INetworkedPlayerManager state = PlayerManager.instance.networkData.state;
            state.gameMode = GamesManager.GAMEMODE_ADVENTURE;
            state.bots = 0;
            state.totalPlayers = 1;
            for (int i = 0; i < 4; i++)
            {
                PlayerManager.instance.players[i].isAI = false;
                PlayerManager.instance.players[i].isEnabled = i == 0;
            }
            state.nextGame = 9;
            GamesManager.instance.LoadNextGame();

            Assert.True(run.Until(() => HostRun.InScene("PlatformPeril"), 10f));
            var game = (GameManager_PlatformPeril)GameManagerBase.instance;
            Assert.True(run.Until(() => game.gameStarted, 10f));
            NetworkedGooberController goober = game.controller[0];
            Rigidbody body = goober.GetComponent<Rigidbody>();
            Animator animator = goober.GetComponent<Animator>();
            Rewired.Player pad = Rewired.ReInput.players.GetPlayer(0);

            pad.SetButton("A", true);
            Assert.True(run.Until(() => body.velocity.y > 0f, 0.2f));
            pad.SetButton("A", false);
            run.Until(() => false, 0.1f);
            Assert.Equal(-5f * 9.81f, Fall(run, body), 0.5f);

            // Landed, it jumps again and flips at once, high enough to hang and pound before it comes down.
            Assert.True(run.Until(() => animator.GetBool("IsGrounded") && body.velocity.y == 0f, 3f));
            pad.SetButton("A", true);
            Assert.True(run.Until(() => body.velocity.y > 0f, 0.2f));
            pad.SetButton("A", false);
            run.Until(() => false, 0.05f);
            pad.SetButton("A", true);
            Assert.True(run.Until(() => animator.GetCurrentStateName(0) == GooberAnimation.Frontflip, 0.2f));
            pad.SetButton("A", false);
            run.Until(() => false, 0.1f);
            Assert.Equal(0f, Fall(run, body), 0.5f);
            Assert.Equal(GooberAnimation.Frontflip, animator.GetCurrentStateName(0));

            Assert.True(run.Until(() => animator.GetCurrentStateName(0) == GooberAnimation.Pound, 0.3f));
            run.Until(() => false, 0.1f);
            Assert.Equal(-10f * 9.81f, Fall(run, body), 0.5f);
            Assert.True(run.Until(() => animator.GetCurrentStateName(0) == GooberAnimation.Idle, 10f));
            Assert.InRange(goober.transform.position.y, -0.05f, 0.05f);
            run.AssertNoExceptions();
        }
    }

    // The body's vertical acceleration over the next 0.2 s.
    private static float Fall(HostRun run, Rigidbody body)
    {
        float before = body.velocity.y;
        run.Until(() => false, 0.2f);
        return (body.velocity.y - before) / 0.2f;
    }
}
