using TMPro;
using UnityEngine;

/// <summary>
/// One room slot of the online room browser: its labels, its door and whether it can be entered.
/// </summary>
public class RoomUI : MonoBehaviour
{
    public TextMeshProUGUI roomName;
    public TextMeshProUGUI roomMembers;
    public RotateTowards door;
    public bool disabled;
}
