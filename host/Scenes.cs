using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// The scenes the game loads by name, each built in code by its builder in Scenes/.
    /// </summary>
    public static class Scenes
    {
        public static void Register()
        {
            SceneManager.RegisterScene(GameHost.FirstScene, BootScene.Build);
            SceneManager.RegisterScene("BoltSetup", BoltSetupScene.Build);
            SceneManager.RegisterScene("FadeTransition", FadeTransitionScene.Build);
            SceneManager.RegisterScene("CharacterSetupScene", CharacterSetupScene.Build);
            SceneManager.RegisterScene("GooberGrab", GooberGrabScene.Build);
            SceneManager.RegisterScene("Jumpman", GooberGrabScene.BuildJumpman);
            SceneManager.RegisterScene("OnlineScoreScene", OnlineScoreSceneBuilder.Build);
            SceneManager.RegisterScene("HotHurdles", HotHurdlesScene.Build);
            SceneManager.RegisterScene("PaintBalls", PaintBallsScene.Build);
            SceneManager.RegisterScene("Paperboy", PaperboyScene.Build);
            SceneManager.RegisterScene("Spleef", SpleefScene.Build);
            SceneManager.RegisterScene("TargetBrawl", TargetBrawlScene.Build);
            SceneManager.RegisterScene("PlatformPeril", PlatformPerilScene.Build);
            SceneManager.RegisterScene("RupeeRuckus", RupeeRuckusScene.Build);
            SceneManager.RegisterScene("SlipperySprint", SlipperySprintScene.Build);
            SceneManager.RegisterScene("Avalanche", AvalancheScene.Build);
            SceneManager.RegisterScene("Booksquirm", BooksquirmScene.Build);
            SceneManager.RegisterScene("BoulderDash", BoulderDashScene.Build);
        }
    }
}
