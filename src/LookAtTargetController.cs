using UnityEngine;
using RootMotion.FinalIK;

/// <summary>
/// Limits how strongly the goober's head turns toward what it looks at: the LookAt IK weight never
/// goes above strength (0 keeps the head still).
/// </summary>
public class LookAtTargetController : MonoBehaviour
{
    public float strength = 1f;

    void LateUpdate()
    {
        LookAtIK ik = GetComponentInParent<LookAtIK>();
        if (ik != null)
        {
            ik.solver.IKPositionWeight = Mathf.Min(ik.solver.IKPositionWeight, strength);
        }
    }
}
