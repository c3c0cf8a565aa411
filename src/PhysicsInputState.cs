using UnityEngine;

/// <summary>
/// The stick direction and dash press of a physics-ball goober for one physics frame.
/// </summary>
public class PhysicsInputState
{
    public int onlineIndex;
    public int frame;
    public Vector2 inputDir;
    public bool dash;
}
