using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A switch that locks on once: the first activation records who did it (-1 for no seat) and flips
/// the active state of each object in toggleObjects.
/// </summary>
public class Switch : MonoBehaviour
{
    public List<GameObject> toggleObjects = new List<GameObject>();
    public bool activated;
    public int activatedBy = -1;

    public void Activate(int onlineIndex)
    {
        if (activated)
        {
            return;
        }
        activated = true;
        activatedBy = onlineIndex;
        foreach (GameObject o in toggleObjects)
        {
            if (o != null)
            {
                o.SetActive(!o.activeSelf);
            }
        }
        AudioManager.instance.PlayActivateTile(transform);
    }
}
