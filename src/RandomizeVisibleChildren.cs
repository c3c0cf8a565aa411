using UnityEngine;

/// <summary>
/// Shows one of its children, picked at random, and hides the rest (e.g. which dish is served).
/// </summary>
public class RandomizeVisibleChildren : MonoBehaviour
{
    void Start()
    {
        ChangeVisibleChild();
    }

    public void ChangeVisibleChild()
    {
        if (transform.childCount == 0)
        {
            return;
        }
        int shown = Random.Range(0, transform.childCount);
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(i == shown);
        }
    }
}
