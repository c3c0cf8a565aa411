using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The looks of a health pickup; ChangeModel shows the next one (e.g. full, then used up).
/// </summary>
public class HealthModel : MonoBehaviour
{
    public List<GameObject> models = new List<GameObject>();
    public int current;

    public void ChangeModel()
    {
        if (models.Count == 0)
        {
            return;
        }
        current = (current + 1) % models.Count;
        for (int i = 0; i < models.Count; i++)
        {
            models[i].SetActive(i == current);
        }
    }
}
