using UnityEngine;

/// <summary>
/// One received movement input of a bubble goober, kept per frame and replayed when no new input
/// arrives.
/// </summary>
public class InputState
{
    public Vector3 movement;
}
