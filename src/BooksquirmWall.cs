using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One wall of the Booksquirm spinner: the blocks that are shown or removed to leave gaps. Without
/// a list set, its children are the blocks.
/// </summary>
public class BooksquirmWall : MonoBehaviour
{
    public List<GameObject> blocks = new List<GameObject>();

    void Awake()
    {
        if (blocks.Count == 0)
        {
            foreach (Transform child in transform)
            {
                blocks.Add(child.gameObject);
            }
        }
    }
}
