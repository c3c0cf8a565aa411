using UnityEngine;
using TMPro;

/** 
 * Signpost script for PizzaParty
 * 
 * 
 * */

public class PizzaSignpost : MonoBehaviour
{
    public TextMeshProUGUI text;
    public BG_Tile tile;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Shows nothing new until a tile is assigned, and keeps the last text when the tile has no
        // item entry.
        if (tile != null)
        {
            int tileIndex = tile.tileIndex;
            if (GamesManager.instance.boardGameTileItems.ContainsKey(tileIndex))
            {
                int item = GamesManager.instance.boardGameTileItems[tileIndex];
                text.text = item.ToString();
            }
        }
    }
}
