/*
 * Runs the online lobby screen. A per-frame state machine in Update shuts down any running Bolt
 * session, waits for Steam, pings the regions, starts a Bolt client on the chosen Photon region
 * and waits for the lobby, then stays in READY for menu input. From READY, menu actions lead into
 * one of three branches: creating a room (shut down, start a server, load the BoltSetup scene),
 * switching region (shut down and restart the client), or joining a room (connect, then time out
 * or fail back to READY). NetworkManager callbacks supply region pings, and SessionListUpdated
 * refreshes the paged room list that UpdateUI draws and navigates every frame. The keyboard and
 * controller path in UpdateUI and the Clicked methods share the same fields and lead to the same
 * states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bolt;
using Bolt.Utils;
using Chronos;
using ExitGames.Client.Photon.LoadBalancing;
using Steamworks;
using TMPro;
using UdpKit;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class OnlineSetup : MonoBehaviour
{
	/// <summary>
	/// Steps of the screen's state machine. Most steps advance with currentState + 1, so
	/// declaration order is the transition order from INITIAL_SHUTDOWN to SERVER_CREATE_DONE and
	/// through the REGION_SHUTDOWN steps. Inserting or reordering members changes which step
	/// follows which.
	/// </summary>
	public enum ServerBrowserState
	{
		INITIAL_SHUTDOWN,
		WAITING_FOR_STEAM,
		FINDING_BEST_REGION,
		WAITING_BEST_REGION,
		STARTING_SERVER_BROWSER,
		WAITING_FOR_BROWSER_START,
		SERVER_BROWSER_STARTED,
		WAITING_FOR_LOBBY_JOIN,
		READY,
		PRESERVER_SHUTDOWN_START,
		PRESERVER_SHUTDOWN_WAITING,
		PRESERVER_SHUTDOWN_COMPLETE,
		SERVER_CREATE_START,
		SERVER_CREATE_WAITING,
		SERVER_CREATE_JOINED,
		SERVER_CREATE_DONE,
		REGION_SHUTDOWN_START,
		REGION_SHUTDOWN_WAITING,
		REGION_SHUTDOWN_DONE,
		STARTING_SERVER_BROWSER_REGION,
		CONNECTING_TO_HOST,
		CONNECTING_TO_HOST_FAIL,
		FINDING_GAMES,
		FINDING_GAMES_FAIL
	}

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null whenever no instance of this screen
	/// exists.
	/// </summary>
	public static OnlineSetup instance;

	public bool isServer;

	public bool changedScene;

	public bool started;

	public bool joined;

	public bool openedUpnp;

	public bool startedRegionSearch;

	public bool foundBestRegion;

	/// <summary>
	/// Stays false until the first FoundBestRegion call, which copies the suggested region into
	/// region once. Later ping results then leave the player's choice alone.
	/// </summary>
	public bool setRegionFirstTime;

	public float dotsTimer;

	/// <summary>
	/// Advanced by Update and set directly by UpdateUI, the Clicked methods and ConnectionRefused.
	/// </summary>
	public OnlineSetup.ServerBrowserState currentState;

	/// <summary>
	/// True only from the frame in which the Photon client state changes to JoinedLobby until the
	/// next state check; see the end of Update.
	/// </summary>
	public bool joinedLobby;

	public int totalServers;

	public int currentPage;

	/// <summary>
	/// Zero-based index of the last page, so the UI shows totalPages + 1 pages.
	/// </summary>
	public int totalPages;

	public bool refreshSessions = true;

	/// <summary>
	/// Region index, kept in 0..3 by Mathf.Repeat and turned into a Photon region code by
	/// NetworkManager.ConvertFromRegionInt.
	/// </summary>
	public int region = 1;

	public int suggestedRegion = 1;

	/// <summary>
	/// Until this is true, Update only animates the dots and returns.
	/// </summary>
	public bool numPlayersSet;

	public GameObject numPlayersPopup;

	public Image playersPopupPanel;

	[Header("UI")]
	public TextMeshProUGUI statusText;

	public Image statusPanel;

	/// <summary>
	/// Index into menuItems of the highlighted entry, wrapped to the list length.
	/// </summary>
	public int currentMenuIndex;

	/// <summary>
	/// Selected row on the current page (0..9), or -1 for no selection; -1 also makes UpdateUI
	/// clear currentServerGuid.
	/// </summary>
	public int currentServerIndex;

	/// <summary>
	/// Guid of the selected session. The join path connects to this guid, not to the row, and
	/// SessionListUpdated uses it to keep the selection after a refresh.
	/// </summary>
	public System.Guid currentServerGuid;

	/// <summary>
	/// Navigation step for this frame: -1, 0 or 1. Both deltas are reset at the start of each READY
	/// frame.
	/// </summary>
	public int xDelta;

	public int yDelta;

	public Color selectedColor;

	public Color unselectedColor;

	public TextMeshProUGUI regionSelector;

	public TextMeshProUGUI pageSelector;

	public TextMeshProUGUI joinGameButton;

	public TMP_InputField joinPassword;

	public TextMeshProUGUI findGameButton;

	public TextMeshProUGUI createGameButton;

	public TMP_InputField createPassword;

	public TextMeshProUGUI helpText;

	public bool statusPanelActivated;

	/// <summary>
	/// Cycles 1, 2, 3 in Update and sets how many dots GetDots returns.
	/// </summary>
	private int dots = 1;

	public float pnpTimer = 10f;

	/// <summary>
	/// Average ping per region code, filled by FoundBestRegion.
	/// </summary>
	public Dictionary<string, int> regionPings = new Dictionary<string, int> ();

	/// <summary>
	/// Compared with currentClientState at the end of Update, so lobby and disconnect changes are
	/// acted on only in the frame they happen.
	/// </summary>
	public ClientState lastClientState = ClientState.Disconnected;

	public ClientState currentClientState = ClientState.Disconnected;

	public string playerSteamName = string.Empty;

	public float findingGamesTimer = 1f;

	/// <summary>
	/// axisDelay and xAxisDelay count down on the Global Time clock. Each is reset to
	/// axisDelayTimer when a step is taken, so a held stick or key repeats at most once every 0.2
	/// seconds by default.
	/// </summary>
	public float axisDelay = 0.2f;

	public float xAxisDelay = 0.2f;

	public float axisDelayTimer = 0.2f;

	public List<ServerBrowserRoomUI> serversUI = new List<ServerBrowserRoomUI> ();

	public List<CharacterModel> gooberFaces = new List<CharacterModel> ();

	public List<GameObject> menuItems = new List<GameObject> ();

	/// <summary>
	/// Rebuilt by SessionListUpdated from Photon sessions only. Its enumeration order is what the
	/// page and row arithmetic (page * 10 + row) indexes into.
	/// </summary>
	public Dictionary<System.Guid, UdpKit.UdpSession> photonSessions = new Dictionary<System.Guid, UdpKit.UdpSession> ();

	public float joiningGameTimeout = 25f;

	/// <summary>
	/// Refilled from joiningGameTimeout on every READY frame; it counts down only in
	/// CONNECTING_TO_HOST.
	/// </summary>
	public float joiningGameTimeoutTimer = 25f;

	public float statusTransitionSpeed = 1f;

	/// <summary>
	/// Countdown in CONNECTING_TO_HOST_FAIL before returning to READY; ConnectionRefused sets it to
	/// 2.
	/// </summary>
	public float connectionFailedTimer = 4f;

	public void Awake ()
	{
		OnlineSetup.instance = this;
		// Shows and frees the cursor for the menu; OnDestroy hides and confines it again.
		Cursor.visible = true;
		Cursor.lockState = CursorLockMode.None;
	}

	public void OnDestroy ()
	{
		OnlineSetup.instance = null;
		Cursor.visible = false;
		Cursor.lockState = CursorLockMode.Confined;
	}

	private void Start ()
	{
		// Sets the online defaults: one local player, all four players human, and no server
		// password. The state machine starts at INITIAL_SHUTDOWN but only moves once the
		// player-count popup shown here sets numPlayersSet.
		PlayerManager.instance.localPlayers = 1;
		
		// The shutdown completes later; INITIAL_SHUTDOWN waits for IS_STOPPED before moving on.
		NetworkManager.instance.ShutdownBolt ();
		NetworkManager.instance.isSinglePlayer = false;
		isServer = true;
		
		// NetworkManager calls these when its region search and its session pinging finish.
		NetworkManager.instance.bestRegionCompleteCallback = new System.Action (this.FoundBestRegion);
		NetworkManager.instance.getAndPingSessionsCallback = new System.Action (this.GotSessions);
		TransitionManager.instance.transitionController.loaded = true;

		helpText.text = string.Empty;
		
		this.ClearServers ();
		pageSelector.color = unselectedColor;
		joinGameButton.color = unselectedColor;
		findGameButton.color = unselectedColor;
		createGameButton.color = unselectedColor;

		if (numPlayersPopup != null) {
			numPlayersPopup.gameObject.SetActive (true);
		}

		NetworkManager.instance.serverPassword = string.Empty;
		NetworkManager.instance.needsFirstTimeOnlineSetup = true;

		// Indexes players 0 to 3, so PlayerManager must hold at least four players.
		for (int i = 0; i < 4; ++i) {
			PlayerManager.instance.players[i].isAI = false;
		}

	}

	/// <summary>
	/// Empties every room row and removes its highlight; callers do this before rows are refilled.
	/// </summary>
	public void ClearServers ()
	{
		for (int i = 0; i < serversUI.Count; ++i) {
			serversUI [i].Clear ();
			serversUI [i].SetColor (unselectedColor);
		}
	}

	public void FoundBestRegion ()
	{
		// Runs when NetworkManager's region search finishes, both at startup and after a region
		// change. Only the startup run, in WAITING_BEST_REGION, advances the state; every run
		// refreshes regionPings.
		foundBestRegion = true;
		DLog.Log ("Best region is: " + NetworkManager.instance.ConvertFromRegionCode (NetworkManager.instance.bestRegion));
		suggestedRegion = NetworkManager.instance.ConvertToRegionInt (NetworkManager.instance.bestRegion);
		if (setRegionFirstTime == false) {
			region = suggestedRegion;
			setRegionFirstTime = true;
		}
		
		if (currentState == ServerBrowserState.WAITING_BEST_REGION) {
			currentState = currentState + 1;
		}

		foreach (NetworkManager.PhotonRegion c in NetworkManager.instance.pingedRegions) {
			int avg = NetworkManager.instance.GetPingAverage (c.ping);
			if (regionPings.ContainsKey (c.regionCode)) {
				// An average of -1 does not overwrite a known ping. A region seen for the first
				// time is stored even with -1, which GetRegionPing then shows as "-1ms".
				if (avg != -1) {
					regionPings [c.regionCode] = avg;
				}
			} else {
				regionPings.Add (c.regionCode, avg);
			}
		}
		
		DLog.Log ("FoundBestRegionDone");
	}

	public void GotSessions ()
	{
		// Only logs the pinged sessions with their average ping; it changes no state.
		DLog.Log ("Got Sessisions: " + NetworkManager.instance.pingedSessions.Count);
		foreach (NetworkManager.PingedSession ps in NetworkManager.instance.pingedSessions) {
			DLog.Log ("Session: " + ps.session.HostName + " : ping: " + NetworkManager.instance.GetPingAverage(ps.ping));
		}
	}

	public string GetDots ()
	{
		string outStr = string.Empty;
		// For example, dots = 3 returns " . . .".
		for (int i = 0; i < dots; ++i) {
			outStr += " .";
		}
		return outStr;
	}

	public string GetRegionPing (int region)
	{
		// Looks up the code from ConvertFromRegionInt; a region that FoundBestRegion never
		// recorded reads "Ping failed".
		if (regionPings.ContainsKey (NetworkManager.instance.ConvertFromRegionInt (region))) {
			return regionPings [NetworkManager.instance.ConvertFromRegionInt (region)] + "ms";
		} else {
			return "Ping failed";
		}
	}

	private void Update ()
	{
		// The dot animation runs before the early return, so it keeps moving while the
		// player-count popup is up.
		dotsTimer += Time.deltaTime;
		if (dotsTimer > 0.5f) {
			dotsTimer = 0f;
			dots++;
			if (dots > 3) {
				dots = 1;
			}
		}
		
		if (!numPlayersSet) {
			return;
		}

		Color tempColor = playersPopupPanel.color;
		float alpha = tempColor.a;
		// Lerping toward 0 by Time.deltaTime shrinks alpha by a fraction each frame; at 60 fps
		// that is about 1.7% per frame, so the fade slows as it goes.
		alpha = Mathf.Clamp01 (Mathf.Lerp (alpha, 0f, Time.deltaTime));

		tempColor.a = alpha;
		playersPopupPanel.color = tempColor;

		if (currentState == ServerBrowserState.INITIAL_SHUTDOWN) {
			SetStatusText ("Collecting Goobers" + GetDots ());
			// Waits for the ShutdownBolt call made in Start to finish.
			if (NetworkManager.instance.status == BoltStatus.IS_STOPPED) {
				currentState = currentState + 1;
			}
		} else if (currentState == ServerBrowserState.WAITING_FOR_STEAM) {
			SetStatusText ("Connecting to Steam" + GetDots ());
			if (SteamManager.Initialized) {
				// An empty persona name leaves NetworkManager.steamUsername unchanged.
				playerSteamName = SteamFriends.GetPersonaName ();
                if (playerSteamName != string.Empty)
                {
                    NetworkManager.instance.steamUsername = playerSteamName;
                }
				currentState = currentState + 1;
			}
		} else if (currentState == ServerBrowserState.FINDING_BEST_REGION) {
			SetStatusText ("Finding best region" + GetDots ());
			// The coroutine is started once and the state moves on at once. WAITING_BEST_REGION
			// has no exit of its own; FoundBestRegion advances it when the search completes.
			NetworkManager.instance.StartCoroutine (NetworkManager.instance.FindingBestRegion ());
			currentState = currentState + 1;
		} else if (currentState == ServerBrowserState.WAITING_BEST_REGION) {
			SetStatusText ("Finding best region" + GetDots ());
		} else if (currentState == ServerBrowserState.STARTING_SERVER_BROWSER) {
			SetStatusText ("Connecting to region: " + NetworkManager.instance.ConvertFromRegionCodeShort (NetworkManager.instance.ConvertFromRegionInt (region)) + GetDots ());
			regionSelector.text = "< " + NetworkManager.instance.ConvertFromRegionCodeShort (NetworkManager.instance.ConvertFromRegionInt (region)) + " (" + GetRegionPing (region) + ") >";
			
			DLog.Log ("SBS:SEVER_CREATE_START: region: " + NetworkManager.instance.ConvertFromRegionInt (region));
			// The Photon platform must be set for the chosen region before StartClient. The same
			// pair is used again for region changes, and the platform call again for room
			// creation.
			BoltLauncher.SetUdpPlatform (new PhotonPlatform (NetworkManager.instance.GetPhotonPlatformConfig (NetworkManager.instance.ConvertFromRegionInt (region))));
			BoltLauncher.StartClient (NetworkManager.instance.serverPort);

			currentState = currentState + 1;
		} else if (currentState == ServerBrowserState.WAITING_FOR_BROWSER_START) {
			if (NetworkManager.instance.status == BoltStatus.IS_CLIENT) {
				currentState = currentState + 1;
			}
		} else if (currentState == ServerBrowserState.SERVER_BROWSER_STARTED) {
			SetStatusText ("Connected to region: " + NetworkManager.instance.ConvertFromRegionCodeShort (NetworkManager.instance.ConvertFromRegionInt (region)) + " (" + GetRegionPing (region) + ")");
			currentState = currentState + 1;
		} else if (currentState == ServerBrowserState.WAITING_FOR_LOBBY_JOIN) {
			// joinedLobby was set at the end of the previous Update, so this check sees the change
			// exactly once.
			if (joinedLobby) {
				currentState = currentState + 1;
			}
		} else if (currentState == ServerBrowserState.READY) {
			SetStatusText (string.Empty);

			if (Input.GetKeyDown(KeyCode.P))
				NetworkManager.instance.PingServers();
			if (Input.GetKeyDown(KeyCode.L))
				NetworkManager.instance.LogPingedServers();

			// Keeps the join timeout full while idle, so each CONNECTING_TO_HOST starts from
			// joiningGameTimeout.
			joiningGameTimeoutTimer = joiningGameTimeout;
			float delta = Timekeeper.instance.Clock ("Global Time").deltaTime;

			yDelta = 0;
			xDelta = 0;

			float yAxis = 0f;
			float xAxis = 0f;

			axisDelay -= delta;
			xAxisDelay -= delta;

			bool pressedUp = Input.GetKeyDown(KeyCode.UpArrow);
			bool pressedDown = Input.GetKeyDown(KeyCode.DownArrow);
			bool pressedLeft = Input.GetKeyDown(KeyCode.LeftArrow);
			bool pressedRight = Input.GetKeyDown(KeyCode.RightArrow);
			bool pressedSpace = Input.GetKeyDown(KeyCode.Space);

			// Polls the left stick of four controllers, and the first one past the 0.75 threshold
			// sets the step. Stick down (negative Y) gives yDelta = 1, which moves to a later menu
			// item. A horizontal step is only taken when no vertical step was, so a diagonal moves
			// vertically.
			for (int i = 0; i < 4; ++i) {
				yAxis = ControllerInput.instance.GetAxis("Left Stick Y", i);
				xAxis = ControllerInput.instance.GetAxis("Left Stick X", i);
				
				if (axisDelay <= 0f && yDelta == 0) {
					if (yAxis <= -.75f) {
						yDelta = 1;
						axisDelay = axisDelayTimer;
					} else if (yAxis >= .75f) {
						yDelta = -1;
						axisDelay = axisDelayTimer;
					}					
				}
				
				if (xAxisDelay <= 0f && yDelta == 0) {
					if (xAxis <= -.75f) {
						xDelta = 1;
						xAxisDelay = axisDelayTimer;
					} else if (xAxis >= .75f) {
						xDelta = -1;
						xAxisDelay = axisDelayTimer;
					}					
				}
			}

			// Arrow keys count only if no stick produced a step this frame, with the same delays
			// and the same vertical-first rule.
			if (axisDelay <= 0f && yDelta == 0) {
				if (pressedDown) {
					yDelta = 1;
					axisDelay = axisDelayTimer;
				} else if (pressedUp) {
					yDelta = -1;
					axisDelay = axisDelayTimer;
				}
			}
			
			if (xAxisDelay <= 0f && yDelta == 0) {
				if (pressedRight) {
					xDelta = 1;
					xAxisDelay = axisDelayTimer;
				} else if (pressedLeft) {
					xDelta = -1;
					xAxisDelay = axisDelayTimer;
				}
			}

			if (yDelta != 0 || xDelta != 0) {
				AudioManager.instance.PlayUIRollover (Camera.main.transform, 0.5f);
			}

			currentMenuIndex += yDelta;

			// Mathf.Repeat wraps both ways: with 8 items, index -1 becomes 7 and 8 becomes 0.
			currentMenuIndex = (int)Mathf.Repeat (currentMenuIndex, menuItems.Count);
		} else if (currentState == ServerBrowserState.PRESERVER_SHUTDOWN_START) {
			SetStatusText ("Creating Room" + GetDots ());
			if (NetworkManager.instance.status == BoltStatus.IS_CLIENT) {
				// loadSetupOnShutdown is cleared before ShutdownBolt, so the shutdown runs with it
				// false; the region change below does the same.
				NetworkCallbacks.loadSetupOnShutdown = false;
				NetworkManager.instance.ShutdownBolt ();
				currentState = currentState + 1;
			}
		} else if (currentState == ServerBrowserState.PRESERVER_SHUTDOWN_WAITING) {
			SetStatusText ("Creating Room" + GetDots ());
			if (NetworkManager.instance.status == BoltStatus.IS_STOPPED) {
				currentState = currentState + 1;
			}
		} else if (currentState == ServerBrowserState.PRESERVER_SHUTDOWN_COMPLETE) {
			DLog.Log ("ServerBrowserState::PRESERVER_SHUTDOWN_COMPLETE");
			currentState = currentState + 1;
		} else if (currentState == ServerBrowserState.SERVER_CREATE_START) {
			DLog.Log ("SBS:SEVER_CREATE_START: region: " + NetworkManager.instance.ConvertFromRegionInt (region));
			BoltLauncher.SetUdpPlatform (new PhotonPlatform (NetworkManager.instance.GetPhotonPlatformConfig (NetworkManager.instance.ConvertFromRegionInt (region))));
			
			// The password typed into the create field becomes the server password.
			NetworkManager.instance.serverPassword = createPassword.text;
			NetworkManager.instance.StartBoltServer (NetworkManager.instance.serverPort);

			currentState = currentState + 1;
		} else if (currentState == ServerBrowserState.SERVER_CREATE_WAITING) {
			SetStatusText ("Creating Room" + GetDots ());
			// Advances only when NetworkManager reports IS_CLIENT and the Photon client has
			// reached JoinedLobby. Host info is then set before the room is joined.
			if (NetworkManager.instance.status == BoltStatus.IS_CLIENT && PhotonPoller.Instance.LoadBalancerClient.State == ClientState.JoinedLobby) {
				NetworkManager.instance.SetHostInfo ();
				currentState = currentState + 1;
			}
		} else if (currentState == ServerBrowserState.SERVER_CREATE_JOINED) {
			if (PhotonPoller.Instance.LoadBalancerClient.State == ClientState.Joined) {
				// Once the Photon client state is Joined, loads the BoltSetup scene through Bolt.
				BoltNetwork.LoadScene ("BoltSetup");
				currentState = currentState + 1;
			}
		} else if (currentState == ServerBrowserState.SERVER_CREATE_DONE) {
			DLog.Log ("We should be in the game noooow!");
		} else if (currentState == ServerBrowserState.REGION_SHUTDOWN_START) {
			SetStatusText ("Changing Region" + GetDots ());
			if (NetworkManager.instance.status == BoltStatus.IS_CLIENT) {
				// Restarts the region ping search. Because the state is not WAITING_BEST_REGION,
				// FoundBestRegion only refreshes the ping table when it completes.
				NetworkManager.instance.StartCoroutine (NetworkManager.instance.FindingBestRegion ());
				NetworkCallbacks.loadSetupOnShutdown = false;
				NetworkManager.instance.ShutdownBolt ();
				currentState = currentState + 1;
			}
		} else if (currentState == ServerBrowserState.REGION_SHUTDOWN_WAITING) {
			SetStatusText ("Changing Region" + GetDots ());
			if (NetworkManager.instance.status == BoltStatus.IS_STOPPED) {
				currentState = currentState + 1;
			}
		} else if (currentState == ServerBrowserState.REGION_SHUTDOWN_DONE) {
			DLog.Log ("ServerBrowserStat::REGION_SHUTDOWN_DONE");
			currentState = currentState + 1;
		} else if (currentState == ServerBrowserState.STARTING_SERVER_BROWSER_REGION) {
			SetStatusText ("Connecting to region: " + NetworkManager.instance.ConvertFromRegionCodeShort (NetworkManager.instance.ConvertFromRegionInt (region)) + GetDots ());
			BoltLauncher.SetUdpPlatform (new PhotonPlatform (NetworkManager.instance.GetPhotonPlatformConfig (NetworkManager.instance.ConvertFromRegionInt (region))));
			BoltLauncher.StartClient (NetworkManager.instance.serverPort);
			
			// Rejoins the start-up path, which again waits for IS_CLIENT and then the lobby before
			// READY.
			currentState = ServerBrowserState.WAITING_FOR_BROWSER_START;
		} else if (currentState == ServerBrowserState.CONNECTING_TO_HOST) {
			SetStatusText ("Joining game (" + Mathf.RoundToInt(joiningGameTimeoutTimer) + ")" + GetDots () );
			// Counts down from the value READY left in joiningGameTimeoutTimer. At zero,
			// ConnectionRefused(6) reports a timeout and switches to CONNECTING_TO_HOST_FAIL, so
			// this branch fires once.
			joiningGameTimeoutTimer -= Time.deltaTime;
			if (joiningGameTimeoutTimer <= 0f) {
				ConnectionRefused(6);
				DLog.Log("ServerBrowserState::Connecting_to_Host timed out, trying to resolve");
			}
		} else if (currentState == ServerBrowserState.CONNECTING_TO_HOST_FAIL) {
			connectionFailedTimer -= Time.deltaTime;
			if (connectionFailedTimer <= 0f) {
				currentState = ServerBrowserState.READY;
			}
		} else if (currentState == ServerBrowserState.FINDING_GAMES) {
			SetStatusText("Finding game" + GetDots());
			// The state stays here only when Find_Game matched no room. After findingGamesTimer
			// (set to 2 seconds there) runs out, ConnectionRefused(3) reports that no game was
			// found.
			findingGamesTimer -= Time.deltaTime;
			if (findingGamesTimer <= 0f) {
				findingGamesTimer = 1f;
				ConnectionRefused(3);
			}
		} else if (currentState == ServerBrowserState.FINDING_GAMES_FAIL) {
			SetStatusText("No games found");
			findingGamesTimer -= Time.deltaTime;
			if (findingGamesTimer <= 0f) {
				findingGamesTimer = 2f;
				currentState = ServerBrowserState.READY;
			}
		}
		
		// Cleared after the state checks and set again only when the client state changes to
		// JoinedLobby this frame, so WAITING_FOR_LOBBY_JOIN sees it true in exactly the next
		// Update.
		joinedLobby = false;
		if (PhotonPoller.Instance != null) {
			if (PhotonPoller.Instance.LoadBalancerClient != null) {
				currentClientState = PhotonPoller.Instance.LoadBalancerClient.State;
				if (currentClientState != lastClientState) {
					if (currentClientState == ClientState.JoinedLobby) {
						DLog.Log ("OnlineSetup::ClientState.JOINEDLOBBY");
						joinedLobby = true;
					}
					if (currentClientState == ClientState.Disconnected) {
						DLog.Log ("OnlineSetup::ClientState.DISCONNECTED");
                        joinedLobby = false;
					}
				}
			}
		} else {
			joinedLobby = false;
		}
		lastClientState = currentClientState;

		// Runs every frame once numPlayersSet is true, whatever the state.
		UpdateUI ();
	}

	/// <summary>
	/// Non-empty text makes UpdateUI fade the status panel in; empty text makes it fade out.
	/// </summary>
	public void SetStatusText (string text)
	{
		if (string.IsNullOrEmpty (text)) {
			statusText.text = string.Empty;
			statusPanelActivated = false;
		} else {
			statusText.text = text;
			statusPanelActivated = true;
		}
	}

	public void SetAllColor (Color c)
	{
		regionSelector.color = c;
		pageSelector.color = c;
		joinGameButton.color = c;
		findGameButton.color = c;
		createGameButton.color = c;
	}

	public void SessionListUpdated ()
	{
		// A fresh dictionary replaces the old one, so sessions gone from BoltNetwork.SessionList
		// drop out. Each kept session is stored as a Clone of the listed one.
		this.photonSessions = new Dictionary<System.Guid, UdpKit.UdpSession>();
		DLog.Log ("Session list updated: " + BoltNetwork.SessionList.Count);
		foreach (KeyValuePair<System.Guid, UdpKit.UdpSession> kvp in BoltNetwork.SessionList) {
			DLog.Log ("Session list source: " + kvp.Value.Source);
			if (kvp.Value.Source != UdpSessionSource.Photon) {
				continue;
			}
			if (kvp.Value.Source == UdpSessionSource.Photon) {
				this.photonSessions.Add(kvp.Key, kvp.Value.Clone());
			}
			DLog.Log ("Session: " + kvp.Key.ToString() + " : " + kvp.Value.Source.ToString());
			DLog.Log ("token: " + kvp.Value);
			DLog.Log ("token2: " + kvp.Value.GetProtocolToken().ToString());
			// Each Photon session's protocol token is cast to ServerInfoToken, as the join and
			// find paths also do.
			ServerInfoToken token = (ServerInfoToken) kvp.Value.GetProtocolToken();
			DLog.Log (string.Format("token: name: {0} | started: {1} | time: {2} | players: {3} | pass: {4} | private: {5} | ver: {6}", token.gameName, token.gameStarted, token.gameTime, token.numPlayers, !string.IsNullOrEmpty(token.password), token.privateRoom, token.version));
		}
		DLog.Log ("TotalServers: " + photonSessions.Count);
		totalServers = photonSessions.Count;
		// Gives the zero-based last page by integer division. 25 servers give 24 / 10 = 2, shown
		// as page 3 of 3; 10 servers give 0; 0 servers give -1 / 10, which truncates to 0.
		totalPages = Mathf.FloorToInt ((totalServers - 1) / 10);

		ClearServers ();
		// With no sessions, the first two rows show a message and the selection is dropped; this
		// needs at least two rows in serversUI.
		if (totalServers == 0) {
			serversUI [0].currentGameMode.text = "No games found :(";
			serversUI [1].currentGameMode.text = "Create a game or try a different region!";
			currentServerIndex = -1;
		} else {
			UpdateSessionList ();
			UpdateUI ();
			// Keeps the highlight on the chosen session after a refresh by finding its guid's new
			// position, so position 23 gives row 3. currentPage is not changed here.
			if (this.currentServerGuid != System.Guid.Empty) {
				for (int i = 0; i < photonSessions.Count; ++i) {
					if (photonSessions.ElementAt(i).Key == this.currentServerGuid) {
						this.currentServerIndex = i %10;
					}
				}
			}
		}
	}

	public void UpdateSessionList ()
	{
		// Steps currentPage back while its first index lies beyond the list, then fills up to ten
		// rows. With 15 sessions and currentPage 2, 20 > 15 moves it to page 1, which shows
		// sessions 10 to 14 in rows 0 to 4. Past the end, ElementAtOrDefault yields a null Value,
		// and that row keeps whatever the caller cleared.
		int numPerPage = 10;
		while (currentPage * numPerPage > photonSessions.Count) {
			currentPage--;
		}
		if (currentPage < 0) {
			currentPage = 0;
		}
		int topMost = currentPage * numPerPage;
		for (int i = 0; i < numPerPage; ++i) {
			KeyValuePair<System.Guid, UdpKit.UdpSession> currentSession = photonSessions.ElementAtOrDefault (topMost + i);
			if (currentSession.Value != null) {
				serversUI [i].SetFromSession (currentSession.Value);
			}
		}
	}

	public void UpdateUI ()
	{
		// Every frame, faces flagged changeExpression get a random expression from 0 to 8; integer
		// Random.Range excludes its upper bound.
		for (int i = 0; i < gooberFaces.Count; ++i) {
			if (gooberFaces[i].changeExpression) {
				int max = 9;
				int exp = UnityEngine.Random.Range (0, max);
				gooberFaces [i].ChangeExpression (exp);
			}
		}

		if (statusPanelActivated) {
			Color temp = statusPanel.color;
			// At statusTransitionSpeed 1, the panel goes from 0 to its 0.8 ceiling in 0.8 seconds.
			temp.a += statusTransitionSpeed * Time.deltaTime;
			temp.a = Mathf.Clamp (temp.a, 0f, .8f);
			statusPanel.color = temp;
		} else {
			Color temp = statusPanel.color;
			temp.a -= statusTransitionSpeed * Time.deltaTime;
			temp.a = Mathf.Clamp (temp.a, 0f, .8f);
			statusPanel.color = temp;
		}

		// If the highlighted item is a cleared room row, the index keeps moving in the current
		// step direction until it reaches a filled row or an item that is not a room row. With no
		// step this frame, the loop stops at once.
		ServerBrowserRoomUI roomUI = menuItems[this.currentMenuIndex].GetComponent<ServerBrowserRoomUI>();
		while (roomUI != null) {
			if (!roomUI.cleared) {
				break;
			}
			currentMenuIndex += yDelta;
			roomUI = menuItems[this.currentMenuIndex].GetComponent<ServerBrowserRoomUI>();
			if (yDelta == 0) {
				break;
			}
		}
		if (roomUI != null) {
			bool pressedSpace = Input.GetKeyDown(KeyCode.Space);
			bool pressedButton = false;
			for (int i = 0; i < 4; ++i) {
				if (ControllerInput.instance.GetButtonDown ("A", i)) {
					pressedButton = true;
				}
			}
			if (currentState == ServerBrowserState.READY) {
				if (pressedButton || pressedSpace) {
					AudioManager.instance.PlayUIClick(Camera.main.transform);
					// The row number is the last character of the row's StringID, so an id ending
					// in 3 gives row 3 and a non-digit leaves 0. Choosing the selected row again
					// deselects it. Otherwise the session index is row + page * 10, so row 3 on
					// page 2 is session 23.
					string id = roomUI.GetComponent<StringID>().id;
					int roomIndex = 0;
					int.TryParse(id.Substring(id.Length-1), out roomIndex);
					if (currentServerIndex == roomIndex) {
						currentServerIndex = -1;
					} else {
						currentServerIndex = roomIndex;
						int photonSessionsIndex = currentServerIndex + (currentPage * 10);
						currentServerGuid = photonSessions.ElementAt(photonSessionsIndex).Key;
						DLog.Log ("currentServerGUID set: " + currentServerGuid.ToString() + " : in session list: " + photonSessionsIndex);
					}
				}

			}
		}

		// Any deselection, made here or elsewhere, also clears the stored guid.
		if (currentServerIndex == -1) {
			this.currentServerGuid = Guid.Empty;
		}

		if (statusPanelActivated) {
			SetAllColor(unselectedColor);
		}

		StringID stringID = menuItems[currentMenuIndex].GetComponent<StringID>();
		// Right (xDelta 1) lowers region and left raises it, wrapped to 0..3, so right from 0
		// gives 3. A change sends the state machine through REGION_SHUTDOWN_START to reconnect.
		if (stringID.id == "Region") {
			if (xDelta != 0) {
				region -= xDelta;
				xDelta = 0;
				region = (int)Mathf.Repeat(region, 4);
				DLog.Log ("Start server (" + NetworkManager.instance.ConvertFromRegionCodeShort (NetworkManager.instance.ConvertFromRegionInt (region)) + ")");
				currentState = ServerBrowserState.REGION_SHUTDOWN_START;
				regionSelector.text = "< " + NetworkManager.instance.ConvertFromRegionCodeShort (NetworkManager.instance.ConvertFromRegionInt (region)) + " (" + GetRegionPing(region) + ") >";
			}
			helpText.text = "Change this to find games in other regions";
		} else if (stringID.id == "Server_Pages") {
			if (xDelta != 0) {
				// Page steps wrap over totalPages + 1 pages and drop the row selection. With three
				// pages, right from page 0 gives -1, which Repeat turns into page 2.
				currentPage -= xDelta;
				xDelta = 0;
				if (totalPages == 0) {
					currentPage = 0;
				} else {
					currentPage = (int)Mathf.Repeat(currentPage, totalPages + 1);
				}
				
				pageSelector.text = "< Page " + (currentPage+ 1) + " of " + (totalPages+ 1) + " >";
				currentServerIndex = -1;
				
				ClearServers();
				
				this.UpdateSessionList();
			}
			helpText.text = string.Empty;
		} else if (stringID.id == "Create_Game") {
			helpText.text = "Create a game for others to join, enter a password to make a private room";
			bool pressedSpace = Input.GetKeyDown(KeyCode.Space);
			bool pressedButton = false;
			for (int i = 0; i < 4; ++i) {
				if (ControllerInput.instance.GetButtonDown ("A", i)) {
					pressedButton = true;
				}
			}
			if (pressedButton || pressedSpace) {	
				// Ignored while QuitGameMenu.on is set or outside READY. Otherwise the
				// PRESERVER_SHUTDOWN steps in Update do the work.
				if (!QuitGameMenu.on) {
					if (currentState == ServerBrowserState.READY) {
						AudioManager.instance.PlayUIClick (Camera.main.transform);
						this.currentState = ServerBrowserState.PRESERVER_SHUTDOWN_START;
					}
				}
			}
		} else if (stringID.id == "Find_Game") {
			helpText.text = "We'll try to find you a game to join";
			bool pressedSpace = Input.GetKeyDown(KeyCode.Space);
			bool pressedButton = false;
			for (int i = 0; i < 4; ++i) {
				if (ControllerInput.instance.GetButtonDown ("A", i)) {
					pressedButton = true;
				}
			}
			if (pressedButton || pressedSpace) {	
				if (!QuitGameMenu.on) {
					if (currentState == ServerBrowserState.READY) {
						AudioManager.instance.PlayUIClick (Camera.main.transform);
						
						// This is the timer Update's FINDING_GAMES branch counts down if no room
						// matches below.
						this.findingGamesTimer = 2f;
						this.currentState = OnlineSetup.ServerBrowserState.FINDING_GAMES;
						
						// The loop stops at the first match, so Connect is called for only
						// one room that qualifies.
						foreach (KeyValuePair<Guid, UdpKit.UdpSession> kvp in this.photonSessions) {
							ServerInfoToken token = (ServerInfoToken)kvp.Value.GetProtocolToken ();
							
							// A room qualifies if it has no password, has not started, has space
							// for all local players and has the same version as OptionsManager.
							// With 3 in the room, 1 local player gives 4 and passes, while 2 would
							// give 5 and fail.
							if (token.password == string.Empty && token.gameStarted == false && token.numPlayers + PlayerManager.instance.localPlayers <= 4 && token.version == OptionsManager.instance.version) {
								ServerConnectToken serverToken = new ServerConnectToken (-1, -1, -1, -1, PlayerManager.instance.localPlayers, string.Empty);
								serverToken.numPlayers = PlayerManager.instance.localPlayers;
								serverToken.password = string.Empty;
								DLog.Log ("Connect token password: [" + serverToken.password + "] : " + serverToken.numPlayers);
								BoltNetwork.Connect (kvp.Value, serverToken);
								currentState = OnlineSetup.ServerBrowserState.CONNECTING_TO_HOST;
								break;
							}
						}
					}
				}
			}
			
		} else if (stringID.id == "Join_Game") {
			helpText.text = "Select the server you wish to join then hit this button. Private rooms require a password to join";
			bool pressedSpace = Input.GetKeyDown(KeyCode.Space);
			bool pressedButton = false;
			for (int i = 0; i < 4; ++i) {
				if (ControllerInput.instance.GetButtonDown ("A", i)) {
					pressedButton = true;
				}
			}
			if (pressedButton || pressedSpace) {
				// The checks run in order (started, then capacity, then version) and report codes
				// 2, 0 and 4 to ConnectionRefused. The join field's password is sent in the
				// connect token rather than checked here.
				if (currentState == ServerBrowserState.READY) {
					AudioManager.instance.PlayUIClick (Camera.main.transform);
					
					DLog.Log ("Trying to join session: guid: " + this.currentServerGuid.ToString ());
					// The state is set before validation; each failure below replaces it with
					// CONNECTING_TO_HOST_FAIL through ConnectionRefused.
					currentState = ServerBrowserState.CONNECTING_TO_HOST;
					
					if (this.currentServerGuid == Guid.Empty) {
						DLog.Log ("Looking for a guid that is empty");
						ConnectionRefused (7);
					}
					DLog.Log ("Join sessions: count: " + photonSessions.Count);
					bool hasSession = photonSessions.ContainsKey (this.currentServerGuid);
					
					if (!hasSession) {
						DLog.Log ("Session doesn't exist");
						ConnectionRefused (8);
						return;
					}
					var session = photonSessions [this.currentServerGuid];
					var token = (ServerInfoToken)session.GetProtocolToken ();
					
					if (!token.gameStarted) {
						if (token.numPlayers + PlayerManager.instance.localPlayers <= 4) {
							if (token.version == OptionsManager.instance.version) {
								ServerConnectToken serverToken = new ServerConnectToken (-1, -1, -1, -1, PlayerManager.instance.localPlayers, string.Empty);
								serverToken.numPlayers = PlayerManager.instance.localPlayers;
								serverToken.password = joinPassword.text;
								DLog.Log ("Connect token password set: " + !string.IsNullOrEmpty (serverToken.password) + " : " + serverToken.numPlayers);
								
								DLog.Log ("BoltNetwork.Connect: " + session.ToString () + " : " + session.Source.ToString ());
								BoltNetwork.Connect (session, serverToken);
								currentState = ServerBrowserState.CONNECTING_TO_HOST;
							} else {
								ConnectionRefused (4);
							}
						} else {
							ConnectionRefused (0);
						}
					} else {
						ConnectionRefused (2);
					}
				}
			}
		} else {
			helpText.text = string.Empty;
		}

		// Recolors every frame: every item except the two password fields goes to unselectedColor,
		// then the highlighted item and the selected room row get selectedColor.
		pageSelector.text = "< Page " + (currentPage+ 1) + " of " + (totalPages+ 1) + " >";
		for (int i = 0; i < menuItems.Count; ++i) {
			StringID id = menuItems[i].GetComponent<StringID>();
			ServerBrowserRoomUI itemRoomUI = menuItems[i].GetComponent<ServerBrowserRoomUI>();
			if (id.id == "Join_Password" || id.id == "Create_Password") {
				continue;
			}
			if (itemRoomUI != null) {
				itemRoomUI.SetColor(unselectedColor);
			} else {
				menuItems[i].GetComponent<TextMeshProUGUI>().color = unselectedColor;
			}

		}
		int currentMenu = currentMenuIndex;
		StringID stringIDColor = menuItems[currentMenu].GetComponent<StringID>();
		ServerBrowserRoomUI roomUIColor = menuItems[currentMenu].GetComponent<ServerBrowserRoomUI>();
		// Password fields are left uncolored, highlighted or not.
		if (stringIDColor.id == "Join_Password" || stringIDColor.id == "Create_Password") {

		} else if (roomUIColor != null) {
			roomUIColor.SetColor(selectedColor);
		} else {
			menuItems[currentMenu].GetComponent<TextMeshProUGUI>().color = selectedColor;
		}
		if (currentServerIndex != -1) {
			serversUI[currentServerIndex].SetColor (selectedColor);
		}
		
	}

	/// <summary>
	/// Pointer counterpart of the Region entry in UpdateUI, with the same sign and wrap; delta 1
	/// lowers region. It does not check for READY.
	/// </summary>
	public void ClickedChangeRegion (int delta)
	{
		region -= delta;
		xDelta = 0;
		region = (int)Mathf.Repeat (region, 4);
		DLog.Log ("Start server (" + NetworkManager.instance.ConvertFromRegionCodeShort (NetworkManager.instance.ConvertFromRegionInt (region)) + ")");
		currentState = ServerBrowserState.REGION_SHUTDOWN_START;
		regionSelector.text = "< " + NetworkManager.instance.ConvertFromRegionCodeShort (NetworkManager.instance.ConvertFromRegionInt (region)) + " (" + GetRegionPing(region) + ") >";
		helpText.text = "Change this to find games in other regions";
	}

	/// <summary>
	/// Same validation, error codes and connect as the Join_Game entry in UpdateUI, without the
	/// READY check.
	/// </summary>
	public void ClickedJoinGame ()
	{
		AudioManager.instance.PlayUIClick (Camera.main.transform);

		DLog.Log ("Trying to join session: guid: " + this.currentServerGuid.ToString ());
		currentState = ServerBrowserState.CONNECTING_TO_HOST;
		
		if (this.currentServerGuid == Guid.Empty) {
			DLog.Log ("Looking for a guid that is empty");
			ConnectionRefused (7);
		}
		DLog.Log ("Join sessions: count: " + this.photonSessions.Count);
		bool hasSession = photonSessions.ContainsKey (this.currentServerGuid);
		
		if (hasSession == false) {
			DLog.Log ("Session doesn't exist");
			ConnectionRefused (8);
			return;
		}
		var session = photonSessions [this.currentServerGuid];
		ServerInfoToken token = (ServerInfoToken) session.GetProtocolToken ();
		
		if (!token.gameStarted) {
			if (token.numPlayers + PlayerManager.instance.localPlayers <= 4) {
				if (token.version == OptionsManager.instance.version) {
					ServerConnectToken serverToken = new ServerConnectToken (-1, -1, -1, -1, PlayerManager.instance.localPlayers, string.Empty);
					serverToken.numPlayers = PlayerManager.instance.localPlayers;
					serverToken.password = joinPassword.text;
					DLog.Log ("Connect token password set: " + !string.IsNullOrEmpty (serverToken.password) + " : " + serverToken.numPlayers);
					BoltNetwork.Connect (session, serverToken);
					currentState = ServerBrowserState.CONNECTING_TO_HOST;
				} else {
					ConnectionRefused (4);
				}
			} else {
				ConnectionRefused (0);
			}
		} else {
			ConnectionRefused (2);
		}
	}

	/// <summary>
	/// Same search as Find_Game in UpdateUI: it connects to the first qualifying room, or stays in
	/// FINDING_GAMES until Update reports no game.
	/// </summary>
	public void ClickedFindGame ()
	{
		AudioManager.instance.PlayUIClick (Camera.main.transform);
		
		this.findingGamesTimer = 2f;
		this.currentState = OnlineSetup.ServerBrowserState.FINDING_GAMES;
		
		foreach (KeyValuePair<Guid, UdpKit.UdpSession> kvp in this.photonSessions) {
			ServerInfoToken token = (ServerInfoToken)kvp.Value.GetProtocolToken ();
			
			if (token.password == string.Empty && token.gameStarted == false && token.numPlayers + PlayerManager.instance.localPlayers <= 4 && token.version == OptionsManager.instance.version) {
				ServerConnectToken serverToken = new ServerConnectToken (-1, -1, -1, -1, PlayerManager.instance.localPlayers, string.Empty);
				serverToken.numPlayers = PlayerManager.instance.localPlayers;
				serverToken.password = string.Empty;
				DLog.Log ("Connect token password: [" + serverToken.password + "] : " + serverToken.numPlayers);
				BoltNetwork.Connect (kvp.Value, serverToken);
				currentState = OnlineSetup.ServerBrowserState.CONNECTING_TO_HOST;
				break;
			}
		}
		
	}

	/// <summary>
	/// Starts the create-room sequence in Update from whatever state is current.
	/// </summary>
	public void ClickedCreateGame ()
	{
		AudioManager.instance.PlayUIClick (Camera.main.transform);
		this.currentState = ServerBrowserState.PRESERVER_SHUTDOWN_START;
	}

	/// <summary>
	/// Pointer counterpart of row selection in UpdateUI. If row + page * 10 is past the end of
	/// photonSessions, the ArgumentOutOfRangeException from ElementAt is caught and
	/// currentServerGuid keeps its previous value.
	/// </summary>
	public void ClickedSelectServer (ServerBrowserRoomUI roomUI)
	{
		AudioManager.instance.PlayUIClick(Camera.main.transform);
		string id = roomUI.GetComponent<StringID>().id;
		int roomIndex = 0;
		int.TryParse(id.Substring(id.Length-1), out roomIndex);
		if (currentServerIndex == roomIndex) {
			currentServerIndex = -1;
		} else {
			currentServerIndex = roomIndex;
			int photonSessionsIndex = currentServerIndex + (currentPage * 10);
			try
			{
				currentServerGuid = photonSessions.ElementAt(photonSessionsIndex).Key;
			}
			catch (ArgumentOutOfRangeException)
			{
			}
			DLog.Log ("currentServerGUID set: " + currentServerGuid.ToString() + " : in session list: " + photonSessionsIndex);
		}
	}

	/// <summary>
	/// Shared failure path for joining and finding. It maps the code to a message; codes 3, 7 and 8
	/// all read "No game found" but log different event labels, and unknown codes give an empty
	/// message. It logs an event through NetworkManager with the poller's connect state, shows the
	/// failure, and after the 2-second timer Update returns to READY.
	/// </summary>
	public void ConnectionRefused (int errorCode)
	{
		string errorText = string.Empty;
		switch (errorCode) {
			case 0: errorText = "Room is full!";break;
			case 1: errorText = "Wrong Password";break;
			case 2: errorText = "Game already started!";break;
			case 3: errorText = "No game found";break;
			case 4: errorText = "Version mismatch";break;
			case 5: errorText = "Could not connect";break;
			case 6: errorText = "Connect timeout";break;
			case 7: errorText = "No game found";break;
			case 8: errorText = "No game found";break;
			default:break;
		}		
		switch (errorCode) {
			case 0: NetworkManager.instance.LogGoogleEvent("ConnectionRefused", "Full", "CS: " + PhotonPoller.Instance._connectState);break;
			case 1: NetworkManager.instance.LogGoogleEvent("ConnectionRefused", "WrongPass", "CS: " + PhotonPoller.Instance._connectState);break;
			case 2: NetworkManager.instance.LogGoogleEvent("ConnectionRefused", "GameStarted", "CS: " + PhotonPoller.Instance._connectState);break;
			case 3: NetworkManager.instance.LogGoogleEvent("ConnectionRefused", "NoGame", "CS: " + PhotonPoller.Instance._connectState);break;
			case 4: NetworkManager.instance.LogGoogleEvent("ConnectionRefused", "VersionMismatch", "CS: " + PhotonPoller.Instance._connectState);break;
			case 5: NetworkManager.instance.LogGoogleEvent("ConnectionRefused", "CouldNotConnect", "CS: " + PhotonPoller.Instance._connectState);break;
			case 6: NetworkManager.instance.LogGoogleEvent("ConnectionRefused", "Timeout", "CS: " + PhotonPoller.Instance._connectState);break;
			case 7: NetworkManager.instance.LogGoogleEvent("ConnectionRefused", "NoGame - 1", "CS: " + PhotonPoller.Instance._connectState);break;
			case 8: NetworkManager.instance.LogGoogleEvent("ConnectionRefused", "NoGame - 2", "CS: " + PhotonPoller.Instance._connectState);break;
			default:break;
		}
		DLog.Log ("Connection Refused: Reason: " + errorText);
		currentState = ServerBrowserState.CONNECTING_TO_HOST_FAIL;
		SetStatusText ("Failure: " + errorText);
		this.connectionFailedTimer = 2f;
		// Leaves the Photon room and sets the poller's connect state back to Idle after the
		// failure.
		PhotonPoller.Instance.LoadBalancerClient.OpLeaveRoom();
		PhotonPoller.Instance._connectState = PhotonPoller.ConnectState.Idle;
	}

	/// <summary>
	/// Debug dump of NetworkManager.pinged: three ping entries per session, plus its WAN and LAN
	/// endpoints.
	/// </summary>
	public void LogServers ()
	{
		DLog.Log ("Servers: " + NetworkManager.instance.pinged.Count);
		foreach (KeyValuePair<Guid, NetworkManager.PingedSession> kvp in NetworkManager.instance.pinged) {
			DLog.Log ("Server:-----");
			DLog.Log ("p0: " + kvp.Value.ping [0].isDone + " : " + kvp.Value.ping [0].time + " : " + kvp.Value.ping[0].ip);
			DLog.Log ("p1: " + kvp.Value.ping [1].isDone + " : " + kvp.Value.ping [1].time + " : " + kvp.Value.ping[1].ip);
			DLog.Log ("p2: " + kvp.Value.ping [2].isDone + " : " + kvp.Value.ping [2].time + " : " + kvp.Value.ping[2].ip);
			DLog.Log ("Session: hasWAN: " + kvp.Value.session.HasWan + " endpoint: " + kvp.Value.session.WanEndPoint);
			DLog.Log ("Session: hasLAN: " + kvp.Value.session.HasLan + " endpoing: " + kvp.Value.session.LanEndPoint);
		}
	}
}
