// Stand-in for the DG.Tweening namespace (DOTween): src imports it but uses none of its types, so it only has to exist.
namespace DG.Tweening
{
    internal static class NamespaceMarker
    {
    }
}
