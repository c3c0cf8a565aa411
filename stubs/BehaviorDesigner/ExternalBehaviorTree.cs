// Stand-in for BehaviorDesigner.Runtime.ExternalBehaviorTree (Behavior Designer): the asset type of a behaviour tree.
namespace BehaviorDesigner.Runtime
{
    public class ExternalBehaviorTree : ExternalBehavior
    {
    }
}
