using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ArenaTests
{
    // Started as the host's --scene option starts it: seat 0 downs seat 1 with four snowballs, seat 2 with the hammer
    // and seat 3 with fire, then dies on the spikes, comes back and throws a bomb; the bots stand. Each bot it downs
    // gives it 1 and the spikes cost it 1, and the bots score nothing. The round runs its 300 s; then the winner's screen
    // names the top seat, seat 0, whose A loads the menu.
    [Fact]
    public void SeatZerosHitsScoreAndTheWinnersAGoesBackToTheMenu()
    {
        using (var run = HostRun.Scene("Arena", "arena.txt"))
        {
            var game = run.Started<GameManager_Arena>();
            var downed = new HashSet<PhysicalCharacterControllerFPS>();
            var items = new HashSet<ItemType>();
            int expected = 0, bots = 0, seatZero = 0;
            bool bombed = false;
            Assert.True(run.Until(() =>
            {
                for (int i = 0; i < 4; i++)
                {
                    PhysicalCharacterControllerFPS c = game.controllers[i];
                    if (c == null || !c.dead || !downed.Add(c)) continue;
                    if (i == 0) seatZero++;
                    else bots++;
                    expected = Mathf.Max(0, expected + (i == 0 ? -1 : 1));
                }
                Assert.Equal(new[] { expected, 0, 0, 0 }, game.scores.ToArray());
                if (game.gameTime < 30f)
                {
                    items.Add(game.controllers[0].itemType);
                    bombed |= Object.FindObjectsOfType<Bomb>().Length > 0;
                }
                return game.doneGameOverSetup;
            }, 320f));
            Assert.Equal(3, bots);
            Assert.Equal(1, seatZero);
            Assert.Equal(new[] { ItemType.PROJECTILE, ItemType.HAMMER, ItemType.FIRE }, items.ToArray());
            Assert.True(bombed);
            Assert.Equal(1, Object.FindObjectsOfType<HealthModel>()[0].current);
            Assert.True(game.gameTime > game.timeLimit);
            Assert.Equal(0, game.GetWinner());
            Assert.Equal(PlayerManager.instance.players[0].playerName, game.winnerText.text);
            Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene"), 10f));
            run.AssertNoExceptions();
        }
    }

    // A hit on a standing goober scores: the hammer gives its wielder 1, a hazard (the spikes) costs the victim 1, and a
    // hit with one's own hammer costs 1 whatever it would have given; no score falls below 0. A downed goober (knocked
    // over, not dead) neither gives a point to the hit nor loses one to a hazard.
    [Theory]
    [InlineData("Hammer", 0, false, 1, 2, 1)]
    [InlineData("Hammer", 0, true, 1, 1, 1)]
    [InlineData("Hammer", 1, false, 1, 1, 0)]
    [InlineData("Hazard_Spikes", -1, false, 0, 0, 0)]
    [InlineData("Hazard_Spikes", -1, true, 1, 1, 1)]
    public void AHitScoresAndAHazardOrASelfHitCostsAPoint(string id, int wielder, bool downed, int start, int seatZero, int seatOne)
    {
        using (var run = HostRun.Scene("Arena"))
        {
            var game = run.Started<GameManager_Arena>();
            game.scores[0] = game.scores[1] = start;
            PhysicalCharacterControllerFPS target = game.controllers[1];
            if (downed) target.EnterRagdoll();
            GameObject hit = Object.FindObjectsOfType<ProcessTrigger>().First(t => t.id == id).gameObject;
            if (wielder >= 0)
            {
                game.controllers[wielder].AttachWeapon(game.hammerPrefab);
                hit = game.controllers[wielder].weapon.GetComponentInChildren<ProcessTrigger>(true).gameObject;
            }
            game.ProcessTriggerEnter(hit, target.GetComponent<Collider>(), id);
            Assert.Equal(new[] { seatZero, seatOne }, game.scores.Take(2).ToArray());
            run.AssertNoExceptions();
        }
    }

    // A human holding the fire item keeps dropping it while B is held: a burning patch where it stands every 0.1 s.
    [Fact]
    public void HoldingBWithFireDropsAPatchEveryTenthOfASecond()
    {
        using (var run = HostRun.Scene("Arena"))
        {
            var game = run.Started<GameManager_Arena>();
            GameObject pickup = Object.FindObjectsOfType<ProcessTrigger>().First(t => t.id == "Pickup_Fire").gameObject;
            game.ProcessTriggerEnter(pickup, game.controllers[0].GetComponent<Collider>(), "Pickup_Fire");
            Assert.Equal(ItemType.FIRE, game.controllers[0].itemType);
            run.Press("B", 0, 0.5f);
            Assert.InRange(Object.FindObjectsOfType<ProcessTrigger>().Count(t => t.id == "Hazard_Fire"), 4, 6);
            run.AssertNoExceptions();
        }
    }

    // Past the time limit the round plays on while the top score among the humans is shared, the clock showing the tie
    // (SCO8) in place of the time; the first frame with one human ahead ends it, and the winner is the top score of
    // every seat, a bot's too.
    [Fact]
    public void PastTheLimitATieAmongTheHumansPlaysOnAndTheTopSeatWins()
    {
        using (var run = HostRun.Scene("Arena"))
        {
            Assert.True(run.Until(() => TransitionManager.instance != null && TransitionManager.instance.transitionController != null
                && TransitionManager.instance.transitionController.sceneToLoad == "Arena", 5f));
            PlayerManager.instance.players[1].isAI = false;
            var game = run.Started<GameManager_Arena>();
            for (int i = 0; i < 4; i++) game.scores[i] = new[] { 3, 3, 0, 5 }[i];
            game.gameTime = game.timeLimit + 1f;
            run.Until(() => false, 1f);
            Assert.False(game.gameOver);
            Assert.Equal(OptionsManager.instance.GetLocalizedString("SCO8"), game.gameTimer.text);
            game.scores[1] = 4;
            Assert.True(run.Until(() => game.doneGameOverSetup, 3f));
            Assert.Equal(3, game.GetWinner());
            Assert.Equal(PlayerManager.instance.players[3].playerName, game.winnerText.text);
            run.AssertNoExceptions();
        }
    }
}
