// Stand-in for PhotonPoller (Photon Bolt's Photon platform): the Photon client of a Bolt peer on the Photon platform. The
// Photon cloud is a game's server, not rebuilt here: its room list is a folder on this machine that the host names
// (roomFolder), shared by the instances that should see each other's rooms. The lobby is joined a moment after Bolt starts
// (as a connection to a region takes a moment); a server's SetHostInfo makes its room (Joined) and keeps the room's file
// fresh with its token; a client in the lobby reads the fresh room files and reports the list when it changes. The poller
// lives as long as the Bolt session it was made for: shutdown takes the room away and the poller with it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        // Rooms are refreshed and read this often, and a room file older than RoomLifeSeconds is a server gone.
        private const double RoomRefreshSeconds = 0.5, RoomLifeSeconds = 3;
        private float lobbyJoinTime = -1f;
        private DateTime lastRoomPoll;
        private string listed = "";

        public ConnectState _connectState;

        // The folder of the room list (the host sets it).
        public static string roomFolder;

        public static PhotonPoller Instance { get; private set; }

        public LoadBalancingClient LoadBalancerClient { get; } = new LoadBalancingClient();

        // Replaces the token of the session this server publishes.
        public static void UpdateHostInfo(IProtocolToken token)
        {
            BoltMatchmaking.UpdateHostInfo(token);
        }

        internal static void Connect(PhotonPlatform platform)
        {
            Instance = new PhotonPoller();
            Instance._connectState = ConnectState.Idle;
            Instance.lobbyJoinTime = Time.time + LobbyJoinSeconds;
            Instance.listed = "";
        }

        internal static void Poll()
        {
            PhotonPoller poller = Instance;
            if (poller == null) return;
            if (poller.lobbyJoinTime >= 0f && Time.time >= poller.lobbyJoinTime)
            {
                poller.lobbyJoinTime = -1f;
                poller.LoadBalancerClient.State = ClientState.JoinedLobby;
                // Joining the lobby brings its room list.
                poller.ReadRooms(true);
            }
            if (poller.LoadBalancerClient.State == ClientState.Disconnected || (DateTime.UtcNow - poller.lastRoomPoll).TotalSeconds < RoomRefreshSeconds) return;
            poller.lastRoomPoll = DateTime.UtcNow;
            if (BoltMatchmaking.hosted != null) WriteRoom(BoltMatchmaking.hosted);
            else if (!BoltRuntime.isServer && poller.LoadBalancerClient.State == ClientState.JoinedLobby) poller.ReadRooms(false);
        }

        internal static void CreateRoom()
        {
            if (Instance != null && Instance.LoadBalancerClient.State == ClientState.JoinedLobby) Instance.LoadBalancerClient.State = ClientState.Joined;
            WriteRoom(BoltMatchmaking.hosted);
        }

        internal static void Disconnect()
        {
            if (BoltMatchmaking.hosted != null) File.Delete(RoomFile(BoltMatchmaking.hosted.Id));
            if (Instance == null) return;
            Instance.LoadBalancerClient.State = ClientState.Disconnected;
            Instance = null;
        }

        private static string RoomFile(Guid id)
        {
            return Path.Combine(roomFolder, id + ".room");
        }

        private static void WriteRoom(UdpSession room)
        {
            var packet = new UdpPacket();
            packet.WriteString(room.HostName);
            packet.WriteInt(room.LanEndPoint.port);
            BoltTransport.WriteToken(packet, room.token);
            Directory.CreateDirectory(roomFolder);
            string file = RoomFile(room.Id);
            File.WriteAllBytes(file + ".new", packet.ToArray());
            File.Move(file + ".new", file, true);
        }

        // The fresh rooms of the folder, as Bolt's session list; raises SessionListUpdated when the list changed (or always).
        private void ReadRooms(bool always)
        {
            var rooms = new List<KeyValuePair<Guid, UdpSession>>();
            string seen = "";
            if (Directory.Exists(roomFolder))
                foreach (string file in Directory.GetFiles(roomFolder, "*.room").OrderBy(f => f, StringComparer.Ordinal))
                {
                    try
                    {
                        if ((DateTime.UtcNow - File.GetLastWriteTimeUtc(file)).TotalSeconds > RoomLifeSeconds) continue;
                        byte[] data = File.ReadAllBytes(file);
                        var packet = new UdpPacket(data);
                        var id = Guid.Parse(Path.GetFileNameWithoutExtension(file));
                        string name = packet.ReadString();
                        var endpoint = new UdpEndPoint(System.Net.IPAddress.Loopback, packet.ReadInt());
                        rooms.Add(new KeyValuePair<Guid, UdpSession>(id, new UdpSession(id, name, UdpSessionSource.Photon, endpoint, BoltTransport.ReadToken(packet))));
                        seen += id + Convert.ToBase64String(data);
                    }
                    catch (IOException)
                    {
                    }
                }
            if (!always && seen == listed) return;
            listed = seen;
            BoltMatchmaking.UpdateSessionList(new Map<Guid, UdpSession>(rooms));
        }
    }
}
