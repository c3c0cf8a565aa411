using UnityEngine;

namespace Host
{
    /// <summary>
    /// "ShutdownNetwork", the scene Bolt's shutdown loads when a connection is lost: the camera, the error text
    /// (ROO7, "Could not connect. Returning to the menu...") and the game's ShutdownNetwork script; and, for the
    /// report, a line with the error the scene shows.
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
            canvas.AddComponent<ShutdownNetworkReport>();
        }
    }

    public sealed class ShutdownNetworkReport : MonoBehaviour
    {
        private void Start()
        {
            Report.Out.WriteLine("   network shut down at {0:F1} s: error {1}", GameHost.Now, NetworkManager.instance.lastError);
        }
    }
}
