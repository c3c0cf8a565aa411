using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// "WillysPizzaParty": the board (BoardScene) with a loop of 18 tiles round a rectangle 7 tiles wide and 4 deep,
    /// walked anticlockwise from the middle of its south side, where the seats' pen is. Along it (by place in the loop,
    /// from 0): shops (2 and 16), pizza sellers (4 and 14), the trophy seller (7), Willy (9, north middle, his figure
    /// behind it), who takes a pizza for a trophy, and the battle tile (11, landing only); the others pay 300 to whoever
    /// ends a turn there.
    /// </summary>
    public static class WillysPizzaPartyScene
    {
        public static void Build()
        {
            float s = BoardScene.TileSize;
            var places = new List<Vector3>();
            for (int x = 0; x <= 3; x++) places.Add(new Vector3(x * s, 0f, -1.5f * s));
            for (int z = 0; z < 3; z++) places.Add(new Vector3(3f * s, 0f, (z - 0.5f) * s));
            for (int x = 2; x >= -3; x--) places.Add(new Vector3(x * s, 0f, 1.5f * s));
            for (int z = 2; z >= 0; z--) places.Add(new Vector3(-3f * s, 0f, (z - 1.5f) * s));
            for (int x = -2; x < 0; x++) places.Add(new Vector3(x * s, 0f, -1.5f * s));

            WillysPizzaParty game = BoardScene.Board<WillysPizzaParty>(new Vector3(8f * s, 1f, 10f * s), places[0]);
            List<BG_Tile> tiles = BoardScene.Ring(game, places);
            BoardScene.Dialog(tiles[2], DialogType.SHOP);
            BoardScene.Dialog(tiles[4], DialogType.BUY_PIZZA);
            BoardScene.Dialog(tiles[7], DialogType.BUY_TROPHY);
            BoardScene.Dialog(tiles[9], DialogType.WILLY_PIZZA);
            BoardScene.Dialog(tiles[11], DialogType.BATTLE_GAME);
            BoardScene.Dialog(tiles[14], DialogType.BUY_PIZZA);
            BoardScene.Dialog(tiles[16], DialogType.SHOP);

            var willy = new GameObject("Willy");
            willy.transform.position = places[9] + new Vector3(0f, 0f, s + 1f);
            game.willyAnimator = willy.AddComponent<Animator>();
        }
    }
}
