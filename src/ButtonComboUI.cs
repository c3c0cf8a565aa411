/*
 * SetCharacters discards the previous prompts, then lays out new ControllerButton children centred
 * horizontally on this transform, spacing units apart, mapping each letter through ToButton.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a button sequence such as "AXBYA" as a row of controller button prompts, one child per
/// letter; characters holds them in order.
/// </summary>
public class ButtonComboUI : MonoBehaviour
{
    public List<GameObject> characters = new List<GameObject>();
    public float spacing = 40f;

    public void SetCharacters(string buttons)
    {
        foreach (GameObject c in characters)
        {
            // Entries may already be destroyed, so only live ones are destroyed; Clear then drops
            // every reference.
            if (c != null)
            {
                Destroy(c);
            }
        }
        characters.Clear();

        for (int i = 0; i < buttons.Length; i++)
        {
            GameObject c = new GameObject("Button " + i);
            c.transform.SetParent(transform, false);
            // Centres the row: for 3 letters and spacing 40, x is -40, 0 and 40.
            c.transform.localPosition = new Vector3((i - (buttons.Length - 1) * 0.5f) * spacing, 0f, 0f);
            ControllerButton prompt = c.AddComponent<ControllerButton>();
            prompt.button = ToButton(buttons[i]);
            characters.Add(c);
        }
    }

    private static ControllerLogicBase.Button ToButton(char letter)
    {
        switch (letter)
        {
            case 'A': return ControllerLogicBase.Button.A;
            case 'B': return ControllerLogicBase.Button.B;
            case 'X': return ControllerLogicBase.Button.X;
            case 'Y': return ControllerLogicBase.Button.Y;
            // The match is case-sensitive, so lower-case letters and any other character become
            // NONE.
            default: return ControllerLogicBase.Button.NONE;
        }
    }
}
