/*
 * Flags whether its animator state is active: isInState is set true on enter and false on exit,
 * and stateName is only stored.
 */
using UnityEngine;

public class SubStateMonitor : StateMachineBehaviour
{
    [SerializeField] public string stateName;
    [SerializeField] public bool isInState;

    public override void OnStateEnter(Animator anim, AnimatorStateInfo stateInfo, int layerIndex)
    {
        isInState = true;
    }

    public override void OnStateExit(Animator anim, AnimatorStateInfo stateInfo, int layerIndex)
    {
        isInState = false;
    }
}
