using System;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class LootBoxTests
{
    // From the start: seat 0's loot row opens a box from the profile's ten free ones; A closes it once it has been open
    // long enough. Each box unlocks one locked hat and spends one box, so seven unlock every hat; seat 0 wears the Cap
    // into a round of Jumpman, and the score scene gives its round score as experience.
    [Fact]
    public void TheLootRowOpensABoxThatUnlocksAHatTheSeatThenWearsAndTheRoundGivesExperience()
    {
        using (var run = new HostRun(InputScript.Read(HostRun.RepoFile("host", "lootbox.txt"))))
        {
            Assert.True(run.Until(() => ProgressionManager.instance != null && ProgressionManager.instance.openingLootBox, 40f), "no box opened");
            var lobby = (CharacterSetupGame)GameManagerBase.instance;
            LootBox box = lobby.lootBoxSpawned.GetComponent<LootBox>();
            Assert.InRange(box.hat, 1, PlayerManager.instance.costumes.Count - 1);
            Assert.Equal(PlayerManager.instance.costumes[box.hat].name, box.hatName.text);
            Assert.Equal(9, ProgressionManager.instance.GetCurrentLootboxes());
            Assert.True(run.Until(() => !ProgressionManager.instance.openingLootBox, 5f), "the box did not close");
            Assert.True(lobby.lootBoxSpawned == null);
            Assert.Equal(Enumerable.Range(0, 8).Select(i => i == 0 || i == box.hat), SaveManager.instance.unlockedHats);

            Assert.True(run.Until(() => HostRun.InScene("Jumpman"), 60f));
            Assert.All(SaveManager.instance.unlockedHats, Assert.True);
            Assert.Equal(3, SaveManager.instance.data.unopenedBoxes);
            Assert.Equal(1, PlayerManager.instance.players[0].playerCostume[0]);
            Assert.Equal(0, SaveManager.instance.data.playerExp);

            var confirmed = run.UntilConfirmed("Jumpman");
            Assert.True(confirmed[0] > 0, "seat 0 scored nothing");
            Assert.True(run.Until(() => GameManagerBase.instance is OnlineScoreScene scene && scene.doneScores, 20f));
            Assert.Equal(confirmed[0], SaveManager.instance.data.playerExp);
            Assert.Equal(0, SaveManager.instance.data.playerLevel);
            run.AssertNoExceptions();
        }
    }

    // A box opened while the profile still has some: it spends one and unlocks one of the hats still locked, and A
    // (held here from the start) closes it only once it has been open 1.5 s. Once every hat is unlocked a box unlocks
    // nothing; with none left, nothing opens.
    [Fact]
    public void EachBoxUnlocksOneLockedHatUntilAllAreAndNoneOpensOnceTheBoxesRunOut()
    {
        using (var run = new HostRun("6.0 0 A\n7.0 0 A\n"))   // title: Local game; seat 0 joins
        {
            CharacterSetupGame lobby = null;
            Assert.True(run.Until(() => (lobby = GameManagerBase.instance as CharacterSetupGame) != null && lobby.uis[0] != null && lobby.uis[0].joined, 30f));
            Assert.True(run.Until(() => lobby.uis[0].loot.gameObject.activeSelf && GameHost.Now > 7.5f, 1f));
            Rewired.ReInput.players.GetPlayer(0).SetButton("A", true);
            for (int box = 1; box <= 10; box++)
            {
                ProgressionManager.instance.OpenLootBox();
                Assert.True(ProgressionManager.instance.openingLootBox);
                Assert.Equal(10 - box, ProgressionManager.instance.GetCurrentLootboxes());
                Assert.Equal(box <= 7, lobby.lootBoxSpawned.GetComponent<LootBox>().hat > 0);
                Assert.False(run.Until(() => !ProgressionManager.instance.openingLootBox, 1.5f));
                Assert.True(run.Until(() => !ProgressionManager.instance.openingLootBox, 0.2f));
                Assert.Equal(Math.Min(box + 1, 8), SaveManager.instance.unlockedHats.Count(h => h));
            }
            ProgressionManager.instance.OpenLootBox();
            Assert.False(ProgressionManager.instance.openingLootBox);
            Assert.Equal(0, SaveManager.instance.data.unopenedBoxes);
            run.AssertNoExceptions();
        }
    }

    // The score scene gives each local human its round score as experience when its total has counted up, and none to
    // a bot; every expPerLevel of it is a level, which gives a box, and the rest carries on toward the next.
    [Fact]
    public void TheScoreSceneGivesAHumanItsRoundAsExperienceAndALevelGivesABox()
    {
        using (var run = new HostRun(""))
        {
            Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene") && !TransitionManager.instance.isLoadingLevel, 30f));
            INetworkedPlayerManager state = PlayerManager.instance.networkData.state;
            state.gameMode = GamesManager.GAMEMODE_ADVENTURE;
            state.numRounds = 0;
            state.bots = 2;
            state.totalPlayers = 1;
            for (int i = 0; i < 4; i++)
            {
                PlayerManager.instance.players[i].isAI = i > 0;
                PlayerManager.instance.players[i].isEnabled = true;
            }
            // A profile 100 short of its next level.
            SaveManager.instance.data.playerExp = ProgressionManager.instance.expPerLevel - 100;
            PlayerManager.scoreConfirmations[0] = new System.Collections.Generic.List<int> { 0, 0, 0, 0 };
            PlayerManager.scoreConfirmations[1] = new System.Collections.Generic.List<int> { 350, 700, 0, 0 };
            GamesManager.instance.numGamesPlayed = 1;
            GamesManager.instance.LoadScoreScreen();

            Assert.True(run.Until(() => GameManagerBase.instance is OnlineScoreScene scene && scene.doneScores, 30f));
            Assert.Equal(1, SaveManager.instance.data.playerLevel);
            Assert.Equal(250, SaveManager.instance.data.playerExp);
            Assert.Equal(11, ProgressionManager.instance.GetCurrentLootboxes());
            run.AssertNoExceptions();
        }
    }
}
