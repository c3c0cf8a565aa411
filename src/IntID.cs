using UnityEngine;

/// <summary>
/// A number that identifies this object among its kind, e.g. the order of a race checkpoint.
/// </summary>
public class IntID : MonoBehaviour
{
    public int id;
}
