// Stand-in for the com.ootii.Helpers namespace (ootii): src imports it but uses none of its types, so it only has to exist.
namespace com.ootii.Helpers
{
    internal static class NamespaceMarker
    {
    }
}
