using UnityEngine;

/// <summary>
/// A key pose of a MovementSequencer (or a PlatformMovement waypoint): this object's transform at
/// the given time. A sequence that reaches an element marked pause stops there until the next
/// GotoAndPlay.
/// </summary>
public class MovementSequenceElement : MonoBehaviour
{
    public float time;
    public bool pause;
}
