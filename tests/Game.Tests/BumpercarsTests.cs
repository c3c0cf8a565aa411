using System.Linq;
using UnityEngine;
using Xunit;

public class BumpercarsTests
{
    private static int BalloonsOf(GameManager_Bumpercars game, int seat)
    {
        return game.targets.Count(b => b != null && b.GetComponent<SetColorFromCharacter>().playerNum == seat);
    }

    // From the start: the lobby picks Bumper Cars alone; seat 0 drives at the bots and dashes, the bots chase the others'
    // balloons. Every seat starts at 1000 with four balloons, and each balloon the spiked walls pop costs its seat 250;
    // the round ends at its time limit or once no balloon is left.
    [Fact]
    public void ARoundOfBumperCarsCosts250ABalloonPoppedFromTheLobby()
    {
        using (var run = HostRun.Game("bumpercars.txt"))
        {
            Assert.True(run.Until(() => HostRun.InScene("Bumpercars") && GameManagerBase.instance.gameStarted, 60f));
            var game = (GameManager_Bumpercars)GameManagerBase.instance;
            Vector3 spawn = game.controllers[0].transform.position;
            for (int i = 0; i < 4; i++) Assert.Equal(4, BalloonsOf(game, i));
            Assert.True(run.Until(() => game.gameOver, 60f));
            Assert.True(game.gameTime > game.timeLimit || game.targets.Count == 0);
            Assert.True(Vector3.Distance(spawn, game.controllers[0].transform.position) > 3f, "seat 0 did not drive");
            int[] left = Enumerable.Range(0, 4).Select(i => BalloonsOf(game, i)).ToArray();
            var confirmed = run.UntilConfirmed("Bumpercars");
            Assert.True(left.Sum() < 16, "no balloon popped");
            for (int i = 0; i < 4; i++) Assert.Equal(1000 - 250 * (4 - left[i]), confirmed[i]);
            run.AssertNoExceptions();
        }
    }

    // A car against the east wall, in the spikes with the balloon on that side: the balloon pops and costs its seat 250,
    // once, though the car's body is in the spikes too; its other balloons and the other seat keep theirs.
    [Fact]
    public void TheSpikesPopTheBalloonThatTouchesThemFor250()
    {
        using (var run = new HostRun(""))
        {
            var game = run.Round<GameManager_Bumpercars>(25, "HH--");
            Assert.Equal(1000, game.scores[1]);
            GameObject east = game.targets.First(b => b.GetComponent<SetColorFromCharacter>().playerNum == 1 && b.transform.localPosition.x > 0f);
            NetworkedBubbleControllerBehaviour car = game.controllers[1];
            car.transform.position = new Vector3(12f, car.transform.position.y, 0f);
            run.Until(() => false, 0.5f);
            Assert.True(east == null);
            Assert.Equal(new[] { 4, 3 }, new[] { BalloonsOf(game, 0), BalloonsOf(game, 1) });
            Assert.Equal(new[] { 1000, 750 }, game.scores.Take(2).ToArray());
            run.AssertNoExceptions();
        }
    }

    // The round ends at its time limit with balloons left, and before it once every balloon is gone; either way it
    // confirms the seats' scores.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TheRoundEndsAtItsTimeLimitOrWhenNoBalloonIsLeft(bool popAll)
    {
        using (var run = new HostRun(""))
        {
            var game = run.Round<GameManager_Bumpercars>(25, "HH--");
            if (popAll) game.targets.ForEach(b => Object.Destroy(b));
            else game.timeLimit = game.gameTime + 0.5f;
            Assert.True(run.Until(() => PlayerManager.scoreConfirmations.ContainsKey(0), 2f));
            Assert.Equal(popAll, game.gameTime < game.timeLimit);
            Assert.Equal(new[] { 1000, 1000 }, PlayerManager.scoreConfirmations[0].Take(2).ToArray());
            run.AssertNoExceptions();
        }
    }
}
