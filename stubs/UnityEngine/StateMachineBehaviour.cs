// Stand-in for UnityEngine.StateMachineBehaviour (Unity engine): a script attached to animator states, told when one of them is entered and left.
using System;

namespace UnityEngine
{
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        // The animator this copy belongs to.
        [NonSerialized] internal Animator animator;

        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
