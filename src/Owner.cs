using UnityEngine;

/// <summary>
/// The online seat an object belongs to, e.g. the thrower of a paper or the AI of a target
/// marker; -1 means nobody.
/// </summary>
public class Owner : MonoBehaviour
{
    public int index = -1;
}
