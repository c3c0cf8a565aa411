using UnityEngine;

namespace Host
{
    /// <summary>
    /// "BoltSetup": where Bolt's BoltSetup listener registers the seats. The scene holds only its camera.
    /// </summary>
    public static class BoltSetupScene
    {
        public static void Build()
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
        }
    }
}
