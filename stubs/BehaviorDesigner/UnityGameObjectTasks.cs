// Stand-in for the BehaviorDesigner.Runtime.Tasks.Unity.UnityGameObject namespace (Behavior Designer): src imports it but uses none of its tasks, so it only has to exist.
namespace BehaviorDesigner.Runtime.Tasks.Unity.UnityGameObject
{
    internal static class NamespaceMarker
    {
    }
}
