using UnityEngine;

/// <summary>
/// Sits on the root of a goober and points at the child that carries its controller, model and
/// physics.
/// </summary>
public class Character : MonoBehaviour
{
    public GameObject character;
}
