// Stand-in for UnityEngine.AnimatorStateInfo (Unity engine): the state an Animator layer is in and how far through it.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(int fullPathHash, float normalizedTime)
        {
            this.fullPathHash = fullPathHash;
            this.normalizedTime = normalizedTime;
        }

        // Animator.StringToHash of the state's full path, e.g. "Base Layer.Punch".
        public int fullPathHash { get; }
        // Time in the state over its length: 0 on entry, 1 after one play-through, and on past 1.
        public float normalizedTime { get; }
    }
}
