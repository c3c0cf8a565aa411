using TMPro;
using UnityEngine;

/// <summary>
/// The Ready row of a player's setup panel: shows whether the player is ready and highlights the
/// row while it is selected.
/// </summary>
public class ReadyText : MonoBehaviour
{
    public bool isReady;
    public bool isActive;

    public TextMeshProUGUI text;
    public string readyString = "Ready!";
    public string notReadyString = "Ready?";
    public Color readyColor = Color.green;
    public Color activeColor = Color.white;
    public Color inactiveColor = new Color(0.2f, 0.2f, 0.2f);

    private void Awake()
    {
        if (text == null)
        {
            text = GetComponent<TextMeshProUGUI>();
        }
    }

    private void Update()
    {
        if (text == null)
        {
            return;
        }
        text.text = isReady ? readyString : notReadyString;
        text.color = isReady ? readyColor : (isActive ? activeColor : inactiveColor);
    }
}
