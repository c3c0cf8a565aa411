using UnityEngine;

/// <summary>
/// Marks a collider's object as a part of obj (the goober or prop a hit on this part should reach).
/// Its own tag tells what the part belongs to, e.g. "Chicken".
/// </summary>
public class TagForwarder : MonoBehaviour
{
    public GameObject obj;
}
