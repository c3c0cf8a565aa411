using TMPro;
using UnityEngine;

/// <summary>
/// End-of-minigame banner: "The winner is" with the winner's name, or the draw text on a tie.
/// </summary>
public class WinnerCanvas : MonoBehaviour
{
    public TextMeshProUGUI theWinnerIs;
    public TextMeshProUGUI winnerName;
    public TextMeshProUGUI draw;
}
