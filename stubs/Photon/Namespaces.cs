// Stand-in for the ExitGames.Client.Photon and Photon.Pun namespaces (Photon Realtime, Photon PUN): src imports them but
// uses none of their types; these internal markers let the imports resolve.
namespace ExitGames.Client.Photon
{
    internal static class NamespaceMarker
    {
    }
}

namespace Photon.Pun
{
    internal static class NamespaceMarker
    {
    }
}
