/*
 * ScriptableObject asset with no logic, storing two serialized GameObject references, prefab and
 * lastTile.
 */
using UnityEngine;

public class BoardTileData : ScriptableObject
{
	public GameObject prefab;
	public GameObject lastTile;
}
