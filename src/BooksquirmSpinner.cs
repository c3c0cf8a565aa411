using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rotating Booksquirm spinner and its walls, by wall number. Without a list set, the walls
/// under it are used in hierarchy order.
/// </summary>
public class BooksquirmSpinner : MonoBehaviour
{
    public List<BooksquirmWall> walls = new List<BooksquirmWall>();

    void Awake()
    {
        if (walls.Count == 0)
        {
            walls.AddRange(GetComponentsInChildren<BooksquirmWall>(true));
        }
    }
}
