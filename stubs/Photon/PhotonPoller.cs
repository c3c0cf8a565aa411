// Stand-in for PhotonPoller (Photon Bolt's Photon platform): the Photon client of a Bolt peer on the Photon platform. There
// is no Photon cloud here, so the lobby is local: it is joined a moment after Bolt starts (as a connection to a region takes
// a moment) with the session list as it stands, a server's SetHostInfo makes the room (Joined), and shutdown disconnects.
// The instance is made by the first start on the Photon platform and kept, as Bolt keeps its poller.
using Bolt;
using Bolt.Matchmaking;
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;

namespace UdpKit
{
    public class PhotonPoller
    {
        public enum ConnectState
        {
            Idle,
        }

        private const float LobbyJoinSeconds = 1f;
        private float lobbyJoinTime = -1f;

        public ConnectState _connectState;

        public static PhotonPoller Instance { get; private set; }

        public LoadBalancingClient LoadBalancerClient { get; } = new LoadBalancingClient();

        // Replaces the token of the session this server publishes.
        public static void UpdateHostInfo(IProtocolToken token)
        {
            BoltMatchmaking.UpdateHostInfo(token);
        }

        internal static void Connect(PhotonPlatform platform)
        {
            if (Instance == null) Instance = new PhotonPoller();
            Instance._connectState = ConnectState.Idle;
            Instance.lobbyJoinTime = Time.time + LobbyJoinSeconds;
        }

        internal static void Poll()
        {
            PhotonPoller poller = Instance;
            if (poller == null || poller.lobbyJoinTime < 0f || Time.time < poller.lobbyJoinTime) return;
            poller.lobbyJoinTime = -1f;
            poller.LoadBalancerClient.State = ClientState.JoinedLobby;
            // Joining the lobby brings its room list.
            BoltMatchmaking.UpdateSessionList(BoltMatchmaking.sessions);
        }

        internal static void CreateRoom()
        {
            if (Instance != null && Instance.LoadBalancerClient.State == ClientState.JoinedLobby) Instance.LoadBalancerClient.State = ClientState.Joined;
        }

        internal static void Disconnect()
        {
            if (Instance == null) return;
            Instance.lobbyJoinTime = -1f;
            Instance.LoadBalancerClient.State = ClientState.Disconnected;
        }
    }
}
