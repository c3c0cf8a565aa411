using UnityEngine;

/// <summary>
/// A menu value stored as an index; a DynamicText on the same object shows it.
/// </summary>
public class IndexProperty : MonoBehaviour
{
    public int index;
}
