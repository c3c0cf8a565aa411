using UnityEngine;

/// <summary>
/// The parts of a goober head that get the player colour, and the animator of its faces.
/// </summary>
public class Head : MonoBehaviour
{
    public GameObject head;
    public GameObject leftEyelid;
    public GameObject rightEyelid;
    public Animator headAnimator;
}
