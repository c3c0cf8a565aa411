using UdpKit;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// "ShutdownNetwork", the scene Bolt's shutdown loads when a connection is lost: the camera and the error the
    /// NetworkManager holds (lastError), shown to the user (ROO7, "Could not connect. Returning to the menu..."), and the
    /// scene's script, which once Bolt has stopped starts the single-player server again as NetworkManager's Awake does,
    /// so that BoltSetup (four local seats after a disconnect) leads back to the menu.
    /// </summary>
    public static class ShutdownNetworkScene
    {
        public static void Build()
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            GameObject canvas = SceneParts.Canvas().gameObject;
            ShutdownNetwork scene = canvas.AddComponent<ShutdownNetwork>();
            scene.error = CharacterSetupScene.Text(canvas, "Error", "ROO7", Vector3.zero);
        }
    }

    public sealed class ShutdownNetwork : MonoBehaviour
    {
        public TMPro.TextMeshProUGUI error;
        // Seconds the error shows before the way back to the menu begins.
        public float wait = 2f;

        private void Start()
        {
            error.gameObject.SetActive(NetworkManager.instance.lastError != 0);
            Report.Out.WriteLine("   network shut down at {0:F1} s: error {1}", GameHost.Now, NetworkManager.instance.lastError);
        }

        private void Update()
        {
            wait -= Time.deltaTime;
            if (wait > 0f || NetworkManager.instance.status != BoltStatus.IS_STOPPED) return;
            NetworkManager.instance.isSinglePlayer = true;
            BoltLauncher.StartServer(UdpEndPoint.Parse("127.0.0.1:27000"));
            enabled = false;
        }
    }
}
