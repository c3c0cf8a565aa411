// Stand-in for the Mono.Nat namespace (Mono.Nat port-mapping library): src imports it but uses none of its types; this
// internal marker lets the import resolve.
namespace Mono.Nat
{
    internal static class NamespaceMarker
    {
    }
}
