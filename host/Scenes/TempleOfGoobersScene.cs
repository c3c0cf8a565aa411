using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// "TempleOfGoobers": the board (BoardScene) with a loop of 16 tiles round a square 5 tiles wide, walked anticlockwise
    /// from the middle of its south side, where the seats' pen is. Along it (by place in the loop, from 0): shops (2 and
    /// 10), pizza sellers (4 and 12), the trophy seller (6), the pizza taker (8, north middle), who gives a trophy for a
    /// pizza, and the battle tile (14, landing only); the others pay 300 to whoever ends a turn there.
    /// </summary>
    public static class TempleOfGoobersScene
    {
        public static void Build()
        {
            float s = BoardScene.TileSize;
            var places = new List<Vector3>();
            for (int x = 0; x <= 2; x++) places.Add(new Vector3(x * s, 0f, -2f * s));
            for (int z = -1; z <= 2; z++) places.Add(new Vector3(2f * s, 0f, z * s));
            for (int x = 1; x >= -2; x--) places.Add(new Vector3(x * s, 0f, 2f * s));
            for (int z = 1; z >= -2; z--) places.Add(new Vector3(-2f * s, 0f, z * s));
            places.Add(new Vector3(-s, 0f, -2f * s));

            TempleOfGoobers game = BoardScene.Board<TempleOfGoobers>(new Vector3(7f * s, 1f, 9f * s), places[0]);
            List<BG_Tile> tiles = BoardScene.Ring(game, places);
            BoardScene.Dialog(tiles[2], DialogType.SHOP);
            BoardScene.Dialog(tiles[4], DialogType.BUY_PIZZA);
            BoardScene.Dialog(tiles[6], DialogType.BUY_TROPHY);
            BoardScene.Dialog(tiles[8], DialogType.WILLY_PIZZA);
            BoardScene.Dialog(tiles[10], DialogType.SHOP);
            BoardScene.Dialog(tiles[12], DialogType.BUY_PIZZA);
            BoardScene.Dialog(tiles[14], DialogType.BATTLE_GAME);
        }
    }
}
