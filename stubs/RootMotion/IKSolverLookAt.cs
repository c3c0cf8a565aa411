// Stand-in for RootMotion.FinalIK.IKSolverLookAt (Final IK): the look-at solver's settings; IKPositionWeight blends
// from the animated pose (0) to looking fully at the target (1).
namespace RootMotion.FinalIK
{
    public class IKSolverLookAt
    {
        public float IKPositionWeight = 1f;
    }
}
