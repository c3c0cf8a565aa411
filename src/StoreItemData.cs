using System;
using UnityEngine;

/// <summary>
/// One board-game shop item: localization ids for its name and description, its price in board
/// money and its icon.
/// </summary>
[Serializable]
public class StoreItemData
{
    public string itemName;
    public string itemDesc;
    public int cost;
    public Texture icon;
}
