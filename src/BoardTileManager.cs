/*
 * Holds one board tile reference in lastTile, settable from the inspector.
 */
using UnityEngine;

public class BoardTileManager : MonoBehaviour
{
    public BG_Tile lastTile;
}
