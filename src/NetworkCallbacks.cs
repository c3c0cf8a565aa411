/*
 * Reacts to the Bolt networking lifecycle and to every Bolt event this game defines, and routes
 * them to the game's singletons (NetworkManager, PlayerManager, GameManagerBase, ChatManager,
 * TransitionManager). On the server it decides who may join: ConnectRequest checks that the game
 * has not started, the password and the number of free seats, reserves seats, and accepts with a
 * Vector4Token naming the reserved seat indices. Connected then reads that token on both ends to
 * bind local players to online seats, and Disconnected frees a leaving client's seats. The static
 * flags carry state between callbacks, for example loadSetupOnShutdown from Disconnected to
 * BoltShutdownBegin. Most OnEvent overrides forward an event to the active game manager only when
 * its exact runtime type matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UdpKit;
using Bolt;
using Bolt.Matchmaking;
using UnityEngine.SceneManagement;
using Mono.Nat;
using System.Net.NetworkInformation;
using UnityEngine.Networking;
using System.Text.RegularExpressions;
using Rewired;

/// <summary>
/// Bolt creates instances of classes marked with this attribute as global listeners, so these
/// callbacks run without being added to a scene.
/// </summary>
[BoltGlobalBehaviour]
public class NetworkCallbacks : GlobalEventListener
{
	/// <summary>
	/// Set by Disconnected when the server connection is lost, and consumed and cleared by
	/// BoltShutdownBegin, which then loads the ShutdownNetwork scene.
	/// </summary>
	public static bool loadSetupOnShutdown = false;
	public static NetworkedPlayerManagerBehaviour nPlayerManager = null;
	/// <summary>
	/// Set true when the connection to the server drops; nothing in this class sets it back to
	/// false.
	/// </summary>
	public static bool restartingFromDisconnect = false;
	/// <summary>
	/// Only written to the log in ConnectFailed here.
	/// </summary>
	public static int connectAttemptType = 0;
	/// <summary>
	/// True from BoltShutdownBegin until the next BoltStartDone.
	/// </summary>
	public static bool isShuttingDown = false;

	/// <summary>
	/// Runs before Bolt has started, so the token types used to connect, accept and refuse are
	/// registered before any connection can carry them.
	/// </summary>
	public override void BoltStartBegin()
	{
		base.BoltStartBegin();

		DLog.Log("Registering Token Classes");
		BoltNetwork.RegisterTokenClass<CharacterCustomization>();
		BoltNetwork.RegisterTokenClass<HoldableHeadToken>();
		BoltNetwork.RegisterTokenClass<HoldableObjectToken>();
		BoltNetwork.RegisterTokenClass<ObjectScaleToken>();
		BoltNetwork.RegisterTokenClass<HeadRockToken>();
		BoltNetwork.RegisterTokenClass<Booksquirm_BlocksToken>();
		BoltNetwork.RegisterTokenClass<Vector4Token>();
		BoltNetwork.RegisterTokenClass<IntToken>();
		BoltNetwork.RegisterTokenClass<ServerInfoToken>();
		BoltNetwork.RegisterTokenClass<ServerConnectToken>();
		BoltNetwork.RegisterTokenClass<StringToken>();
		DLog.Log("Registering Token Classes done");

		// Status moves IS_STARTING here, IS_STARTED in BoltStartDone, IS_STOPPING in
		// BoltShutdownBegin, and IS_STOPPED if the start fails.
		NetworkManager.instance.status = BoltStatus.IS_STARTING;
	}

	public override void BoltStartDone()
	{

		base.BoltStartDone();

		DLog.Log("StartDone");
		NetworkManager.instance.status = BoltStatus.IS_STARTED;
		// Clears the flag that BoltShutdownBegin set, so a restart after a shutdown no longer
		// reports shutting down.
		isShuttingDown = false;

		// Single-player goes straight on to the seat registration scene.
		if(NetworkManager.instance.isSinglePlayer && BoltNetwork.isServer)
			BoltNetwork.LoadScene("BoltSetup");
	}

	/// <summary>
	/// Runs on both ends of a new connection. The accept token is the Vector4Token that
	/// ConnectRequest built: each component holds an online seat index for local player 0 to 3, or
	/// -1 when that local player has no seat.
	/// </summary>
	public override void Connected(BoltConnection connection)
	{
		DLog.Log("NetworkCallbacks::Connected!", Color.red);
		DLog.Log("Connection: " + connection.ToString());
		DLog.Log("Token: " + connection.AcceptToken);
		DLog.Log("V4 token: " + (connection.AcceptToken as Vector4Token).v);

		Vector4Token token = (connection.AcceptToken as Vector4Token);

		// A client stores the seat indices so its local controllers know which online seat they
		// drive. Vector4 holds floats, so each value is cast back to int.
		if(BoltNetwork.isClient)
		{
			DLog.Log(token.v.x + " - " + token.v.y + " - " + token.v.z + " - " + token.v.w);
			PlayerManager.instance.localToOnline [0] = (int)token.v.x;
			PlayerManager.instance.localToOnline [1] = (int)token.v.y;
			PlayerManager.instance.localToOnline [2] = (int)token.v.z;
			PlayerManager.instance.localToOnline [3] = (int)token.v.w;
			PlayerManager.instance.UpdateLocalOnlineSettings();

		}
		else
		{


			// On the server each seat that was reserved records which local player of the joining
			// machine it belongs to and remembers the connection, which Disconnected later matches
			// to free the seat. Example: token (2, 3, -1, -1) gives seat 2 localIndex 0 and seat 3
			// localIndex 1.
			if((int)token.v.x != -1)
			{
				PlayerManager.instance.networkData.state.playerData[(int)token.v.x].localIndex = 0;
				PlayerManager.instance.players[(int)token.v.x].connection = connection;
			}

			if((int)token.v.y != -1)
			{
				PlayerManager.instance.networkData.state.playerData[(int)token.v.y].localIndex = 1;
				PlayerManager.instance.players[(int)token.v.y].connection = connection;
			}

			if((int)token.v.z != -1)
			{
				PlayerManager.instance.networkData.state.playerData[(int)token.v.z].localIndex = 2;
				PlayerManager.instance.players[(int)token.v.z].connection = connection;
			}

			if((int)token.v.w != -1)
			{
				PlayerManager.instance.networkData.state.playerData[(int)token.v.w].localIndex = 3;
				PlayerManager.instance.players[(int)token.v.w].connection = connection;
			}

		}

		// The client's connect token decides whether the success is counted as direct or relayed;
		// a missing token counts as relayed.
		ServerConnectToken serverToken = connection.ConnectToken as ServerConnectToken;

		if(serverToken != null && serverToken.direct)
		{
			NetworkManager.instance.LogGoogleEvent ("NetworkCallbacks", "ConnectSuccessDirect", string.Empty);
		}
		else
		{
			NetworkManager.instance.LogGoogleEvent ("NetworkCallbacks", "ConnectSuccessRelay", string.Empty);
		}
	}

	/// <summary>
	/// Two cases: the connection lost is the server, so this machine is a client that must leave
	/// the session, or a client left a server.
	/// </summary>
	public override void Disconnected(BoltConnection connection)
	{
		base.Disconnected(connection);

		DLog.Log("NetworkCallbacks::Disconnected - server disconnect? " + (connection == BoltNetwork.server) + " - id: " + connection.ConnectionId);

		DLog.Log("We are the server: " + BoltNetwork.isServer);
		DLog.Log("We are the client: " + BoltNetwork.isClient);

		DLog.Log("Connection info: " + connection.ToString());

		if (connection == BoltNetwork.server)
		{
			DLog.Log("NetworkCallbacks::Disconnected connection==server");

			// The Adventure manager is told it is shutting down before Bolt is stopped.
			if(GameManagerBase.instance != null)
			{
				if(GameManagerBase.instance.GetType() == typeof(GameManager_Adventure))
				{
					((GameManager_Adventure)GameManagerBase.instance).shuttingDown = true;
				}
			}

			NetworkManager.instance.ShutdownBolt();
			
			// These flags make BoltShutdownBegin load the ShutdownNetwork scene and record the
			// loss; lastError 1 is the same value BoltShutdownBegin writes.
			loadSetupOnShutdown = true;
			restartingFromDisconnect = true;

			NetworkManager.instance.lastError = 1;
		}
		else
		{

			if (BoltNetwork.isServer)
			{
				// Every seat bound to this connection is freed, so a client that joined with two
				// local players frees both seats in one pass over the four seats.
				for (int i = 0; i < 4; ++i)
				{
					if(PlayerManager.instance.players[i].connection == connection)
					{
						DLog.Log("Handling player [" + i + "] leaving");
						PlayerManager.instance.players[i].isAssigned = false;

						PlayerManager.instance.networkData.state.playerData[i].isAssigned = false;

						// Each freed seat lowers the networked player count by one, and the local
						// count is copied from it.
						PlayerManager.instance.networkData.state.totalPlayers --;
						PlayerManager.instance.totalPlayers = PlayerManager.instance.networkData.state.totalPlayers;
						PlayerManager.instance.players[i].isOnline = false;
						// The seat's local and online indices are reset to the seat number,
						// undoing the mapping that Connected set.
						PlayerManager.instance.players[i].localPlayer = i;
						PlayerManager.instance.networkData.state.playerData[i].localIndex = i;
						PlayerManager.instance.players[i].connection = null;

						// What becomes of the seat depends on the scene. In online character setup
						// before the game starts, the seat's setup UI is destroyed and the seat is
						// reopened for another online player. Once the game is starting, or in any
						// other manager, a bot takes over the seat.
						if(GameManagerBase.instance != null)
						{
							if(GameManagerBase.instance.GetType() == typeof(OnlineCharacterSetup))
							{
								if(!(GameManagerBase.instance as OnlineCharacterSetup).gameStarting)
								{
									UnityEngine.Object.Destroy(((OnlineCharacterSetup)GameManagerBase.instance).uis[i].gameObject);

									ChatManager.instance.SendChatMessage(i, "left the game");

									PlayerManager.instance.players[i].isLocal = false;
									PlayerManager.instance.players[i].isOnline = true;
									PlayerManager.instance.players[i].isAI = false;
									// Only seat 0's ready flag and the server-wide everyone-ready
									// flag are cleared, so the lobby has to be confirmed again.
									PlayerManager.instance.networkData.state.playerData[0].ready = false;
									PlayerManager.instance.networkData.state.everyoneReadyServer = false;

									// In the lobby the count is then set to 4, replacing the
									// decremented value written above.
									PlayerManager.instance.networkData.state.totalPlayers = 4;
								}
								else
								{
									ChatManager.instance.SendChatMessage(i, "left the game and will be replaced by a bot");

									PlayerManager.instance.players[i].isLocal = true;
									PlayerManager.instance.players[i].isAI = true;
								}
							}
							else
							{
								ChatManager.instance.SendChatMessage(i, "left the game and will be replaced by a bot");

								PlayerManager.instance.players[i].isLocal = true;
								PlayerManager.instance.players[i].isAI = true;
							}
						}

						// Clients learn which seat left through PlayerDisconnectedEvent, which
						// OnEvent below passes on to the active game manager.
						PlayerDisconnectedEvent evt = PlayerDisconnectedEvent.Create();
						evt.onlineIndex = i;
						evt.Send();

						// A confirmation marked with seat 0 is also sent; the
						// Game_ConfirmationEvent handler below passes it to the minigames that
						// collect confirmations.
						Game_ConfirmationEvent e = Game_ConfirmationEvent.Create();
						e.onlineIndex = 0;
						e.Send();


					}
				}
			}
			else
			{
				DLog.Log("NetworkCallbacks::Disconnect some client disconnected");
			}
		}
	}

	public override void BoltShutdownBegin(AddCallback registerDoneCallback)
	{
		base.BoltShutdownBegin(registerDoneCallback);

		isShuttingDown = true;

		DLog.Log("NetworkCallbacks::BoltShutdownBegin() - loadSetupOnShutdown: " + loadSetupOnShutdown);

		// Consumes the flag set in Disconnected: the shutdown scene is loaded once, and the flag
		// is cleared so a later, deliberate shutdown does not load it again.
		if(loadSetupOnShutdown)
		{
			NetworkManager.instance.lastError = 1;
			SceneManager.LoadScene("ShutdownNetwork");

			loadSetupOnShutdown = false;	
		}

		NetworkManager.instance.status = BoltStatus.IS_STOPPING;

		// A new session has to probe NAT again; PortMappingChanged and ZeusNatProbeResult set this
		// flag back to true.
		NetworkManager.instance.natProbeDone = false;
	}

	public override void BoltStartFailed()
	{
		base.BoltStartFailed();

		DLog.Log ("NetworkCallbacks::BoltStartFailed");

		// A failed start sends the player to the shutdown scene and marks the network stopped,
		// without passing through BoltShutdownBegin.
		SceneManager.LoadScene("ShutdownNetwork");

		NetworkManager.instance.status = BoltStatus.IS_STOPPED;

		NetworkManager.instance.LogGoogleEvent ("NetworkCallbacks", "StartFailed", string.Empty);
	}

	public override void ConnectFailed (UdpEndPoint endpoint, IProtocolToken token)
	{
		base.ConnectFailed (endpoint, token);

		// A connect token counts as direct only when one was given and its direct flag is set; a
		// null token counts as relayed.
		bool direct = token != null && (token as ServerConnectToken).direct;

		DLog.Log ("NetworkCallbacks::ConnectFailed: " + connectAttemptType + " : token direct: " + direct);

		NetworkManager.instance.LogGoogleEvent ("NetworkCallbacks", "ConnectFailed", string.Empty);

		if(direct)
		{
			NetworkManager.instance.LogGoogleEvent ("NetworkCallbacks", "ConnectFailedDirect", string.Empty);
		}
		else
		{
			NetworkManager.instance.LogGoogleEvent ("NetworkCallbacks", "ConnectFailedRelay", string.Empty);
		}

		// A failed direct attempt only returns, so Bolt keeps running. A failed relayed attempt
		// shuts Bolt down and loads the shutdown scene.
		if(direct)
		{
			return;
		}

		DLog.Log ("Could not connect ... sending you back to the mainmenu");

		NetworkManager.instance.ShutdownBolt ();
		SceneManager.LoadScene("ShutdownNetwork");
	}

	public override void ConnectAttempt (UdpEndPoint endpoint, IProtocolToken token)
	{
		base.ConnectAttempt (endpoint, token);

		DLog.Log ("Attempt Token is null? " + (token == null));

		if(token != null)
		{
			ServerConnectToken tk = token as ServerConnectToken;
			DLog.Log ("NetworkCallbacks::ConnectAttempt " + tk.direct + " - " + tk.numPlayers);
		}
	}

	public override void ConnectRefused (UdpEndPoint endpoint, IProtocolToken token)
	{
		base.ConnectRefused (endpoint, token);

		DLog.Log ("Connect Refused");

		// The refusal token is the IntToken built in ConnectRequest; its value is the reason code:
		// 0 not enough free seats, 1 wrong password, 2 game already started.
		IntToken iToken = (IntToken)token;

		if(OnlineSetup.instance != null)
		{
			OnlineSetup.instance.ConnectionRefused(iToken.value);
		}
	}


	public override void PortMappingChanged (Bolt.INatDevice device, Bolt.IPortMapping portMapping)
	{
		base.PortMappingChanged (device, portMapping);

		DLog.Log ("-------------------------------------------Port mapping changed");
		// Either NAT callback marks the probe as done; BoltShutdownBegin resets it.
		NetworkManager.instance.natProbeDone = true;
	}

	public override void ZeusNatProbeResult (NatFeatures features)
	{
		base.ZeusNatProbeResult (features);

		DLog.Log ("-----------------------------------Nat probe result: " + features.ToString());
		NetworkManager.instance.natProbeDone = true;
	}

	/// <summary>
	/// Server-side admission. Checks run in order: game already started (refuse 2), password
	/// (refuse 1), enough free seats (refuse 0); only then are seats reserved and the connection
	/// accepted.
	/// </summary>
	public override void ConnectRequest (UdpEndPoint endpoint, IProtocolToken token)
	{
		base.ConnectRequest (endpoint, token);

		DLog.Log ("Connect Request");
		DLog.Log ("Request Token is null? " + (token == null));

		IntToken refuseToken = new IntToken();

		// Refused before the token is read, so a started game turns away every request with code
		// 2.
		if(GamesManager.instance.gameStarted)
		{
			refuseToken.value = 2;

			BoltNetwork.Refuse(endpoint, refuseToken);
			return;
		}

		// A request with no token is treated as one built from fixed values: no seats and an empty
		// password.
		if(token == null) token = new ServerConnectToken(-1, -1, -1, -1, 1, string.Empty);

		ServerConnectToken serverToken = (ServerConnectToken)token;
		DLog.Log (serverToken.player1 + ":" + serverToken.player2 + ":" + serverToken.player3 + ":" + serverToken.player4 + ":" + serverToken.numPlayers + ":" + serverToken.direct);

		DLog.Log ("Requesting slot for players: " + (token as ServerConnectToken).numPlayers);
		ServerConnectToken assignedSlotToken = new ServerConnectToken();

		assignedSlotToken.player1 = -1;
		assignedSlotToken.player2 = -1;
		assignedSlotToken.player3 = -1;
		assignedSlotToken.player4 = -1;

		int requested = (token as ServerConnectToken).numPlayers;
		int availableSlots = 0;

		// Counts seats whose networked state is not assigned. Example: seats 0 and 1 assigned
		// gives availableSlots 2.
		for (int i = 0; i < 4; ++i)
		{
			if(!PlayerManager.instance.networkData.state.playerData[i].isAssigned)
			{
				++availableSlots;
			}
		}

		DLog.Log (availableSlots + " : " + requested);

		int newPlayer = -1;

		string serverPassword = NetworkManager.instance.serverPassword;
		string clientPassword = (token as ServerConnectToken).password;

		// Both passwords are lowercased and stripped of spaces, but the result is only logged.
		serverPassword = serverPassword.ToLower();
		serverPassword = System.Text.RegularExpressions.Regex.Replace(serverPassword, " ", string.Empty);

		clientPassword = clientPassword.ToLower();
		clientPassword = System.Text.RegularExpressions.Regex.Replace(clientPassword, " ", string.Empty);

		DLog.Log("Recieved pass matches actual pass: " + (clientPassword == serverPassword));

		// The refusal compares the raw, unnormalized strings, so a password differing only in case
		// or spaces is refused with code 1.
		if((token as ServerConnectToken).password != NetworkManager.instance.serverPassword)
		{
			refuseToken.value = 1;
			BoltNetwork.Refuse(endpoint, refuseToken);
			return;
		}

		// Example: 2 free seats and a request for 3 is refused with code 0; a request for 2
		// reserves two seats.
		if(availableSlots >= requested)
		{
			// Each reservation marks the seat assigned in both the networked state and
			// PlayerManager before the next GetFirstUnassigned call, so the next call sees it as
			// taken. Unused token fields stay -1.
			if(requested == 1)
			{
				newPlayer = PlayerManager.instance.GetFirstUnassigned();

				PlayerManager.instance.networkData.state.playerData[newPlayer].isAssigned = true;
				PlayerManager.instance.players [newPlayer].isAssigned = true;

				assignedSlotToken.player1 = newPlayer;
			}
			else if(requested == 2)
			{
				newPlayer = PlayerManager.instance.GetFirstUnassigned();

				PlayerManager.instance.networkData.state.playerData[newPlayer].isAssigned = true;
				PlayerManager.instance.players [newPlayer].isAssigned = true;

				assignedSlotToken.player1 = newPlayer;

				newPlayer = PlayerManager.instance.GetFirstUnassigned();

				PlayerManager.instance.networkData.state.playerData[newPlayer].isAssigned = true;
				PlayerManager.instance.players [newPlayer].isAssigned = true;

				assignedSlotToken.player2 = newPlayer;
			}
			else if(requested == 3)
			{
				newPlayer = PlayerManager.instance.GetFirstUnassigned();

				PlayerManager.instance.networkData.state.playerData[newPlayer].isAssigned = true;
				PlayerManager.instance.players [newPlayer].isAssigned = true;

				assignedSlotToken.player1 = newPlayer;

				newPlayer = PlayerManager.instance.GetFirstUnassigned();

				PlayerManager.instance.networkData.state.playerData[newPlayer].isAssigned = true;
				PlayerManager.instance.players [newPlayer].isAssigned = true;

				assignedSlotToken.player2 = newPlayer;

				newPlayer = PlayerManager.instance.GetFirstUnassigned();

				PlayerManager.instance.networkData.state.playerData[newPlayer].isAssigned = true;
				PlayerManager.instance.players [newPlayer].isAssigned = true;

				assignedSlotToken.player3 = newPlayer;

			}

			DLog.Log("Accepting connection with [" + requested + "] slots requested");
			DLog.Log(assignedSlotToken.player1 + " - " + assignedSlotToken.player2 + " - " + assignedSlotToken.player3 + " - " + assignedSlotToken.player4);

			// The reserved indices travel to both peers as the accept token and are read back in
			// Connected.
			Vector4Token vToken = new Vector4Token();
			vToken.v = new Vector4(assignedSlotToken.player1, assignedSlotToken.player2, assignedSlotToken.player3, assignedSlotToken.player4);

			BoltNetwork.Accept(endpoint, vToken);
		}
		else
		{
			refuseToken.value = 0;
			BoltNetwork.Refuse(endpoint, refuseToken);
		}
	}

	public override void SceneLoadLocalBegin(string map)
	{
		base.SceneLoadLocalBegin (map);
	}

	public override void SceneLoadLocalDone(string map)
	{
		base.SceneLoadLocalDone (map);

		DLog.Log("NetworkCallbacks::SceneLoadLocalDone " + SceneManager.GetActiveScene().name);

		// After Bolt finishes loading a scene on this machine, the transition controller is told
		// so, when one exists.
		if(TransitionManager.instance != null && TransitionManager.instance.transitionController != null)
		{
			TransitionManager.instance.transitionController.BoltLoad();
		}
	}

	public override void SessionListUpdated(Map<Guid, UdpSession> sessionList)
	{
		DLog.Log("SessionListUpdated", Color.cyan);
		base.SessionListUpdated (sessionList);

		// The session list is forwarded as is; NetworkManager handles it.
		NetworkManager.instance.SessionListUpdated (sessionList);
	}

	/// <summary>
	/// Asks the server to destroy a networked entity. The event goes only to the server, which
	/// handles it in the Game_DestroyObject OnEvent below. A null entity sends nothing.
	/// </summary>
	public static void SendDestroyEvent(BoltEntity e)
	{
		if(e == null)
		{
			return;
		}

		Game_DestroyObject evt = Game_DestroyObject.Create(GlobalTargets.OnlyServer);

		evt.entity = e;
		evt.Send ();
	}

	public override void OnEvent(Game_DestroyObject evnt)
	{
		base.OnEvent (evnt);

		// An event whose entity is null is ignored.
		if(evnt.entity != null)
		{
			BoltNetwork.Destroy(evnt.entity.gameObject);
		}
	}

	public override void OnEvent(StartLoadScene evnt)
	{
		base.OnEvent (evnt);

		// Starts a level load through the transition manager with the scene name from the event.
		TransitionManager.instance.LoadLevel(evnt.scene, false, true);
	}

	// The server keeps the roster: a request with no slot takes the first free one, a bot's
	// request writes its own slot, and the seats' ready flags and looks follow their events.
	public override void OnEvent(InitializePlayerData evnt)
	{
		// Clients ignore this event, and so does a server that does not yet have the networked
		// player data.
		if(!BoltNetwork.isServer || PlayerManager.instance.networkData == null) return;
		INetworkedPlayerManager state = PlayerManager.instance.networkData.state;
		int slot = evnt.onlineIndex;
		if(slot == -1)
		{
			// The search picks the first seat that is neither assigned nor holds a guid. Example:
			// seats 0 and 1 assigned, seat 2 holding a guid, seat 3 empty gives slot 3. With no
			// such seat the request is dropped.
			for(int i = 0; i < state.playerData.Length && slot == -1; i++)
				if(!state.playerData[i].isAssigned && state.playerData[i].guid == Guid.Empty) slot = i;
			if(slot == -1) return;
			// Online, the host only fills the slots' data: a slot is assigned when a player takes it (OnlineCharacterSetup, ConnectRequest).
			state.playerData[slot].isAssigned = NetworkManager.instance.isSinglePlayer;
			state.playerData[slot].guid = evnt.guid;
			state.playerData[slot].playerColor = PlayerManager.instance.GetPlayerDefaultColor(slot);
		}
		else
		{
			// An explicit seat keeps its assigned flag and guid and takes the color from the
			// event, while a searched seat gets that seat's default color.
			state.playerData[slot].playerColor = evnt.playerColor;
		}
		// Fields written for both cases; costume entries 0 to 2 come from the three separate event
		// fields.
		state.playerData[slot].onlineIndex = slot;
		state.playerData[slot].localIndex = evnt.localIndex;
		state.playerData[slot].playerName = evnt.playerName;
		state.playerData[slot].playerCostume[0] = evnt.playerCostume0;
		state.playerData[slot].playerCostume[1] = evnt.playerCostume1;
		state.playerData[slot].playerCostume[2] = evnt.playerCostume2;
	}

	public override void OnEvent(InitializePlayerDataCustomization evnt)
	{
		// Updates an existing seat's look and name only; it does not assign the seat, and clients
		// ignore it.
		if(!BoltNetwork.isServer || PlayerManager.instance.networkData == null) return;
		var data = PlayerManager.instance.networkData.state.playerData[evnt.onlineIndex];
		data.playerColor = evnt.playerColor;
		data.playerCostume[0] = evnt.playerCostume0;
		data.playerCostume[1] = evnt.playerCostume1;
		data.playerCostume[2] = evnt.playerCostume2;
		data.playerName = evnt.playerName;
	}

	public override void OnEvent(InitializePlayerDataReady evnt)
	{
		// Ready and unready are set only by the server, for the seat named in the event.
		if(BoltNetwork.isServer && PlayerManager.instance.networkData != null)
			PlayerManager.instance.networkData.state.playerData[evnt.onlineIndex].ready = true;
	}

	public override void OnEvent(InitializePlayerDataUnready evnt)
	{
		if(BoltNetwork.isServer && PlayerManager.instance.networkData != null)
			PlayerManager.instance.networkData.state.playerData[evnt.onlineIndex].ready = false;
	}

	public override void OnEvent (PlayerDrinkEvent evnt)
	{
		// Passed to the manager cast as OnlineScoreScene, with no type check first.
		base.OnEvent (evnt);

		(GameManagerBase.instance as OnlineScoreScene).PlayerDrinkCallback (evnt);
	}

	public override void OnEvent(InitializePlayerDrink evnt)
	{
		base.OnEvent (evnt);

		DLog.Log ("rec event InitializePlayerDrink");

		// The handlers from here on compare the exact runtime type with typeof, so a subclass of a
		// listed manager does not match. Several types may be listed for one event; each test is
		// separate, and the one that matches gets the call.
		if(GameManagerBase.instance.GetType() == typeof(OnlineScoreScene))
		{
			(GameManagerBase.instance as OnlineScoreScene).InitializePlayerDrinkCallback (evnt);
		}
	}

	public override void OnEvent(TileBrawl_TargetEvent evnt)
	{
		base.OnEvent (evnt);

		// The same tile event reaches any of four minigames; each receives the seat index and the
		// tile number.
		if(GameManagerBase.instance.GetType() == typeof(GameManager_TargetBrawl))
		{
			(GameManagerBase.instance as GameManager_TargetBrawl).ReceiveTileEvent (evnt.onlineIndex, evnt.tileNum);
		}

		if(GameManagerBase.instance.GetType() == typeof(GameManager_PaintBalls))
		{
			(GameManagerBase.instance as GameManager_PaintBalls).ReceiveTileEvent (evnt.onlineIndex, evnt.tileNum);
		}

		if(GameManagerBase.instance.GetType() == typeof(GameManager_TileDriver))
		{
			(GameManagerBase.instance as GameManager_TileDriver).ReceiveTileEvent (evnt.onlineIndex, evnt.tileNum);
		}

		if(GameManagerBase.instance.GetType() == typeof(GameManager_Fingerguns))
		{
			(GameManagerBase.instance as GameManager_Fingerguns).ReceiveTileEvent (evnt.onlineIndex, evnt.tileNum);
		}
	}

	public override void OnEvent(Adventure_HouseVoice evnt)
	{
		base.OnEvent (evnt);

		if(GameManagerBase.instance.GetType() == typeof(GameManager_Adventure))
		{
			(GameManagerBase.instance as GameManager_Adventure).ReceiveHouseVoiceEvent(evnt);
		}
	}


	public override void OnEvent(Adventure_SendWhaleServerFrame evnt)
	{
		base.OnEvent (evnt);

		if(GameManagerBase.instance.GetType() == typeof(GameManager_Adventure))
		{
			(GameManagerBase.instance as GameManager_Adventure).ReceiveWhaleServerFrameEvent(evnt);
		}
	}

	public override void OnEvent(BubbleBumper_Pickup evnt)
	{
		base.OnEvent (evnt);

		// The pickup event only carries the seat index; the matching minigame decides what was
		// collected.
		if(GameManagerBase.instance.GetType() == typeof(GameManager_BubbleBumper))
		{
			(GameManagerBase.instance as GameManager_BubbleBumper).PickupCollectableCallback(evnt.onlineIndex);
		}

		if(GameManagerBase.instance.GetType() == typeof(GameManager_BoulderDash))
		{
			(GameManagerBase.instance as GameManager_BoulderDash).PickupCollectableCallback(evnt.onlineIndex);
		}

		if(GameManagerBase.instance.GetType() == typeof(GameManager_Spleef))
		{
			(GameManagerBase.instance as GameManager_Spleef).PickupCollectableCallback(evnt.onlineIndex);
		}

		if(GameManagerBase.instance.GetType() == typeof(GameManager_LavaFalls))
		{
			(GameManagerBase.instance as GameManager_LavaFalls).PickupCollectableCallback(evnt.onlineIndex);
		}

		if(GameManagerBase.instance.GetType() == typeof(GameManager_CandyBrawl))
		{
			(GameManagerBase.instance as GameManager_CandyBrawl).PickupCollectableCallback(evnt.onlineIndex);
		}

		if(GameManagerBase.instance.GetType() == typeof(GameManager_ChasingGhosts))
		{
			(GameManagerBase.instance as GameManager_ChasingGhosts).PickupCollectableCallback(evnt.onlineIndex);
		}

		if(GameManagerBase.instance.GetType() == typeof(GameManager_SlipperySprint))
		{
			(GameManagerBase.instance as GameManager_SlipperySprint).PickupCollectableCallback(evnt.onlineIndex);
		}

		if(GameManagerBase.instance.GetType() == typeof(GameManager_GooberGrab))
		{
			(GameManagerBase.instance as GameManager_GooberGrab).PickupCollectableCallback(evnt.onlineIndex);
		}

		if(GameManagerBase.instance.GetType() == typeof(GameManager_Jumpman))
		{
			(GameManagerBase.instance as GameManager_Jumpman).PickupCollectableCallback(evnt.onlineIndex);
		}

		if(GameManagerBase.instance.GetType() == typeof(GameManager_FishyTreasure))
		{
			(GameManagerBase.instance as GameManager_FishyTreasure).PickupCollectableCallback(evnt.onlineIndex);
		}
	}

	public override void OnEvent(Game_CutShrubEvent evnt)
	{
		base.OnEvent (evnt);
		
		if(GameManagerBase.instance.GetType() == typeof(GameManager_RupeeRuckus))
		{
			(GameManagerBase.instance as GameManager_RupeeRuckus).CutShrubCallback(evnt.onlineIndex, evnt.hasGem, evnt.index);
		}
	}

	public override void OnEvent(CrumblingTiles_TileEvent evnt)
	{
		base.OnEvent (evnt);

		// Both Spleef and Adventure handle crumbling tiles with the same index and step count.
		if(GameManagerBase.instance.GetType() == typeof(GameManager_Spleef))
		{
			(GameManagerBase.instance as GameManager_Spleef).ActivateTile(evnt.index, evnt.numSteps);
		}

		if(GameManagerBase.instance.GetType() == typeof(GameManager_Adventure))
		{
			(GameManagerBase.instance as GameManager_Adventure).ActivateTile(evnt.index, evnt.numSteps);
		}
	}

	public override void OnEvent(Game_ResetDisappearingBlocks evnt)
	{
		base.OnEvent (evnt);

		if(GameManagerBase.instance.GetType() == typeof(GameManager_Adventure))
		{
			(GameManagerBase.instance as GameManager_Adventure).ResetDisappearingBlocks();
		}
	}

	public override void OnEvent(Game_DropHeadEvent evnt)
	{
		base.OnEvent (evnt);

		if(GameManagerBase.instance.GetType() == typeof(GameManager_Spleef))
		{
			(GameManagerBase.instance as GameManager_Spleef).DropHead(evnt.onlineIndex);
		}

		if(GameManagerBase.instance.GetType() == typeof(GameManager_LavaFalls))
		{
			(GameManagerBase.instance as GameManager_LavaFalls).DropHead(evnt.onlineIndex);
		}
	}

	public override void OnEvent(LavaBlocks_FallEvent evnt)
	{
		base.OnEvent (evnt);

		if(GameManagerBase.instance.GetType() == typeof(GameManager_LavaFalls))
		{
			(GameManagerBase.instance as GameManager_LavaFalls).DropBlock(evnt.index);
		}
	}

	public override void OnEvent(Game_DisableZombie evnt)
	{
		base.OnEvent (evnt);

		if (GameManagerBase.instance.GetType () == typeof(GameManager_ZombieBrawl)) 
		{
			(GameManagerBase.instance as GameManager_ZombieBrawl).DisableZombie(evnt.index, evnt.onlineIndex, evnt.brainIndex);
		}
	}

	public override void OnEvent(Game_EnableZombie evnt)
	{
		base.OnEvent (evnt);

		if (GameManagerBase.instance.GetType () == typeof(GameManager_ZombieBrawl)) 
		{
			(GameManagerBase.instance as GameManager_ZombieBrawl).EnableZombie(evnt.index);
		}

		// Fingerguns reuses this event to trigger its special event with the event's index.
		if(GameManagerBase.instance.GetType() == typeof(GameManager_Fingerguns))
		{
			(GameManagerBase.instance as GameManager_Fingerguns).RecieveSpecialEvent(evnt.index);
		}
	}

	public override void OnEvent(Game_SendRandomSeed evnt)
	{
		base.OnEvent (evnt);

		// Each listed minigame receives the server's seed. A board game also receives it through
		// ReceivedRandomSeedBG; both calls happen if a listed type is also a board game.
		if(GameManagerBase.instance.GetType() == typeof(GameManager_FoodRace))
		{
			(GameManagerBase.instance as GameManager_FoodRace).ReceivedRandomSeed (evnt.seed);
		}

		if(GameManagerBase.instance.GetType() == typeof(GameManager_Gauntlet))
		{
			(GameManagerBase.instance as GameManager_Gauntlet).ReceivedRandomSeed(evnt.seed);
		}

		if(GameManagerBase.instance.GetType() == typeof(GameManager_Paperboy))
		{
			(GameManagerBase.instance as GameManager_Paperboy).ReceivedRandomSeed (evnt.seed);
		}

		if(GameManagerBase.instance.GetType() == typeof(GameManager_RollCall))
		{
			(GameManagerBase.instance as GameManager_RollCall).ReceivedRandomSeed(evnt.seed);
		}

		if(GameManagerBase.instance.GetType() == typeof(GameManager_TileDriver))
		{
			(GameManagerBase.instance as GameManager_TileDriver).ReceivedRandomSeed(evnt.seed);
		}

		if(GameManagerBase.instance.GetType() == typeof(GameManager_TwistedSystem))
		{
			(GameManagerBase.instance as GameManager_TwistedSystem).ReceivedRandomSeed(evnt.seed);
		}

		if (GameManagerBase.instance.isBoardGame) 
		{
			GameManagerBase.instance.ReceivedRandomSeedBG(evnt.seed);
		}

	}

	public override void OnEvent(Game_ConfirmationEvent evnt)
	{
		base.OnEvent (evnt);

		// Routes seat confirmations, including the seat 0 confirmation that Disconnected sends, to
		// the minigames that collect them.
		if(GameManagerBase.instance.GetType() == typeof(GameManager_FoodRace))
		{
			(GameManagerBase.instance as GameManager_FoodRace).ReceivedConfirmationEvent (evnt.onlineIndex);
		}

		if(GameManagerBase.instance.GetType() == typeof(GameManager_Gauntlet))
		{
			(GameManagerBase.instance as GameManager_Gauntlet).ReceivedConfirmationEvent(evnt.onlineIndex);
		}

		if(GameManagerBase.instance.GetType() == typeof(GameManager_Paperboy))
		{
			(GameManagerBase.instance as GameManager_Paperboy).ReceivedConfirmationEvent(evnt.onlineIndex);
		}

		if(GameManagerBase.instance.GetType() == typeof(GameManager_RollCall))
		{
			(GameManagerBase.instance as GameManager_RollCall).ReceivedConfirmationEvent(evnt.onlineIndex);
		}

		if(GameManagerBase.instance.GetType() == typeof(GameManager_TileDriver))
		{
			(GameManagerBase.instance as GameManager_TileDriver).ReceivedConfirmationEvent(evnt.onlineIndex);
		}

		if(GameManagerBase.instance.GetType() == typeof(GameManager_TwistedSystem))
		{
			(GameManagerBase.instance as GameManager_TwistedSystem).ReceivedConfirmationEvent(evnt.onlineIndex);
		}
	}

	public override void OnEvent(Game_EatingInput evnt)
	{
		base.OnEvent (evnt);

		// Food Race and Totem Tower share this input event; each gets the seat index and the input
		// value.
		if(GameManagerBase.instance.GetType() == typeof(GameManager_FoodRace))
		{
			(GameManagerBase.instance as GameManager_FoodRace).ReceivedEatingInput(evnt.onlineIndex, evnt.input);
		}

		if (GameManagerBase.instance.GetType () == typeof(GameManager_TotemTower)) 
		{
			(GameManagerBase.instance as GameManager_TotemTower).ReceiveInput(evnt.onlineIndex, evnt.input);
		}
	}

	public override void OnEvent(PlayerDashEvent evnt)
	{
		base.OnEvent (evnt);

		if(GameManagerBase.instance.GetType() == typeof(GameManager_Bumpercars))
		{
			(GameManagerBase.instance as GameManager_Bumpercars).ReceiveDashEvent (evnt.onlineIndex, evnt.direction);
		}

		if(GameManagerBase.instance.GetType() == typeof(GameManager_Sumoballs))
		{
			(GameManagerBase.instance as GameManager_Sumoballs).ReceiveDashEvent (evnt.onlineIndex, evnt.direction);
		}

		if(GameManagerBase.instance.GetType() == typeof(GameManager_BubbleBumper))
		{
			(GameManagerBase.instance as GameManager_BubbleBumper).ReceiveDashEvent (evnt.onlineIndex, evnt.direction);
		}

		if(GameManagerBase.instance.GetType() == typeof(GameManager_Faceball))
		{
			(GameManagerBase.instance as GameManager_Faceball).ReceiveDashEvent (evnt.onlineIndex, evnt.direction);
		}
	}

	// A seat's input for one physics frame, sent by its owner: the ball keeps it under that frame (the first for a frame
	// stands, so the owner's own copy changes nothing).
	public override void OnEvent(PhysicsInputCommand evnt)
	{
		base.OnEvent (evnt);

		// Stored only in Rolling Racers, and only when that seat has a ball.
		if(GameManagerBase.instance.GetType() == typeof(GameManager_RollingRacers) && GameManagerBase.instance.networkedBubbles[evnt.onlineIndex] != null)
		{
			GameManagerBase.instance.networkedBubbles[evnt.onlineIndex].StoreLocalInput (evnt);
		}
	}

	public override void OnEvent(Player_GauntletDoneEvent evnt)
	{
		base.OnEvent (evnt);

		if(GameManagerBase.instance.GetType() == typeof(GameManager_Gauntlet))
		{
			(GameManagerBase.instance as GameManager_Gauntlet).ReceiveGauntletDone(evnt.onlineIndex);
		}
	}

	public override void OnEvent(Player_GauntletDoneServerEvent evnt)
	{
		base.OnEvent (evnt);

		if(GameManagerBase.instance.GetType() == typeof(GameManager_Gauntlet))
		{
			(GameManagerBase.instance as GameManager_Gauntlet).ReceiveGauntletDoneServer(evnt.onlineIndex);
		}
	}

	public override void OnEvent(Player_GauntletRespawnEvent evnt)
	{
		base.OnEvent (evnt);

		if(GameManagerBase.instance.GetType() == typeof(GameManager_Gauntlet))
		{
			(GameManagerBase.instance as GameManager_Gauntlet).ReceiveRespawnEvent(evnt.onlineIndex, evnt.position);
		}

		if(GameManagerBase.instance.GetType() == typeof(GameManager_Adventure))
		{
			(GameManagerBase.instance as GameManager_Adventure).ReceiveRespawnEvent(evnt.onlineIndex, evnt.position);
		}
	}

	public override void OnEvent(Booksquirm_ChangeBlocks evnt)
	{
		base.OnEvent (evnt);

		if(GameManagerBase.instance.GetType() == typeof(GameManager_Booksquirm))
		{
			(GameManagerBase.instance as GameManager_Booksquirm).ReceiveBlockChange (evnt);
		}
	}

	public override void OnEvent(Game_PaperboyThrow evnt)
	{
		base.OnEvent (evnt);

		if(GameManagerBase.instance.GetType() == typeof(GameManager_Paperboy))
		{
			(GameManagerBase.instance as GameManager_Paperboy).ReceiveThrowEvent (evnt);
		}
	}

	public override void OnEvent(Game_ScoreEvent evnt)
	{
		base.OnEvent (evnt);

		// Sent to whichever manager is active, with no type check.
		GameManagerBase.instance.ReceiveScoreEvent(evnt.onlineIndex, evnt.score);
	}

	public override void OnEvent(PlayerScoreEvent evnt)
	{
		base.OnEvent (evnt);

		GameManagerBase.instance.scoresText.CreatePopupEvent(evnt.score, evnt.onlineIndex);
	}

	public override void OnEvent(NInputState evnt)
	{
		base.OnEvent (evnt);

		GameManagerBase.instance.ReceiveInputEvent(evnt);
	}

	public override void OnEvent(NInputStateEmpty evnt)
	{
		base.OnEvent (evnt);

		GameManagerBase.instance.ReceiveInputEvent(evnt);
	}

	public override void OnEvent(Game_TriggerAction evnt)
	{
		base.OnEvent (evnt);

		// Each of three minigames gives this action its own meaning: a shot, a crowning or a
		// sound.
		if(GameManagerBase.instance.GetType() == typeof(GameManager_Fingerguns))
		{
			(GameManagerBase.instance as GameManager_Fingerguns).ReceiveShootEvent(evnt.onlineIndex);
		}

		if(GameManagerBase.instance.GetType() == typeof(GameManager_BrawlKing))
		{
			(GameManagerBase.instance as GameManager_BrawlKing).RecieveCrownedEvent(evnt.onlineIndex);
		}

		if(GameManagerBase.instance.GetType() == typeof(GameManager_TwistedSystem))
		{
			(GameManagerBase.instance as GameManager_TwistedSystem).RecieveSFXEvent(evnt.onlineIndex);
		}
	}

	public override void OnEvent(Game_CarState evnt)
	{
		base.OnEvent (evnt);
		
		// The car is found again by network id on this machine, and its GooberCarController
		// applies the state.
		if(evnt.entity != null)
		{
			BoltNetwork.FindEntity(evnt.entity.networkId).GetComponent<GooberCarController>().ApplyState(evnt);
		}
	}

	public override void OnEvent(Game_GetInCar evnt)
	{
		base.OnEvent (evnt);

		if(evnt.entity != null)
		{
			BoltNetwork.FindEntity (evnt.entity.networkId).GetComponent<GooberCarController> ().DoGetInCar (evnt.onlineIndex);
		}
	}

	public override void OnEvent(Game_GetOutCar evnt)
	{
		base.OnEvent (evnt);

		if(evnt.entity != null)
		{
			BoltNetwork.FindEntity (evnt.entity.networkId).GetComponent<GooberCarController> ().DoGetOut (evnt.onlineIndex);
		}
		else
		{
			DLog.Log ("Game_GetOutCar entity is null");
		}
	}

	public override void OnEvent(Game_CarRequest evnt)
	{
		base.OnEvent (evnt);

		if(evnt.entity != null)
		{
			// Only the server decides on a request to enter a car; clients ignore it even when the
			// entity is known.
			if(BoltNetwork.isServer)
			{
				BoltNetwork.FindEntity (evnt.entity.networkId).GetComponent<GooberCarController> ().RecieveGetInRequestServer (evnt);
			}
		}
		else
		{
			DLog.Log ("Game_GetOutCar entity is null");
		}
	}

	public override void OnEvent(Game_ChatMessage evnt)
	{
		base.OnEvent (evnt);

		ChatManager.instance.ProcessChatMessage (evnt.sender, evnt.msg);
	}

	public override void OnEvent(Game_FrameEvent evnt)
	{
		base.OnEvent (evnt);

		// The frame number and event id are forwarded so the manager can tie the event to a frame.
		GameManagerBase.instance.ReceiveFrameEvent (evnt.frame, evnt.eventId);
	}

	public override void OnEvent(Game_PlaySFX evnt)
	{
		base.OnEvent (evnt);

		GameManagerBase.instance.ReceiveSFXEvent (evnt);
	}

	public override void OnEvent(Game_RaceTimerFrame evnt)
	{
		base.OnEvent (evnt);

		if(GameManagerBase.instance.GetType() == typeof(GameManager_Adventure))
		{
			(GameManagerBase.instance as GameManager_Adventure).SetRaceExpireFrame(evnt.frameExpire);
		}
	}

	public override void OnEvent(Game_ScoreConfirmationEvent evnt)
	{
		base.OnEvent (evnt);

		// The four scores are kept in seat order under the game id.
		PlayerManager.scoreConfirmations.Add(evnt.gameID, new List<int>() { evnt.score1, evnt.score2, evnt.score3, evnt.score4 } );
		DLog.Log ("NetworkCallbacks::Rec score confirmation for game id: " + evnt.gameID);
	}

	public override void OnEvent(Game_IntEvent evnt)
	{
		base.OnEvent (evnt);

		if(GameManagerBase.instance.GetType() == typeof(GameManager_SwimmingRace))
		{
			(GameManagerBase.instance as GameManager_SwimmingRace).ChangeFace(evnt.intValue);
		}
	}

	public override void OnEvent(Game_UnderwaterPickup evnt)
	{
		base.OnEvent (evnt);

		if(GameManagerBase.instance.GetType() == typeof(GameManager_FishyTreasure))
		{
			(GameManagerBase.instance as GameManager_FishyTreasure).UnderwaterPickupCallback(evnt);
		}
	}

	public override void OnEvent(Game_UnderwaterStun evnt)
	{
		base.OnEvent (evnt);

		if(GameManagerBase.instance.GetType() == typeof(GameManager_FishyTreasure))
		{
			(GameManagerBase.instance as GameManager_FishyTreasure).UnderwaterStunCallback(evnt);
		}
	}

	public override void OnEvent(BG_DiceRoll evnt)
	{
		base.OnEvent (evnt);

		// Board-game events are forwarded to the active manager; these three check that one exists
		// first.
		if (GameManagerBase.instance != null) 
		{
			GameManagerBase.instance.ReceiveDiceRoll (evnt);
		}
	}

	public override void OnEvent(BG_IntroDone evnt)
	{
		base.OnEvent (evnt);

		if (GameManagerBase.instance != null) 
		{
			GameManagerBase.instance.ReceiveIntroDone (evnt);
		}
	}

	public override void OnEvent (BG_EndTurn evnt)
	{
		base.OnEvent (evnt);

		if (GameManagerBase.instance != null) 
		{
			GameManagerBase.instance.ReceiveEndTurn (evnt);
		}
	}

	public override void OnEvent(BG_ScoreChange evnt)
	{
		base.OnEvent (evnt);

		GameManagerBase.instance.BG_PlayerScoreChanged (evnt);
	}

	public override void OnEvent(BG_BuyItem evnt)
	{
		// Unlike the other handlers, this one does not call the base implementation before
		// forwarding.
		GameManagerBase.instance.ReceiveBuyItem (evnt);
	}

	public override void OnEvent(PlayerDisconnectedEvent evnt)
	{
		base.OnEvent (evnt);

		if (GameManagerBase.instance != null) 
		{
			GameManagerBase.instance.PlayerDisconnected (evnt.onlineIndex);
		}
	}

	public override void OnEvent(BG_BuyPizza evnt)
	{
		base.OnEvent (evnt);

		DLog.Log ("NC::Buy pizza");

		// Only the two listed board-game managers handle pizza purchases; any other manager
		// ignores them.
		if (GameManagerBase.instance.GetType () == typeof(WillysPizzaParty)) 
		{
			(GameManagerBase.instance as WillysPizzaParty).ReceiveBuyPizza(evnt);
		}
		else if (GameManagerBase.instance.GetType () == typeof(TempleOfGoobers))
		{
			(GameManagerBase.instance as TempleOfGoobers).ReceiveBuyPizza(evnt);
		}
	}

	public override void OnEvent (BG_UseItem evnt)
	{
		base.OnEvent (evnt);

		GameManagerBase.instance.ReceiveUseItem (evnt);
	}

	public override void OnEvent (BG_GetTrophy evnt)
	{
		base.OnEvent (evnt);

		// Receiving and buying a trophy end in the same call on the manager.
		GameManagerBase.instance.ReceiveTrophyEvent (evnt.onlineIndex);
	}

	public override void OnEvent (BG_BuyTrophy evnt)
	{
		base.OnEvent (evnt);

		GameManagerBase.instance.ReceiveTrophyEvent (evnt.onlineIndex);
	}

	public override void OnEvent (BG_ForceShowMinigame evnt)
	{
		base.OnEvent (evnt);

		GameManagerBase.instance.ReceiveForceShowMinigameEvent ();
	}

	public override void OnEvent (BG_TurnStart evnt)
	{
		base.OnEvent (evnt);

		GameManagerBase.instance.ReceiveStartTurn (evnt);
	}

	public override void OnEvent (BG_StealCoins evnt)
	{
		base.OnEvent (evnt);

		// Seats run 0 to 3; an index outside that range is logged and dropped before it indexes
		// the stolen-coins array.
		if (evnt.onlineIndex < 0 || evnt.onlineIndex >= 4)
		{
			DLog.Log ("BG_StealCoins onlineIndex out of range: " + evnt.onlineIndex);
			return;
		}

		// Deltas add up across events, so two steals of 5 for seat 1 raise its total by 10.
		GamesManager.instance.bgsCoinsStolen [evnt.onlineIndex] += evnt.delta;
	}

	public override void OnEvent (BG_BonusTrophyData evnt)
	{
		base.OnEvent (evnt);

		GameManagerBase.instance.RecieveBonusTrophyData (evnt);
	}

	public override void OnEvent (BG_TileEvent evnt)
	{
		base.OnEvent (evnt);
		
		GameManagerBase.instance.RecieveTileEvent (evnt);
	}
}
