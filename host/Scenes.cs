/*
 * Pairs each scene name the game asks for with the static method that builds that scene in code,
 * all in one call to Register. The boot scene's key comes from a constant, and every other key is
 * a literal string. Some builder classes serve more than one name, and LegacyScenes alone supplies
 * the builders for four of them.
 */
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// The scenes the game loads by name, each built in code by its builder in Scenes/.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Only records name–builder pairs: each builder is passed as a method group and is not
        /// invoked here, so no scene objects exist until something builds them by name.
        /// </summary>
        public static void Register()
        {
            // Keyed by GameHost.FirstScene instead of a literal, so renaming that constant renames
            // the boot scene's key here as well.
            SceneManager.RegisterScene(GameHost.FirstScene, BootScene.Build);
            SceneManager.RegisterScene("BoltSetup", BoltSetupScene.Build);
            SceneManager.RegisterScene("FadeTransition", FadeTransitionScene.Build);
            // The key includes the word Scene, so a load must ask for "CharacterSetupScene"
            // exactly, not "CharacterSetup".
            SceneManager.RegisterScene("CharacterSetupScene", CharacterSetupScene.Build);
            SceneManager.RegisterScene("GooberGrab", GooberGrabScene.Build);
            // Jumpman has no class of its own; it is a second layout built by GooberGrabScene
            // through BuildJumpman.
            SceneManager.RegisterScene("Jumpman", GooberGrabScene.BuildJumpman);
            // Named OnlineScoreScene but built by OnlineScoreSceneBuilder, the one builder here
            // whose class name differs from the Scene pattern.
            SceneManager.RegisterScene("OnlineScoreScene", OnlineScoreSceneBuilder.Build);
            SceneManager.RegisterScene("HotHurdles", HotHurdlesScene.Build);
            SceneManager.RegisterScene("PaintBalls", PaintBallsScene.Build);
            SceneManager.RegisterScene("Paperboy", PaperboyScene.Build);
            SceneManager.RegisterScene("Spleef", SpleefScene.Build);
            SceneManager.RegisterScene("TargetBrawl", TargetBrawlScene.Build);
            SceneManager.RegisterScene("PlatformPeril", PlatformPerilScene.Build);
            SceneManager.RegisterScene("RupeeRuckus", RupeeRuckusScene.Build);
            SceneManager.RegisterScene("SlipperySprint", SlipperySprintScene.Build);
            SceneManager.RegisterScene("RollingRacers", RollingRacersScene.Build);
            // Like Jumpman, Sumoballs reuses another game's class, RollingRacersScene, through its
            // own method.
            SceneManager.RegisterScene("Sumoballs", RollingRacersScene.BuildSumoballs);
            SceneManager.RegisterScene("SwimmingRace", SwimmingRaceScene.Build);
            SceneManager.RegisterScene("TotemTower", TotemTowerScene.Build);
            SceneManager.RegisterScene("WhaleWashers", WhaleWashersScene.Build);
            // These four names share LegacyScenes, one Build method per name.
            SceneManager.RegisterScene("HoleBlocker", LegacyScenes.BuildHoleBlocker);
            SceneManager.RegisterScene("PinataPanic", LegacyScenes.BuildPinataPanic);
            SceneManager.RegisterScene("Speedforce", LegacyScenes.BuildSpeedforce);
            SceneManager.RegisterScene("TargetThwack", LegacyScenes.BuildTargetThwack);
            SceneManager.RegisterScene("Bumpercars", BumpercarsScene.Build);
            SceneManager.RegisterScene("DerpyDerby", DerpyDerbyScene.Build);
            SceneManager.RegisterScene("Faceball", FaceballScene.Build);
            SceneManager.RegisterScene("BrawlKing", BrawlKingScene.Build);
            SceneManager.RegisterScene("ChasingGhosts", ChasingGhostsScene.Build);
            SceneManager.RegisterScene("ChickenChase", ChickenChaseScene.Build);
            SceneManager.RegisterScene("QualityControl", QualityControlScene.Build);
            SceneManager.RegisterScene("ZombieBrawl", ZombieBrawlScene.Build);
            SceneManager.RegisterScene("Avalanche", AvalancheScene.Build);
            SceneManager.RegisterScene("Booksquirm", BooksquirmScene.Build);
            SceneManager.RegisterScene("BoulderDash", BoulderDashScene.Build);
            SceneManager.RegisterScene("RollCall", RollCallScene.Build);
            SceneManager.RegisterScene("TwistedSystem", TwistedSystemScene.Build);
            SceneManager.RegisterScene("Fingerguns", FingergunsScene.Build);
            SceneManager.RegisterScene("TileDriver", TileDriverScene.Build);
            SceneManager.RegisterScene("FishyTreasure", FishyTreasureScene.Build);
            SceneManager.RegisterScene("FoodRace", FoodRaceScene.Build);
            SceneManager.RegisterScene("BubbleBumper", BubbleBumperScene.Build);
            SceneManager.RegisterScene("CandyBrawl", CandyBrawlScene.Build);
            SceneManager.RegisterScene("LavaFalls", LavaFallsScene.Build);
            SceneManager.RegisterScene("TimerGame", TimerGameScene.Build);
            SceneManager.RegisterScene("Skeeball", SkeeballScene.Build);
            SceneManager.RegisterScene("ShowerSimulator", ShowerSimulatorScene.Build);
            SceneManager.RegisterScene("Dungeons", DungeonsScene.Build);
            SceneManager.RegisterScene("WillysPizzaParty", WillysPizzaPartyScene.Build);
            SceneManager.RegisterScene("Gauntlet", GauntletScene.Build);
            // Arena is registered though no menu loads it; ArenaScene's notes say it is started
            // with --scene Arena.
            SceneManager.RegisterScene("Arena", ArenaScene.Build);
            SceneManager.RegisterScene("TempleOfGoobers", TempleOfGoobersScene.Build);
            SceneManager.RegisterScene("ControlRemapping", ControlRemappingScene.Build);
            SceneManager.RegisterScene("Adventure", AdventureScene.Build);
            // The online setup scenes take separate keys from the local BoltSetup and
            // CharacterSetupScene, with their own builders.
            SceneManager.RegisterScene("OnlineSetup", OnlineSetupScene.Build);
            SceneManager.RegisterScene("OnlineCharacterSetup", OnlineCharacterSetupScene.Build);
            // A new scene needs one more line here with a key not used above; nothing in this
            // method depends on the order of the lines.
            SceneManager.RegisterScene("ShutdownNetwork", ShutdownNetworkScene.Build);
        }
    }
}
