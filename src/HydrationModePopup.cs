using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drinking-game prompt: a name line for a single drinker, or one icon per seat (p1..p4) when
/// several drink at once.
/// </summary>
public class HydrationModePopup : MonoBehaviour
{
    public TextMeshProUGUI text;
    public Image p1;
    public Image p2;
    public Image p3;
    public Image p4;
}
