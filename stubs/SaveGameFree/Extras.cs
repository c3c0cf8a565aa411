// Stand-in for the SaveGameFree.Extras namespace (Save Game Free): src imports it but uses none of its types, so it only has to exist.
namespace SaveGameFree.Extras
{
    internal static class NamespaceMarker
    {
    }
}
