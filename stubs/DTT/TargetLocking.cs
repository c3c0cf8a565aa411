// Stand-in for the DTT.TargetLocking namespace (DTT Target Locking): src imports it but uses none of its types, so it only has to exist.
namespace DTT.TargetLocking
{
    internal static class NamespaceMarker
    {
    }
}
