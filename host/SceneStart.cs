using UnityEngine;

namespace Host
{
    /// <summary>
    /// The host's scene option (--scene): plays a scene that no menu loads, as Unity's editor plays the scene open in it.
    /// The game boots as always: the Boot scene's managers, Bolt's single-player server and BoltSetup's registration of
    /// the four seats. When that registration asks for the menu, the named scene loads in its place, with seat 0 a human
    /// (the input script's pad 0) and the other seats bots on Medium, as PlayerManager.SetupAI fills them.
    /// </summary>
    public sealed class SceneStart : MonoBehaviour
    {
        public string scene;

        public static void Begin(string scene)
        {
            var go = new GameObject("Scene Start");
            DontDestroyOnLoad(go);
            go.AddComponent<SceneStart>().scene = scene;
        }

        private void Update()
        {
            TransitionController load = TransitionManager.instance == null ? null : TransitionManager.instance.transitionController;
            if (load == null || load.sceneToLoad != GamesManager.instance.menuScene) return;
            INetworkedPlayerManager state = PlayerManager.instance.networkData.state;
            state.totalPlayers = PlayerManager.instance.totalPlayers = 1;
            state.bots = 2;
            PlayerManager.instance.players[0].isEnabled = true;
            PlayerManager.instance.SetupAI();
            load.sceneToLoad = scene;
            Destroy(gameObject);
        }
    }
}
