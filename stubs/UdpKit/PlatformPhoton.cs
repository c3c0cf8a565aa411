// Stand-in for the UdpKit.Platform.Photon namespace (Photon Bolt's Photon platform): src imports it but uses none of its
// types; this internal marker lets the import resolve.
namespace UdpKit.Platform.Photon
{
    internal static class NamespaceMarker
    {
    }
}
