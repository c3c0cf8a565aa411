// Stand-in for the deVoid.UIFramework namespace (deVoid UI Framework): src imports it but uses none of its types, so it only has to exist.
namespace deVoid.UIFramework
{
    internal static class NamespaceMarker
    {
    }
}
