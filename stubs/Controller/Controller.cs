// Stand-in for the Controller namespace (imported beside DTT.TargetLocking): src imports it but uses none of its types, so it only has to exist.
namespace Controller
{
    internal static class NamespaceMarker
    {
    }
}
