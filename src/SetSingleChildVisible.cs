/*
 * Shows only the listed object at index and hides all the others; an index out of range throws
 * after every object has been hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class SetSingleChildVisible : MonoBehaviour
{
    public List<GameObject> children = new List<GameObject>();

    public void SetVisible(int index)
    {
        for (int i = 0; i < children.Count; i++)
        {
            children[i].SetActive(false);
        }

        children[index].SetActive(true);
    }
}
