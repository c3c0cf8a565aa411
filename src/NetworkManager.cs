/*
 * Holds the game's network session state as a scene singleton: Awake publishes the instance and,
 * when the Bolt menu is not used, starts a local single-player Bolt server. For online play it
 * ranks relay regions and discovered sessions by ping. Coroutines create Unity Ping objects, wait
 * a bounded time, then sort by GetPingAverage and fire a callback. Update polls the Photon
 * load-balancing client each frame, refreshes host info while joined, and shuts Bolt down when the
 * client drops to Disconnected. The status field gates starting and stopping so Bolt is launched
 * only from the stopped state.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Net;
using System.Linq;
using ExitGames.Client.Photon.LoadBalancing;

using Bolt;
using UdpKit;
using Bolt.Photon;

using Mono.Nat;



public class NetworkManager : MonoBehaviour {

	/// <summary>
	/// Set by Awake to the last NetworkManager that woke; several methods write through it rather
	/// than through this.
	/// </summary>
	public static NetworkManager                                    instance;

    [HideInInspector]
    public bool                                                     isTesting = false;
    public bool                                                     isSinglePlayer = true;
    public bool                                                     useBoltMenu;
    public bool                                                     simulatedLag = false;
    public int                                                      simulatedPing = 0;
    public int                                                      simulatedPacketLoss = 0;
    public int                                                      testTotalPlayers = 2;
    public Text                                                     text;
    public Text                                                     lobbyList;
    public bool                                                     doAutoRefresh = false;
    public float                                                    autoRefreshTimer = 10.0f;
    public int                                                      serverPort = 27015;

    /// <summary>
    /// Reset swaps in a new dictionary rather than clearing this one, so code still holding the old
    /// reference keeps the old entries.
    /// </summary>
    public Dictionary<ulong, int>                                   players = new Dictionary<ulong, int> ();

    /// <summary>
    /// The start methods act only in IS_STOPPED and move it to IS_STARTING; ShutdownBolt acts only
    /// in IS_STARTED and moves it to IS_STOPPING, which Update turns into IS_STOPPED once Bolt
    /// stops running.
    /// </summary>
    public BoltStatus                                               status = BoltStatus.IS_STOPPED;

    public Matchmaking                                              matchmakingMode;

    public string                                                   photonAppID;
    public List<PhotonRegion>                                       pingedRegions = new List<PhotonRegion>();
    public string                                                   bestRegion = string.Empty;
    public string                                                   relayRegion;

    public bool                                                     usePunchthrough;

    public bool natProbeDone = false;
    public int lastError = 0;

    private bool                                                    searchingForBestRegion = false;
    public System.Action                                            bestRegionCompleteCallback = null;

    public bool                                                     waitingForSessionListReturn = false;

    /// <summary>
    /// Seconds FindingBestRegion keeps waiting on region pings, measured with Time.time from the
    /// start of the coroutine.
    /// </summary>
    private static int                                              REGION_PING_TIMEOUT = 10;

    public string                                                   steamUsername = "Goober";
    public string                                                   serverPassword = string.Empty;

    /// <summary>
    /// Connect token carrying one 64-bit id; Read must consume fields in the same order and types
    /// as Write, here a single ulong.
    /// </summary>
    public class SteamToken : IProtocolToken {
        public ulong SteamID;

        public void Write(UdpKit.UdpPacket packet) {
            packet.WriteULong(SteamID);
        }

        public void Read(UdpKit.UdpPacket packet) {
            SteamID = packet.ReadULong();
        }
    }

    public static class LocalData {
        public static string ServerScene = "Level1";
    }

    public bool needsFirstTimeOnlineSetup = true;

    public List<PingedSession> pingedSessions = new List<PingedSession>();
    /// <summary>
    /// Seconds, used both as the delay before GetAndPingSessions starts re-submitting the session
    /// list and as the ping timeout in waitForSessionsPing.
    /// </summary>
    public int SESSION_PING_WAIT = 8;

    /// <summary>
    /// One discovered session and the Ping objects sent to it; GetAndPingSessions and PingServers
    /// each create three pings per session.
    /// </summary>
    public class PingedSession {
        public UdpKit.UdpSession session;
        public Ping[] ping;
    }

    /// <summary>
    /// One relay region: its short code such as eu, the hostname looked up, and five Ping objects
    /// once the hostname resolves.
    /// </summary>
    public class PhotonRegion {
        public string regionCode;
        public string regionHostname;
        public string resolvedIP;
        public Ping[] ping;
    }

    public System.Action getAndPingSessionsCallback = null;

    public bool steamConnected = false;

    public bool registered = false;

    public ClientState currentClientState = ClientState.Disconnected;
    public ClientState lastClientState = ClientState.Disconnected;

    /// <summary>
    /// Seconds spent in ClientState.Joined since the last UpdateHostInfo; it advances only while
    /// joined and is not reset on leaving, so time carries over into the next join.
    /// </summary>
    private float              setHostInfoTimer = 0;

    /// <summary>
    /// With useBoltMenu false the menu is skipped: single-player is forced, a Bolt server is
    /// started on the loopback address directly through BoltLauncher (status stays IS_STOPPED), and
    /// the player name gets a random suffix from 0 to 999.
    /// </summary>
    public void Awake() {
        instance = this;

        if (!useBoltMenu) {
            instance.isSinglePlayer = true;
            BoltLauncher.StartServer(UdpEndPoint.Parse("127.0.0.1:27000"));
            steamUsername = "Goober" + UnityEngine.Random.Range(0, 1000);
        }
    }

	/// <summary>
	/// Also a Unity editor message, so it runs when the component is reset in the Inspector as well
	/// as when called from code.
	/// </summary>
	public void Reset() {
		players = new Dictionary<ulong, int> ();
	}

    /// <summary>
    /// Builds the Photon settings Bolt needs for one region: the stored app id, the given region
    /// code as master region, and the punchthrough flag.
    /// </summary>
    public PhotonPlatformConfig GetPhotonPlatformConfig(string region) {
        return new PhotonPlatformConfig() {
            AppId = this.photonAppID,
            RegionMaster = region,
            UsePunchThrough = this.usePunchthrough,
        };
    }

    // Check ping for all the servers, and chooses the one with the lowest (positive) ping, and stores it in "bestRegion"
    public IEnumerator FindingBestRegion() {
        DLog.Log("FindingBestRegion", Color.cyan);
        this.searchingForBestRegion = true;

        // Clears pingedRegions and starts fresh pings; its DNS lookups run synchronously, so this
        // step blocks the frame.
        PopulatePhotonRegionList2();

        float startTime = Time.time;

        bool stopWaiting = false;

        // Each unfinished ping gets one half-second wait and is not rechecked, so with four
        // regions of five pings the loop waits at most about ten seconds; once REGION_PING_TIMEOUT
        // has passed, stopWaiting skips every later ping.
        foreach (PhotonRegion pr in this.pingedRegions) {
            foreach (Ping ping in pr.ping) {
                if (!ping.isDone && !stopWaiting) {
                    if (Time.time > startTime + REGION_PING_TIMEOUT)
                        stopWaiting = true;

                    yield return new WaitForSeconds(0.5f);
                }
            }
        }

        // One more half-second lets pings still in flight finish before they are averaged.
        yield return new WaitForSeconds(0.5f);

        SortRegionsByPing();

        Debug.Log("waitForRegionPing done");

        this.searchingForBestRegion = false;

        // Invoked after bestRegion is set, so the callback can read it; the field is not cleared,
        // so it fires again on the next search.
        if (this.bestRegionCompleteCallback != null) {
            this.bestRegionCompleteCallback();
        }
    }

    /// <summary>
    /// Maps a stored region number to a code: 0 asia, 1 usw, 2 eu, 3 au; any other number falls
    /// back to usw.
    /// </summary>
    public string ConvertFromRegionInt(int region) {
        switch(region) {
            case 0:
                return "asia";
            case 1:
                return "usw";
            case 2:
                return "eu";
            case 3:
                return "au";
            default:
                return "usw";
        }
    }

    /// <summary>
    /// Inverse of ConvertFromRegionInt; an unknown code returns 1, the same usw fallback, so
    /// unknown input in either direction lands on usw.
    /// </summary>
    public int ConvertToRegionInt(string region) {
        switch(region) {
            case "asia":
                return 0;
            case "usw":
                return 1;
            case "eu":
                return 2;
            case "au":
                return 3;
            default:
                return 1;
        }
    }

    /// <summary>
    /// Short display name for a region code; a code not listed returns an empty string.
    /// </summary>
    public string ConvertFromRegionCodeShort(string regionCode) {
        switch(regionCode) {
            case "asia":
                return "Asia";
            case "au":
                return "Australia";
            case "cae":
                return "Montreal, Canada";
            case "cn":
                return "Guangdong, China";
            case "eu":
                return "Europe";
            case "in":
                return "Chennai, India";
            case "jp":
                return "Tokyo, Japan";
            case "sa":
                return "Sao Paulo, South America";
            case "kr":
                return "Seoul, South Korea";
            case "us":
                return "Washington, USA";
            case "usw":
                return "Americas";
        }

        return string.Empty;
    }

    /// <summary>
    /// Display name with city for a region code; unlisted codes return an empty string.
    /// </summary>
    public string ConvertFromRegionCode(string regionCode) {
        switch(regionCode) {
            case "asia":
                return "Singapore, Asia";
            case "au":
                return "Melbourne, Australia";
            case "cae":
                return "Montreal, Canada";
            case "cn":
                return "Guangdong, China";
            case "eu":
                return "Amsterdam, Europe";
            case "in":
                return "Chennai, India";
            case "jp":
                return "Tokyo, Japan";
            case "sa":
                return "Sao Paulo, South America";
            case "kr":
                return "Seoul, South Korea";
            case "us":
                return "Washington, USA";
            case "usw":
                return "San Jose, USA";
        }

        return string.Empty;
    }

    /// <summary>
    /// For example, 2 becomes eu and then Amsterdam, Europe; an out-of-range number becomes usw and
    /// then San Jose, USA.
    /// </summary>
    public string ConvertFromRegionIntLong(int region) {
        return ConvertFromRegionCode(ConvertFromRegionInt(region));
    }

    public void LogUdpSession(UdpSession s) {
        DLog.Log(string.Format("udpsession: ", new object[] {
            }));
    }

    void SortRegionsByPing() {
        DLog.Log("SortRegionsByPing");

        // Regions with a positive average sort first, in ascending ping; regions whose average is
        // -1 go last.
        this.pingedRegions = this.pingedRegions.OrderByDescending(reg=>GetPingAverage(reg.ping) > 0).ThenBy(reg=>GetPingAverage(reg.ping)).ToList();

        this.pingedRegions.ForEach(reg=>DLog.Log(reg.regionHostname+"ping is "+GetPingAverage(reg.ping)));

        if (pingedRegions.Count != 0) {
           // The code is cut between index 4 and the first dot, so the hostname needs a
           // four-character prefix and a following dot: a name starting app-eu. yields eu.
           this.bestRegion = this.pingedRegions[0].regionHostname.Substring(4, this.pingedRegions[0].regionHostname.IndexOf(".") - 4);
           DLog.Log("Best Region is " + this.pingedRegions[0].regionHostname);
       } else {
            // Reached when no region resolved in DNS, because unresolved regions are not added to
            // the list.
            bestRegion = "eu";
            DLog.Log("Couldn't ping ANY regions, so setting default region to eu");
       }
    }

    /// <summary>
    /// Averages ping times above 20 ms, dropping lower ones including the -1 an unfinished Ping
    /// reports, and returns -1 if none remain. For example, times -1, 15, 35, 45, 50 keep 35, 45,
    /// 50 and return 130 / 3 = 43 by integer division.
    /// </summary>
    public int GetPingAverage (Ping[] pingsArray) {

        int total = 0;
        List<Ping> pings = new List<Ping>(pingsArray);

        for (int i = pings.Count - 1; i >= 0; i--) {
            if (pings[i].time <= 20) {
                pings.RemoveAt(i);
            }
        }

        for (int i = 0; i < pings.Count; i ++) {
           total += pings[i].time;
        }

        if (pings.Count == 0) {
           return -1;
        }

        return total / pings.Count;
    }

    void PopulatePhotonRegionList2() {

        Debug.Log("PopulatePhotonRegionList");

        // endpoints and regions are parallel arrays: index i in one must describe the same region
        // as index i in the other.
        string[] endpoints = new string[4] {
            "app-asia.exitgamescloud.com",
            "app-au.exitgamescloud.com",
            "app-eu.exitgamescloud.com",
            "app-usw.exitgamescloud.com"
        };

        this.pingedRegions.Clear();

        string[] regions = new string[4] {
            "asia",
            "au",
            "eu",
            "usw"
        };

        for (int i = 0; i < endpoints.Length; i ++) {
            PhotonRegion region = new PhotonRegion();
            region.regionHostname = endpoints[i];
            region.regionCode = regions[i];

            string resolvedIP = string.Empty;

            try {
                // Blocking DNS lookup; only the first returned address is pinged.
                resolvedIP = Dns.GetHostAddresses(endpoints[i])[0].ToString();
            }
            catch (System.Net.Sockets.SocketException se) {
                DLog.Log("NetworkManager::SocketException caught: " + se.Message);
            }

            // A region whose lookup raised a SocketException keeps the empty IP and is left out,
            // so it cannot become bestRegion.
            if (resolvedIP != string.Empty) {
                region.ping = new Ping[5] { new Ping(resolvedIP), new Ping(resolvedIP), new Ping(resolvedIP), new Ping(resolvedIP), new Ping(resolvedIP) };

                this.pingedRegions.Add(region);
            }
        }
    }

    public IEnumerator GetAndPingSessions() {
        DLog.Log("GetAndPingSessions", Color.cyan);
        // Cleared by SessionListUpdated when a new session list arrives; the wait loop below runs
        // until then.
        this.waitingForSessionListReturn = true;

        float startTime = Time.time;

        while (this.waitingForSessionListReturn) {
            yield return new WaitForSeconds(0.5f);

            // After SESSION_PING_WAIT seconds without an update, the current list is handed to
            // BoltNetwork.UpdateSessionList on every half-second tick.
            if (startTime + SESSION_PING_WAIT < Time.time) {
                BoltNetwork.UpdateSessionList(BoltNetwork.SessionList);
            }
        }
        
        DLog.Log("SessionCount = " + BoltNetwork.SessionList.Count, Color.cyan);

        this.pingedSessions.Clear();

        foreach (KeyValuePair<Guid, UdpSession> session in BoltNetwork.SessionList) {
            PingedSession pingedSession = new PingedSession();

            string resolvedIP = string.Empty;

            // Pings the WAN endpoint when the session has one, otherwise the LAN endpoint; the
            // port is stripped by keeping the text before the first colon, so host:port becomes
            // host.
            if (session.Value.HasWan) {
                resolvedIP = session.Value.WanEndPoint.ToString().Split(':')[0];
            }
            else {
                resolvedIP = session.Value.LanEndPoint.ToString().Split(':')[0];
            }

            pingedSession.ping = new Ping[] { new Ping(resolvedIP), new Ping(resolvedIP), new Ping(resolvedIP) };
            pingedSession.session = session.Value;

            this.pingedSessions.Add(pingedSession);
        }

        // Waits for the pings before sorting, so averages come from finished pings where possible.
        yield return StartCoroutine(waitForSessionsPing());

        SortPingedResults();

        if (getAndPingSessionsCallback != null) {
            getAndPingSessionsCallback();
        }
    }

    /// <summary>
    /// Waits on pingedSessions the way FindingBestRegion waits on regions: one half-second wait per
    /// unfinished ping, with no recheck. The timeout flag is tested only at the start of each
    /// session, so the rest of the current session's pings are still visited after
    /// SESSION_PING_WAIT passes.
    /// </summary>
    IEnumerator waitForSessionsPing() {

        float startTime = Time.time;
        DLog.Log("startTime: " + startTime);

        bool stopWaitingForPings = false;

        foreach (PingedSession ps in pingedSessions) {
            DLog.Log("1");
            if (stopWaitingForPings) {
                DLog.Log("stopWaitingForPings");
                break;
            }

            DLog.Log("2");

            foreach (Ping ping in ps.ping) {

                DLog.Log("isDone: " + ping.isDone);

                if (!ping.isDone) {
                    DLog.Log("4");
                    yield return new WaitForSeconds(0.5f);
                }

                DLog.Log("5");

                if (Time.time > startTime + SESSION_PING_WAIT) {
                    stopWaitingForPings = true;
                    DLog.Log("StopWaiting for pings");
                }

                DLog.Log("6");
            }
        }

        Debug.Log("waitForSessionsPing done");
    }

    void SortPingedResults() {
        // Sessions with a valid average (above 0) come first, sorted by ascending ping; sessions
        // that returned -1 are moved to the end, as in the region sort.
        this.pingedSessions = pingedSessions.OrderByDescending(ps=>GetPingAverage(ps.ping) > 0).ThenBy(ps=>GetPingAverage(ps.ping)).ToList();
    }

	/// <summary>
	/// Clears the flag that ends the wait loop in GetAndPingSessions and tells OnlineSetup, when
	/// one exists, that the list changed.
	/// </summary>
	public void SessionListUpdated(Map<Guid, UdpSession> sessionList) {
		instance.waitingForSessionListReturn = false;

        if (OnlineSetup.instance != null) {
            OnlineSetup.instance.SessionListUpdated();
        }
	}

    public Dictionary<Guid, PingedSession> pinged = new Dictionary<Guid, PingedSession>();

    /// <summary>
    /// Adds pings for each session in Bolt's list not yet in pinged, keyed by session Guid; a
    /// session already present keeps its first Ping objects, so repeat calls only ping newcomers.
    /// </summary>
    public void PingServers() {
        DLog.Log("Pinging servers");

        foreach (KeyValuePair<Guid, UdpSession> session in BoltNetwork.SessionList) {
            if (pinged.ContainsKey(session.Key))
                continue;

            string wanip = session.Value.WanEndPoint.ToString().Split(':')[0];
            string lanip = session.Value.LanEndPoint.ToString().Split(':')[0];

            PingedSession ps = new PingedSession();
            ps.session = session.Value;
            // Index 0 pings the LAN address and indices 1 and 2 the WAN address; LogPingedServers
            // reads exactly these three entries.
            ps.ping = new Ping[] { new Ping(lanip), new Ping(wanip), new Ping(wanip) };

            pinged.Add(session.Key, ps);
        }
    }

    public void LogPingedServers() {
        DLog.Log("Pinged servers : " + pinged.Count);

        foreach(KeyValuePair<Guid, PingedSession> k in pinged) {
            DLog.Log(string.Format("{0}:{1}:{2}", k.Value.ping[0], k.Value.ping[1], k.Value.ping[2]));
        }
    }

    public void PhotonLobbyStateChanged(ClientState state) {
        DLog.Log("Lobby state changed to: " + state.ToString());
    }

    static Dictionary<string, int> jn = default(Dictionary<string, int>);

    static Dictionary<string, int> jo = default(Dictionary<string, int>);

    /// <summary>
    /// Each frame this refreshes the Steam flags, advances GamesManager's game clock, completes a
    /// pending Bolt shutdown, and reacts to Photon client-state changes.
    /// </summary>
    public void Update() {

        RegisterCallbacks();
        

        GamesManager.instance.elapsedGameTime += Time.deltaTime;

        // IS_STOPPING becomes IS_STOPPED only after Bolt reports it is no longer running, so the
        // start methods stay blocked until shutdown finishes.
        if (status == BoltStatus.IS_STOPPING) {
            if (!BoltNetwork.isRunning) {
                status = BoltStatus.IS_STOPPED;
            }
        }

        if (PhotonPoller.Instance != null) {
            if (PhotonPoller.Instance.LoadBalancerClient != null) {
                currentClientState = PhotonPoller.Instance.LoadBalancerClient.State;

                if (currentClientState == ClientState.Joined) {
                    // While joined, host info is pushed to Photon once per 60 seconds of joined
                    // time.
                    setHostInfoTimer += Time.deltaTime;

                    if (setHostInfoTimer >= 60) {
                        setHostInfoTimer = 0;
                        UpdateHostInfo();
                    }
                }

                // The actions below fire once per transition, on the first frame the state differs
                // from the previous frame's.
                if (currentClientState != lastClientState) {
                    if (currentClientState == ClientState.JoinedLobby) {
                        DLog.Log("OnlineSetup::ClientState.JOINEDLOBBY");
                    }

                    if (currentClientState == ClientState.Joined) {
                        instance.lastError = 0;
                        DLog.Log("NetworkManager::ClientStateJoined");
                    }

                    // A drop to Disconnected records error 1, flags NetworkCallbacks to reload
                    // setup and treat the restart as caused by a disconnect, then stops Bolt.
                    if (currentClientState == ClientState.Disconnected) {
                        DLog.Log("OnlineSetup::ClientState.DISCONNECTED");
                        instance.lastError = 1;
                        NetworkCallbacks.loadSetupOnShutdown = true;
                        NetworkCallbacks.restartingFromDisconnect = true;
                        ShutdownBolt();
                    }
                }
            }
        }

        // Stored even when the poller or its client is missing; currentClientState then keeps its
        // last polled value, so no transition is seen.
        lastClientState = currentClientState;
    }

    /// <summary>
    /// Server only: publishes the GamesManager token with the stored password and the local player
    /// count, under a new random Guid string as session name on every call.
    /// </summary>
    public void SetHostInfo() {
        if (BoltNetwork.isServer) {
            ServerInfoToken serverInfoToken = GamesManager.instance.GetServerInfoToken();
            serverInfoToken.password = instance.serverPassword;
            serverInfoToken.numPlayers = PlayerManager.instance.localPlayers;

            DLog.Log("Setting host info: localPlayers: " + serverInfoToken.numPlayers + ":pw set: " + !string.IsNullOrEmpty(serverInfoToken.password), Color.green);

            BoltNetwork.SetHostInfo(Guid.NewGuid().ToString(), serverInfoToken);

            DLog.Log("SetHostInfo::Server:: " + serverInfoToken.ToString());
        }
    }

    /// <summary>
    /// Server only: sends the GamesManager token to Photon as returned, without setting password or
    /// numPlayers as SetHostInfo does.
    /// </summary>
    public void UpdateHostInfo() {
        if (BoltNetwork.isServer) {
            DLog.Log("Updating host info", Color.green);
            ServerInfoToken token = GamesManager.instance.GetServerInfoToken();
            PhotonPoller.UpdateHostInfo(token);
        }
    }

    /// <summary>
    /// Called from Update every frame; once SteamManager reports initialized both flags become
    /// true, and nothing here sets them back to false.
    /// </summary>
    public void RegisterCallbacks() {
        if (!SteamManager.Initialized)
            return;

        steamConnected = true;

        registered = true;
    }
   
    public void LogServerInfoToken(ServerInfoToken t) {
        DLog.Log(string.Format("ServerInfoToken: players: {0} - private: {1} - gameMode: {2} - gameTime: {3} - gameStarted: {4}", 
            new object[] {
                t.numPlayers,
                t.privateRoom,
                t.gameStarted,
                t.gameTime,
                t.gameStarted,
            }));
    }

    public void LogBoltSessions() {
        foreach (KeyValuePair<Guid, UdpSession> kp in BoltNetwork.SessionList) {
            DLog.Log(kp.Key + " : " + kp.Value + " : " + kp.Value.Id + " : " + kp.Value.Source.ToString() + " : " + kp.Value.HostName);
        }
    }

    public void ClearLists() {
    }

    /// <summary>
    /// Acts only when status is IS_STARTED and Bolt is running; otherwise the call is ignored,
    /// including a second call while already stopping.
    /// </summary>
    public void ShutdownBolt() {
        DLog.Log("NetworkManager::ShutdownBolt");
        if (status == BoltStatus.IS_STARTED) {
            if (BoltNetwork.isRunning) {
                instance.status = BoltStatus.IS_STOPPING;
                BoltLauncher.Shutdown();
            }
        }
    }

    /// <summary>
    /// Ignored unless status is IS_STOPPED, so a second start while starting, running or stopping
    /// does nothing.
    /// </summary>
    public void StartBoltServer(int port) {
        DLog.Log("NetworkManager::StartBoltServer");
        if (status == BoltStatus.IS_STOPPED) {
            status = BoltStatus.IS_STARTING;
            BoltLauncher.StartServer(port);
        }
    }

    /// <summary>
    /// Uses the same IS_STOPPED gate as StartBoltServer.
    /// </summary>
    public void StartBoltClient(int port) {
        DLog.Log("NetworkManager::StartBoltClient");
        if (status == BoltStatus.IS_STOPPED) {
            status = BoltStatus.IS_STARTING;
            BoltLauncher.StartClient(port);
        }
    }

    public void LogGoogleEvent(string cat, string act, string lab) {
    }
}
