// Stand-in for BehaviorDesigner.Runtime.ExternalBehavior (Behavior Designer): a tree kept as an asset, that BehaviorTree components run.
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public abstract class ExternalBehavior : ScriptableObject
    {
    }
}
