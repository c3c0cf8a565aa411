/*
 * One selectable dialog line with its text and its selected and unselected colours.
 */
using UnityEngine;
using TMPro;

[System.Serializable]
public class TileDialogSelection {
    public TextMeshProUGUI selectionText;
    public Color unselectedColor;
    public Color selectedColor;

}
