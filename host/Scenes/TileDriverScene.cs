using UnityEngine;

namespace Host
{
    /// <summary>
    /// "TileDriver": a walled floor with a grid of 5 by 5 tiles on it, 3 units square and 4 apart, each a "Tile" trigger
    /// with the TileDriversVFX that shows its picture; the camera rig; the round (SceneParts.Round) of bumper cars in a
    /// row in front of the grid, waiting for the seed's confirmations; and GameManager_TileDriver with its tiles.
    /// </summary>
    public static class TileDriverScene
    {
        public static void Build()
        {
            SceneParts.Arena(new Vector3(28f, 1f, 28f));
            SceneParts.CameraRig(new Vector3(0f, 26f, -24f), Quaternion.Euler(50f, 0f, 0f));
            var game = SceneParts.Round<GameManager_TileDriver>(SceneParts.Canvas(), PlayerType.GooberBumpercar,
                new Vector3(-9f, BubblePrefab.Radius, -11f), new Vector3(6f, 0f, 0f), Quaternion.identity);
            game.useCustomWaiting = true;

            GameObject grid = SceneParts.Child(game.gameObject, "Tiles", new Vector3(0f, 0f, 2f));
            for (int z = -2; z <= 2; z++)
                for (int x = -2; x <= 2; x++)
                {
                    GameObject go = SceneParts.Child(grid, "Tile " + (game.tiles.Count + 1), new Vector3(4f * x, 0.25f, 4f * z));
                    BoxCollider trigger = go.AddComponent<BoxCollider>();
                    trigger.size = new Vector3(3f, 0.5f, 3f);
                    trigger.isTrigger = true;
                    go.AddComponent<ProcessTrigger>().id = "Tile";
                    go.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Tile" };
                    TileDriversVFX tile = go.AddComponent<TileDriversVFX>();
                    tile.tileIndex = game.tiles.Count;
                    game.tiles.Add(tile);
                }
        }
    }
}
