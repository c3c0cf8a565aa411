using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One street house of Paperboy, dressed from the shared seeded draws so every peer builds the same
/// street: wall colour, which props stand in the yard, and whether (and which) car is parked.
/// </summary>
public class Paperboy_House : MonoBehaviour
{
    public List<Renderer> wallRenderers = new List<Renderer>();
    public List<Color> colours = new List<Color>();
    public List<GameObject> props = new List<GameObject>();
    public List<GameObject> cars = new List<GameObject>();
    /// <summary>
    /// A car is parked when the draw is below this.
    /// </summary>
    public float carChance = 0.5f;

    public void RandomizeColours(int colourIndex)
    {
        if (colours.Count == 0)
        {
            return;
        }
        Color c = colours[colourIndex % colours.Count];
        foreach (Renderer r in wallRenderers)
        {
            r.material.color = c;
        }
    }

    /// <summary>
    /// Each value shows (1) or hides (0) the prop of that number.
    /// </summary>
    public void RandomizeProps(int prop0, int prop1, int prop2, int prop3)
    {
        int[] shown = { prop0, prop1, prop2, prop3 };
        for (int i = 0; i < props.Count && i < shown.Length; i++)
        {
            props[i].SetActive(shown[i] == 1);
        }
    }

    public void RandomizeCars(float chance, int carIndex)
    {
        for (int i = 0; i < cars.Count; i++)
        {
            cars[i].SetActive(false);
        }
        if (cars.Count > 0 && chance < carChance)
        {
            cars[carIndex % cars.Count].SetActive(true);
        }
    }
}
