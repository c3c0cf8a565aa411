using UnityEngine;

namespace Host
{
    /// <summary>
    /// Boulder Dash's rocks. The rock (BoltPrefabs.Networked_Rock): a heavy ball the server rolls from the spawn, sized
    /// by its ObjectScaleToken (Collectable), whose ProcessCollision ("Rock") tells the game manager what it hit. The
    /// head rock (BoltPrefabs.Networked_Rock_Head): Spleef's falling head (FallingHeadPrefab) as heavy as a rock, which
    /// the server rolls for a downed seat, coloured as that seat's head (SetHeadColor), and which that seat steers.
    /// </summary>
    public static class RockPrefab
    {
        private const float Mass = 20f;

        public static GameObject Build()
        {
            var root = new GameObject("Rock");
            root.SetActive(false);
            root.AddComponent<BoltEntity>();
            root.AddComponent<Rigidbody>().mass = Mass;
            root.AddComponent<SphereCollider>().radius = 0.5f;
            root.AddComponent<ProcessCollision>().id = "Rock";
            root.AddComponent<Collectable>();
            return root;
        }

        public static GameObject BuildHead()
        {
            GameObject root = FallingHeadPrefab.Build();
            root.name = "Head Rock";
            root.GetComponent<Rigidbody>().mass = Mass;
            root.GetComponent<ProcessCollision>().id = "Rock";
            return root;
        }
    }
}
