using UnityEngine;

namespace Host
{
    /// <summary>
    /// "CandyBrawl": Goober Grab's walled floor, camera rig and round of goobers (GooberGrabScene.Round) with
    /// GameManager_CandyBrawl, and ten candies (Goober Grab's collectables) lying in two rows across the floor, before
    /// the goobers' spawns.
    /// </summary>
    public static class CandyBrawlScene
    {
        public static void Build()
        {
            GooberGrabScene.Round<GameManager_CandyBrawl>();
            for (int x = -6; x <= 6; x += 3)
            {
                CollectablePrefab.Place(new Vector3(x, 0.25f, 0f));
                CollectablePrefab.Place(new Vector3(x, 0.25f, 3f));
            }
        }
    }
}
