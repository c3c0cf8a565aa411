// Stand-in for RootMotion.FinalIK.LookAtIK (Final IK): turns a character's head towards a point, by the solver's
// weight. Nothing is drawn, so the weight is kept as set.
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class LookAtIK : MonoBehaviour
    {
        public IKSolverLookAt solver = new IKSolverLookAt();
    }
}
