using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Holds references for one player's row on the post-game screen; no behaviour of its own.
/// </summary>
public class BG_PostGameUI : MonoBehaviour
{
    public Image backgroundPanel;
    public TextMeshProUGUI playerPlace;
    public TextMeshProUGUI playerScoreEquation;
    public TextMeshProUGUI playerScoreTotal;
    public RawImage playerRawImage;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
