// Stand-in for Bolt's network layer (Photon Bolt over UdpKit): carries a Bolt session between game instances on this
// machine, over UDP on the loopback address. It feeds BoltRuntime, the one dispatcher: connect requests with their tokens,
// accept and refuse, global events by their GlobalTargets, the server's scene loads, and entities (created by their owner,
// with their attach token, their state properties, bound transforms and triggers). A peer that says goodbye or goes quiet
// raises Disconnected on the other side. The instances run faster than real time, so connected peers keep their clocks
// together (one that gets ahead of another waits for it), a connect attempt waits for its answer in real time, and a
// server that waits for its first player (its room published, or started on its address) runs in real time. Bolt opens a
// socket only when started on the Photon platform or with a config (the online and BoltMenu starts); the plain
// single-player server stays a lone peer.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UdpKit;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace Bolt
{
    internal static class BoltTransport
    {
        private enum Kind { ConnectRequest, Accept, Refuse, Event, Scene, Create, State, Trigger, Destroy, KeepAlive, Goodbye }

        private const double KeepAliveSeconds = 0.1, TimeoutSeconds = 5, ConnectSeconds = 3, ResendSeconds = 0.5, LeadSeconds = 0.25;

        internal sealed class Peer
        {
            public BoltConnection connection;
            public double heard;
            public float remoteTime;
            public float connectedAt;
            public readonly Dictionary<NetworkId, byte[]> sent = new Dictionary<NetworkId, byte[]>();
        }

        private static UdpClient socket;
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static readonly Dictionary<UdpEndPoint, Peer> peers = new Dictionary<UdpEndPoint, Peer>();
        private static (UdpEndPoint endpoint, IProtocolToken token, double started, double sent)? connecting;
        private static readonly List<(UdpEndPoint from, byte[] data)> heldBack = new List<(UdpEndPoint, byte[])>();
        private static double lastKeepAlive;
        // While a published server waits for its first player: the real and game times it began waiting at.
        private static (double real, float game)? alone;
        private static bool joined;
        // This peer's number in network ids (0 on the server, the connection id the server gave a client).
        internal static uint localPeer;

        internal static bool Open { get { return socket != null; } }

        internal static void Start(UdpEndPoint endpoint)
        {
            try
            {
                // This stub binds only to the loopback address, so only game instances on this
                // machine can reach it, unlike Photon Bolt, which can connect peers on other
                // hosts.
                socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, endpoint.port));
                socket.Client.Blocking = false;
            }
            catch (SocketException e)
            {
                Debug.LogWarning("Bolt can't open port " + endpoint.port + " (" + e.Message + "); it runs without connections.");
                socket = null;
            }
            localPeer = 0;
            joined = false;
        }

        internal static void Stop()
        {
            if (socket == null) return;
            foreach (UdpEndPoint endpoint in peers.Keys.ToArray()) SendTo(endpoint, Packet(Kind.Goodbye));
            socket.Close();
            socket = null;
            peers.Clear();
            heldBack.Clear();
            connecting = null;
            alone = null;
        }

        internal static UdpEndPoint LocalEndPoint()
        {
            return new UdpEndPoint(IPAddress.Loopback, ((IPEndPoint)socket.Client.LocalEndPoint).Port);
        }

        // ---- connecting ----

        internal static void Connect(UdpEndPoint endpoint, IProtocolToken token)
        {
            // Only the port of the given endpoint is kept and the address is replaced by loopback,
            // whereas Photon Bolt connects to the address it is given.
            endpoint = new UdpEndPoint(IPAddress.Loopback, endpoint.port);
            connecting = (endpoint, token, clock.Elapsed.TotalSeconds, 0d);
        }

        internal static void Accept(UdpEndPoint endpoint, BoltConnection connection)
        {
            peers[endpoint] = new Peer { connection = connection, heard = clock.Elapsed.TotalSeconds, connectedAt = Time.time };
            joined = true;
            UdpPacket packet = Packet(Kind.Accept);
            packet.WriteInt((int)connection.ConnectionId);
            WriteToken(packet, connection.AcceptToken);
            SendTo(endpoint, packet);
            if (BoltRuntime.currentScene != null) SendTo(endpoint, ScenePacket(BoltRuntime.currentScene));
        }

        internal static void Refuse(UdpEndPoint endpoint, IProtocolToken token)
        {
            UdpPacket packet = Packet(Kind.Refuse);
            WriteToken(packet, token);
            SendTo(endpoint, packet);
        }

        // ---- sending ----

        internal static void SendEvent(Event evnt, Peer from)
        {
            // A client sends every event to the server, which passes Everyone and AllClients on to the other clients.
            if (socket == null || (BoltRuntime.isServer && evnt.targets == GlobalTargets.OnlyServer)) return;
            UdpPacket packet = Packet(Kind.Event);
            packet.WriteString(evnt.GetType().FullName);
            packet.WriteInt((int)evnt.targets);
            foreach (PropertyInfo property in EventProperties(evnt.GetType())) WriteValue(packet, property.PropertyType, property.GetValue(evnt));
            foreach (Peer peer in peers.Values.ToArray())
                if (peer != from) SendTo(peer.connection.remoteEndPoint, packet);
        }

        internal static void SendScene(string scene)
        {
            foreach (UdpEndPoint endpoint in peers.Keys.ToArray()) SendTo(endpoint, ScenePacket(scene));
        }

        internal static void SendTrigger(NetworkState state, string name)
        {
            if (state.entity == null || !state.entity.attached) return;
            UdpPacket packet = Packet(Kind.Trigger);
            packet.WriteULong(state.entity.id.value);
            packet.WriteString(name);
            foreach (Peer peer in peers.Values.ToArray())
                if (peer.connection != state.entity.source && peer.sent.ContainsKey(state.entity.id)) SendTo(peer.connection.remoteEndPoint, packet);
        }

        internal static void Detached(BoltEntity entity)
        {
            foreach (Peer peer in peers.Values.ToArray())
                if (peer.sent.Remove(entity.id))
                {
                    UdpPacket packet = Packet(Kind.Destroy);
                    packet.WriteULong(entity.id.value);
                    SendTo(peer.connection.remoteEndPoint, packet);
                }
        }

        // Each Bolt frame: every entity this peer knows goes to the peers that don't have it yet, and its state to those
        // whose copy is out of date. A client sends its own entities; the server sends all but a client's own back to it.
        internal static void Sync(IEnumerable<BoltEntity> entities)
        {
            if (socket == null || BoltRuntime.loadingScene != null) return;
            foreach (BoltEntity entity in entities)
            {
                if (!entity || !entity.attached || (!BoltRuntime.isServer && !entity.owner)) continue;
                // Every change resends the whole state. It is built by reflection over the state's
                // public properties in name order, so both sides must list the same properties.
                // Photon Bolt instead sends only the changed properties, using the serializers of
                // its compiled state definitions.
                byte[] state = StateBytes(entity);
                foreach (Peer peer in peers.Values)
                {
                    if (peer.connection == entity.source) continue;
                    bool known = peer.sent.TryGetValue(entity.id, out byte[] last);
                    if (known && last.SequenceEqual(state)) continue;
                    UdpPacket packet = Packet(known ? Kind.State : Kind.Create);
                    packet.WriteULong(entity.id.value);
                    if (!known)
                    {
                        packet.WriteInt(entity.prefabId.Value);
                        WriteToken(packet, entity.token);
                        packet.WriteVector3(entity.transform.position);
                        WriteValue(packet, typeof(Quaternion), entity.transform.rotation);
                    }
                    packet.WriteBytes(state);
                    SendTo(peer.connection.remoteEndPoint, packet);
                    peer.sent[entity.id] = state;
                }
            }
        }

        // ---- receiving ----

        // Run each update: takes what came in, keeps the connections alive and drops the silent ones, and waits for a
        // peer that is behind.
        internal static void Poll()
        {
            if (socket == null) return;
            Receive();
            // A connect attempt waits, in real time, for the server's answer (or fails).
            while (connecting is var (endpoint, token, started, sent))
            {
                double now = clock.Elapsed.TotalSeconds;
                if (now - started > ConnectSeconds)
                {
                    connecting = null;
                    BoltRuntime.Raise(l => l.ConnectFailed(endpoint, token));
                }
                else if (now - sent > ResendSeconds)
                {
                    UdpPacket packet = Packet(Kind.ConnectRequest);
                    WriteToken(packet, token);
                    SendTo(endpoint, packet);
                    connecting = (endpoint, token, started, now);
                }
                System.Threading.Thread.Sleep(1);
                Receive();
            }
            double time = clock.Elapsed.TotalSeconds;
            if (time - lastKeepAlive > KeepAliveSeconds)
            {
                lastKeepAlive = time;
                foreach (UdpEndPoint to in peers.Keys.ToArray()) SendTo(to, Packet(Kind.KeepAlive));
            }
            foreach (var pair in peers.ToArray())
                if (time - pair.Value.heard > TimeoutSeconds) Drop(pair.Key);
            if (BoltRuntime.isServer && !joined && (Bolt.Matchmaking.BoltMatchmaking.hosted != null || !(BoltRuntime.platform is PhotonPlatform)))
            {
                if (alone == null) alone = (time, Time.time);
                double ahead = (Time.time - alone.Value.game) - (clock.Elapsed.TotalSeconds - alone.Value.real);
                // When game time has run ahead of real time since the wait began, the main thread
                // sleeps off the difference. For example, 2 game seconds against 1.5 real seconds
                // gives a 500 ms sleep. Photon Bolt does not pace the game loop like this.
                if (ahead > 0) System.Threading.Thread.Sleep((int)(ahead * 1000));
            }
            else alone = null;
            // Wait while this peer is ahead of one it is connected to.
            while (socket != null && BoltRuntime.loadingScene == null && peers.Values.Any(p => Elapsed(p) > p.remoteTime + LeadSeconds))
            {
                System.Threading.Thread.Sleep(1);
                Receive();
                if (peers.Values.Any(p => clock.Elapsed.TotalSeconds - p.heard > TimeoutSeconds)) break;
            }
        }

        private static float Elapsed(Peer peer)
        {
            return Time.time - peer.connectedAt;
        }

        private static void Receive()
        {
            while (socket != null && socket.Available > 0)
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                byte[] data;
                try
                {
                    data = socket.Receive(ref from);
                }
                catch (SocketException)
                {
                    continue;
                }
                var endpoint = new UdpEndPoint(from.Address, from.Port);
                try
                {
                    Handle(endpoint, data);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static void Handle(UdpEndPoint endpoint, byte[] data)
        {
            var packet = new UdpPacket(data);
            var kind = (Kind)packet.ReadInt();
            float remoteTime = packet.ReadFloat();
            peers.TryGetValue(endpoint, out Peer peer);
            if (peer != null)
            {
                peer.heard = clock.Elapsed.TotalSeconds;
                peer.remoteTime = remoteTime;
            }
            switch (kind)
            {
                case Kind.ConnectRequest:
                    if (BoltRuntime.isServer && peer == null && !BoltRuntime.connectRequests.ContainsKey(endpoint))
                        BoltRuntime.ReceiveConnectRequest(endpoint, ReadToken(packet));
                    break;
                case Kind.Accept:
                    if (connecting == null || !connecting.Value.endpoint.Equals(endpoint)) break;
                    localPeer = (uint)packet.ReadInt();
                    var server = new BoltConnection(localPeer, endpoint, connecting.Value.token, ReadToken(packet));
                    connecting = null;
                    peers[endpoint] = new Peer { connection = server, heard = clock.Elapsed.TotalSeconds, remoteTime = 0f, connectedAt = Time.time };
                    BoltRuntime.serverConnection = server;
                    BoltRuntime.Raise(l => l.Connected(server));
                    break;
                case Kind.Refuse:
                    if (connecting == null || !connecting.Value.endpoint.Equals(endpoint)) break;
                    connecting = null;
                    IProtocolToken refuseToken = ReadToken(packet);
                    BoltRuntime.Raise(l => l.ConnectRefused(endpoint, refuseToken));
                    break;
                case Kind.Goodbye:
                    if (peer != null) Drop(endpoint);
                    break;
                case Kind.KeepAlive:
                    break;
                default:
                    if (peer == null) break;
                    if (BoltRuntime.loadingScene != null && kind != Kind.Scene && kind != Kind.Event)
                    {
                        // Entities of the scene the server loaded come once this peer has loaded it too.
                        heldBack.Add((endpoint, data));
                        break;
                    }
                    HandleSession(peer, kind, packet);
                    break;
            }
        }

        // The messages of a connected peer.
        private static void HandleSession(Peer peer, Kind kind, UdpPacket packet)
        {
            switch (kind)
            {
                case Kind.Event:
                    Type type = FindType(packet.ReadString());
                    var targets = (GlobalTargets)packet.ReadInt();
                    // The event is rebuilt by reflection: its type is found by full name in any
                    // loaded assembly, constructed with its targets, and given its declared
                    // writable properties in name order. Sender and receiver therefore need the
                    // same event class.
                    var evnt = (Event)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new object[] { targets }, null);
                    foreach (PropertyInfo property in EventProperties(type)) property.SetValue(evnt, ReadValue(packet, property.PropertyType));
                    if (BoltRuntime.isServer && targets != GlobalTargets.OnlyServer) SendEvent(evnt, peer);
                    if (!BoltRuntime.isServer || targets != GlobalTargets.AllClients) BoltRuntime.Deliver(evnt, peer.connection);
                    break;
                case Kind.Scene:
                    BoltRuntime.LoadLocal(packet.ReadString());
                    break;
                case Kind.Create:
                {
                    var id = new NetworkId(packet.ReadULong());
                    var prefabId = new PrefabId(packet.ReadInt());
                    IProtocolToken token = ReadToken(packet);
                    Vector3 position = packet.ReadVector3();
                    var rotation = (Quaternion)ReadValue(packet, typeof(Quaternion));
                    if (BoltRuntime.FindEntity(id) != null) break;
                    GameObject template = BoltRuntime.Template(prefabId);
                    if (template == null) break;
                    GameObject clone = Object.Instantiate(template, position, rotation);
                    BoltEntity entity = clone.GetComponent<BoltEntity>();
                    if (!entity) entity = clone.AddComponent<BoltEntity>();
                    if (!clone.activeSelf) clone.SetActive(true);
                    entity.source = peer.connection;
                    entity.state = null;
                    // The state arrives before Attached, as Bolt's first packet of an entity carries it.
                    ApplyState(entity, ReadState(packet), prefabId, token, id);
                    break;
                }
                case Kind.State:
                {
                    BoltEntity entity = BoltRuntime.FindEntity(new NetworkId(packet.ReadULong()));
                    byte[] state = ReadState(packet);
                    if (entity != null && !entity.owner) ApplyState(entity, state, entity.prefabId, null, entity.id);
                    break;
                }
                case Kind.Trigger:
                {
                    BoltEntity entity = BoltRuntime.FindEntity(new NetworkId(packet.ReadULong()));
                    string name = packet.ReadString();
                    if (entity == null || entity.state == null) break;
                    if (BoltRuntime.isServer)
                        foreach (Peer other in peers.Values)
                            if (other != peer && other.sent.ContainsKey(entity.id))
                            {
                                UdpPacket forward = Packet(Kind.Trigger);
                                forward.WriteULong(entity.id.value);
                                forward.WriteString(name);
                                SendTo(other.connection.remoteEndPoint, forward);
                            }
                    // A trigger runs the state's property named "On" plus the trigger name, when
                    // that property holds an Action. Without it, the trigger is forwarded (on the
                    // server) but does nothing locally.
                    var callback = entity.state.GetType().GetProperty("On" + name)?.GetValue(entity.state) as Action;
                    if (callback != null) callback();
                    break;
                }
                case Kind.Destroy:
                {
                    BoltEntity entity = BoltRuntime.FindEntity(new NetworkId(packet.ReadULong()));
                    if (entity != null && !entity.owner)
                    {
                        BoltRuntime.Detach(entity);
                        Object.Destroy(entity.gameObject);
                    }
                    break;
                }
            }
        }

        // After this peer's scene load: what the server sent for the new scene meanwhile.
        internal static void SceneLoaded()
        {
            var held = heldBack.ToArray();
            heldBack.Clear();
            foreach (var (from, data) in held)
            {
                var packet = new UdpPacket(data);
                var kind = (Kind)packet.ReadInt();
                packet.ReadFloat();
                if (peers.TryGetValue(from, out Peer peer)) HandleSession(peer, kind, packet);
            }
        }

        private static void Drop(UdpEndPoint endpoint)
        {
            if (!peers.TryGetValue(endpoint, out Peer peer)) return;
            peers.Remove(endpoint);
            BoltRuntime.Dropped(peer.connection);
        }

        // ---- states ----

        private static byte[] ReadState(UdpPacket packet)
        {
            return packet.ReadBytes();
        }

        private static byte[] StateBytes(BoltEntity entity)
        {
            var packet = new UdpPacket();
            if (entity.state != null) WriteObject(packet, entity.state);
            return packet.ToArray();
        }

        private static void ApplyState(BoltEntity entity, byte[] bytes, PrefabId prefabId, IProtocolToken token, NetworkId id)
        {
            if (!entity.attached)
            {
                // Attaching makes the state; its values are set before the behaviours' Attached runs.
                BoltRuntime.Attach(entity, prefabId, token, false, id, state => ReadObject(new UdpPacket(bytes), state));
                return;
            }
            if (entity.state != null) ReadObject(new UdpPacket(bytes), entity.state);
        }

        private static IEnumerable<PropertyInfo> StateProperties(object o)
        {
            return o.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0).OrderBy(p => p.Name, StringComparer.Ordinal);
        }

        private static void WriteObject(UdpPacket packet, NetworkObject o)
        {
            foreach (PropertyInfo property in StateProperties(o))
            {
                object value = property.GetValue(o);
                if (value is NetworkArray_Integer ints)
                    for (int i = 0; i < ints.Length; i++) packet.WriteInt(ints[i]);
                else if (value is NetworkTransform bound)
                {
                    packet.WriteVector3(bound.Transform ? bound.Transform.position : Vector3.zero);
                    WriteValue(packet, typeof(Quaternion), bound.Transform ? bound.Transform.rotation : Quaternion.identity);
                }
                else if (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(NetworkArray_Objects<>))
                {
                    int length = (int)property.PropertyType.GetProperty("Length").GetValue(value);
                    PropertyInfo item = property.PropertyType.GetProperty("Item");
                    for (int i = 0; i < length; i++) WriteObject(packet, (NetworkObject)item.GetValue(value, new object[] { i }));
                }
                else if (property.CanWrite && Supported(property.PropertyType)) WriteValue(packet, property.PropertyType, value);
            }
        }

        private static void ReadObject(UdpPacket packet, NetworkObject o)
        {
            foreach (PropertyInfo property in StateProperties(o))
            {
                object value = property.GetValue(o);
                if (value is NetworkArray_Integer ints)
                    for (int i = 0; i < ints.Length; i++) ints[i] = packet.ReadInt();
                else if (value is NetworkTransform bound)
                {
                    Vector3 position = packet.ReadVector3();
                    var rotation = (Quaternion)ReadValue(packet, typeof(Quaternion));
                    if (bound.Transform) bound.Transform.SetPositionAndRotation(position, rotation);
                }
                else if (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(NetworkArray_Objects<>))
                {
                    int length = (int)property.PropertyType.GetProperty("Length").GetValue(value);
                    PropertyInfo item = property.PropertyType.GetProperty("Item");
                    for (int i = 0; i < length; i++) ReadObject(packet, (NetworkObject)item.GetValue(value, new object[] { i }));
                }
                else if (property.CanWrite && Supported(property.PropertyType)) property.SetValue(o, ReadValue(packet, property.PropertyType));
            }
        }

        // ---- values and tokens ----

        private static IEnumerable<PropertyInfo> EventProperties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(p => p.CanWrite).OrderBy(p => p.Name, StringComparer.Ordinal);
        }

        private static bool Supported(Type type)
        {
            return type == typeof(int) || type == typeof(float) || type == typeof(bool) || type == typeof(string) || type == typeof(Vector2)
                || type == typeof(Vector3) || type == typeof(Quaternion) || type == typeof(Guid) || type == typeof(BoltEntity) || type == typeof(NetworkId)
                || typeof(IProtocolToken).IsAssignableFrom(type);
        }

        private static void WriteValue(UdpPacket packet, Type type, object value)
        {
            if (type == typeof(int)) packet.WriteInt((int)value);
            else if (type == typeof(float)) packet.WriteFloat((float)value);
            else if (type == typeof(bool)) packet.WriteBool((bool)value);
            else if (type == typeof(string)) packet.WriteString((string)value);
            else if (type == typeof(Vector2)) packet.WriteVector3((Vector2)value);
            else if (type == typeof(Vector3)) packet.WriteVector3((Vector3)value);
            else if (type == typeof(Quaternion))
            {
                var q = (Quaternion)value;
                packet.WriteVector3(new Vector3(q.x, q.y, q.z));
                packet.WriteFloat(q.w);
            }
            else if (type == typeof(Guid)) packet.WriteString(((Guid)value).ToString());
            else if (type == typeof(BoltEntity)) packet.WriteULong(value is BoltEntity e && e ? e.id.value : 0);
            else if (type == typeof(NetworkId)) packet.WriteULong(((NetworkId)value).value);
            else if (typeof(IProtocolToken).IsAssignableFrom(type)) WriteToken(packet, (IProtocolToken)value);
            else throw new NotSupportedException("Bolt can't send a " + type.Name);
        }

        private static object ReadValue(UdpPacket packet, Type type)
        {
            if (type == typeof(int)) return packet.ReadInt();
            if (type == typeof(float)) return packet.ReadFloat();
            if (type == typeof(bool)) return packet.ReadBool();
            if (type == typeof(string)) return packet.ReadString();
            if (type == typeof(Vector2)) return (Vector2)packet.ReadVector3();
            if (type == typeof(Vector3)) return packet.ReadVector3();
            if (type == typeof(Quaternion))
            {
                Vector3 v = packet.ReadVector3();
                return new Quaternion(v.x, v.y, v.z, packet.ReadFloat());
            }
            if (type == typeof(Guid)) return Guid.Parse(packet.ReadString());
            if (type == typeof(BoltEntity))
            {
                ulong id = packet.ReadULong();
                return id == 0 ? null : BoltRuntime.FindEntity(new NetworkId(id));
            }
            if (type == typeof(NetworkId)) return new NetworkId(packet.ReadULong());
            if (typeof(IProtocolToken).IsAssignableFrom(type)) return ReadToken(packet);
            throw new NotSupportedException("Bolt can't read a " + type.Name);
        }

        // A token goes as the index of its registered class, then its own fields.
        internal static void WriteToken(UdpPacket packet, IProtocolToken token)
        {
            int index = token == null ? -1 : BoltRuntime.tokenClasses.IndexOf(token.GetType());
            if (token != null && index < 0) Debug.LogError("The token class " + token.GetType().Name + " is not registered");
            packet.WriteInt(index);
            if (index >= 0) token.Write(packet);
        }

        internal static IProtocolToken ReadToken(UdpPacket packet)
        {
            int index = packet.ReadInt();
            if (index < 0) return null;
            var token = (IProtocolToken)Activator.CreateInstance(BoltRuntime.tokenClasses[index]);
            token.Read(packet);
            return token;
        }

        private static Type FindType(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(name);
                if (type != null) return type;
            }
            throw new InvalidOperationException("No event type " + name);
        }

        // ---- packets ----

        private static UdpPacket Packet(Kind kind)
        {
            var packet = new UdpPacket();
            packet.WriteInt((int)kind);
            // The sender's game time since the connection began, stamped by SendTo.
            packet.WriteFloat(0f);
            return packet;
        }

        private static UdpPacket ScenePacket(string scene)
        {
            UdpPacket packet = Packet(Kind.Scene);
            packet.WriteString(scene);
            return packet;
        }

        private static void SendTo(UdpEndPoint endpoint, UdpPacket packet)
        {
            if (socket == null) return;
            byte[] data = packet.ToArray();
            peers.TryGetValue(endpoint, out Peer peer);
            // Stamp the time: this peer's seconds since it connected to the receiver.
            byte[] time = BitConverter.GetBytes(peer == null ? 0f : Elapsed(peer));
            // Bytes 4 to 7 are the float slot that Packet reserved right after the kind, so the
            // stamp overwrites it in place. A peer not yet in the table gets zero.
            Array.Copy(time, 0, data, 4, 4);
            try
            {
                socket.Send(data, data.Length, new IPEndPoint(IPAddress.Loopback, endpoint.port));
            }
            catch (SocketException e)
            {
                Debug.LogWarning("Bolt couldn't send to " + endpoint + ": " + e.Message);
            }
        }
    }
}
