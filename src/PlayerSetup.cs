/*
 * Rebuilds a UI Text every frame to list the A-button state that ControllerInput reports for each
 * of four player slots.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerSetup : MonoBehaviour
{
    public Text text;
    void Start()
    {

    }

    void Update()
    {
        text.text = string.Empty;

        for (int i = 0; i < 4; i++)
        {
            text.text += "Player[" + i + "] " + ControllerInput.instance.GetButton("A", i) + "\n";

        }

    }
}
