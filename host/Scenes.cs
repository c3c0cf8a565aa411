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
            SceneManager.RegisterScene("QualityControl", QualityControlScene.Build);
            SceneManager.RegisterScene("ZombieBrawl", ZombieBrawlScene.Build);
        }
    }
}
