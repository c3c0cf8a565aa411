// Stand-in for Bolt.Matchmaking (Photon Bolt): the sessions of this peer — the list seen while browsing (empty until a lobby
// or transport reports sessions) and the session this server publishes with SetHostInfo.
using System;
using UdpKit;

namespace Bolt.Matchmaking
{
    internal static class BoltMatchmaking
    {
        internal static Map<Guid, UdpSession> sessions = new Map<Guid, UdpSession>();
        internal static UdpSession hosted;

        internal static void UpdateSessionList(Map<Guid, UdpSession> sessionList)
        {
            sessions = sessionList ?? new Map<Guid, UdpSession>();
            BoltRuntime.Raise(l => l.SessionListUpdated(sessions));
        }

        internal static void SetHostInfo(string serverName, IProtocolToken token)
        {
            if (!BoltRuntime.running || !BoltRuntime.isServer)
            {
                UnityEngine.Debug.LogError("Only a running Bolt server can publish its session.");
                return;
            }
            hosted = new UdpSession(Guid.NewGuid(), serverName, UdpSessionSource.Photon, BoltRuntime.localEndPoint, token);
            PhotonPoller.CreateRoom();
        }

        internal static void UpdateHostInfo(IProtocolToken token)
        {
            if (hosted != null) hosted.token = token;
        }

        internal static void Clear()
        {
            sessions = new Map<Guid, UdpSession>();
            hosted = null;
        }
    }
}
