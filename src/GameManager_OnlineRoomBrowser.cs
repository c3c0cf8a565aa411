/*
 * Drives the online room-browser scene. Start loads localized strings and prepares the room slots:
 * slot 0 offers room creation, while slots 1 and 2 stay disabled behind closed doors until
 * SetRoomText fills them. Update does nothing until numPlayersSet is true. After that it spawns
 * the local players once and moves a mixer low-pass frequency toward openFreq or closedFreq,
 * depending on whether any door is open. It also fades the cover panel toward fadeAlphaTarget,
 * lets a local player hold X to switch between public and private matchmaking, and falls back to
 * CharacterSetupScene if Steam doesn't connect in time.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class GameManager_OnlineRoomBrowser : GameManagerBase {

	public List<RoomUI> roomUi = new List<RoomUI>();

	public GameObject numPlayersPopup;

	public UnityEngine.UI.Image panel;

	public float fadeAlphaTarget = 1f;

	public bool readyToSelect;

	public TextMeshProUGUI connectionInfo;

	public bool numPlayersSet;
	public bool spawnedPlayers;
	public bool requestedServers;
	public bool joining;
	public bool friends;

	public int startOffset;

	public int lobbyA;
	public int lobbyB;

	public bool isConnected;
	public float connectionTimer;

	public List<RotateTowards> doors = new List<RotateTowards>();

	public UnityEngine.Audio.AudioMixer mixer;
	public float closedFreq = 240f;
	public float openFreq;
	public float currentFreq = 240f;
	public float lerpSpeed = 1f;
	public bool anyDoorOpen;

	public string s_loading, s_create, s_noFriends, s_connectingToSteam;

	public string s_noServers, s_viewingPublic, s_viewingPrivate, s_toggleToPublic, s_toggleToPrivate;

	public TextMeshProUGUI viewingText;
	public TextMeshProUGUI toggleText;

	/// <summary>
	/// One entry per seat 0–3, read by the hold-to-toggle logic in Update.
	/// </summary>
	public List<bool> canToggle = new List<bool> {true, true, true, true};
	public List<float> holdTimers = new List<float> {0f, 0f, 0f, 0f};
	public float readyThreshold = 1f;

	public override void Start () {
		NetworkManager.instance.doAutoRefresh = true;
		NetworkManager.instance.Reset();
		ChatManager.instance.Deactivate();

		if (numPlayersPopup != null) {
			numPlayersPopup.gameObject.SetActive(true);
		}

		s_loading = OptionsManager.instance.GetLocalizedString("ROO3");
		s_create = OptionsManager.instance.GetLocalizedString("ROO1");
		s_noFriends = OptionsManager.instance.GetLocalizedString("ROO2");
		s_connectingToSteam = OptionsManager.instance.GetLocalizedString("ROO4");
		s_noServers = OptionsManager.instance.GetLocalizedString("ROO11");
		s_viewingPublic = OptionsManager.instance.GetLocalizedString("ROO12");
		s_viewingPrivate = OptionsManager.instance.GetLocalizedString("ROO13");
		s_toggleToPublic = string.Format(OptionsManager.instance.GetLocalizedString("ROO14"), OptionsManager.instance.GetButtonStringForTMP(RulesButtons.X));
		s_toggleToPrivate = string.Format(OptionsManager.instance.GetLocalizedString("ROO15"), OptionsManager.instance.GetButtonStringForTMP(RulesButtons.X));

		for (int i = 0; i < roomUi.Count; i++) {
			roomUi[i].roomMembers.text = s_loading;
			roomUi[i].roomName.text = string.Empty;
		}
		
		// Needs at least three slots; slot 0 is overwritten after the loop so it shows the create
		// label instead of the loading text.
		roomUi[0].roomMembers.text = string.Empty;
		roomUi[0].roomName.text = s_create;

		roomUi[1].disabled = true;
		roomUi[1].door.forcedClosed = true;
		roomUi[2].disabled = true;
		roomUi[2].door.forcedClosed = true;

		for (int i = 0; i < roomUi.Count; i++) {
			OptionsManager.instance.SetLocalizedFont(roomUi[i].roomMembers.gameObject);
			OptionsManager.instance.SetLocalizedFont(roomUi[i].roomName.gameObject);
		}
		OptionsManager.instance.SetLocalizedFont(connectionInfo.gameObject);
	}

	public void ToggleMatchmaking() {
	}

	/// <summary>
	/// Resets slots 1 and 2 to the loading state and closes their doors, as Start does. Update
	/// calls it together with NetworkManager.ClearLists whenever the matchmaking mode flips, so
	/// rooms from the old mode aren't left showing.
	/// </summary>
	public void ClearLists() {
		SetRoomText(1, string.Empty, s_loading);
		SetRoomText(2, string.Empty, s_loading);

		roomUi[1].disabled = true;
		roomUi[2].disabled = true;

		roomUi[1].door.forcedClosed = true;
		roomUi[2].door.forcedClosed = true;
	}

	public override void Update () {
		base.Update();

		if (!numPlayersSet) {
			return;
		}

		if (numPlayersSet) {
			SpawnPlayers();
		}

		// Every timer here runs on the Chronos Global Time clock, and connectionTimer only starts
		// counting once numPlayersSet lets Update past the early return.
		float dt = Chronos.Timekeeper.instance.Clock("Global Time").deltaTime;

		// Rebuilt every frame so the prompts follow the current X button string.
		s_toggleToPublic = string.Format(OptionsManager.instance.GetLocalizedString("ROO14"), OptionsManager.instance.GetButtonStringForTMP(RulesButtons.X));
		s_toggleToPrivate = string.Format(OptionsManager.instance.GetLocalizedString("ROO15"), OptionsManager.instance.GetButtonStringForTMP(RulesButtons.X));

		// door sound

		anyDoorOpen = false;

		for (int i = 0; i < doors.Count; i++) {
			// A door that is forced closed never counts as open, even when triggered.
			if (doors[i].triggered && !doors[i].forcedClosed) {
				anyDoorOpen = true;
			}
		}


		if (anyDoorOpen) {
			// Lerp by lerpSpeed*dt closes a fixed share of the gap each frame: with lerpSpeed 1 at
			// 60 fps, that is about 1.7% of the distance to the target.
			currentFreq = Mathf.Lerp(currentFreq, openFreq, lerpSpeed * dt);
		}
		else {
			currentFreq = Mathf.Lerp(currentFreq, closedFreq, lerpSpeed * dt);
		}

		mixer.SetFloat("lowpassFreq", currentFreq);

		// fade
		Color c = panel.color;
		float a = c.a;

		a = Mathf.Lerp(a, fadeAlphaTarget, dt);
		a = Mathf.Clamp01(a);
		c.a = a;
		panel.color = c;

		// public / private

		for (int i = 0; i < 4; i++) {
			if (PlayerManager.instance.players[i].isLocal) {
				// Pressing X arms canToggle; releasing it disarms the flag and clears the timer.
				// Once the hold passes readyThreshold, the mode flips and the flag drops, so a
				// continued hold flips only once: holding for 3 s with the default 1 s threshold
				// toggles a single time.
				if (ControllerInput.instance.GetButtonDown("X", PlayerManager.instance.players[i].localPlayer)) {
					canToggle[i] = true;
				}

				// hold button
				if (ControllerInput.instance.GetButton("X", PlayerManager.instance.players[i].localPlayer)) {
					holdTimers[i] += dt;
				}
				else {
					holdTimers[i] = 0f;
					canToggle[i] = false;
				}

				if (holdTimers[i] > readyThreshold && canToggle[i]) {
							
					holdTimers[i] = 0f;
					canToggle[i] = false;
					// switch pub / priv
					if (NetworkManager.instance.matchmakingMode == Matchmaking.PRIVATE) {
						NetworkManager.instance.matchmakingMode = Matchmaking.PUBLIC;
						ClearLists();
						NetworkManager.instance.ClearLists();
					}
					else {
						NetworkManager.instance.matchmakingMode = Matchmaking.PRIVATE;
						ClearLists();
						NetworkManager.instance.ClearLists();
					}
				}
				
			}
		}

		if (NetworkManager.instance.matchmakingMode == Matchmaking.PRIVATE) {
			viewingText.text = s_viewingPrivate;
			toggleText.text = s_toggleToPublic;
		}
		else {
			viewingText.text = s_viewingPublic;
			toggleText.text = s_toggleToPrivate;
		}

		// connection info
		if (!TransitionManager.instance.isLoadingLevel) {
			connectionInfo.text = s_connectingToSteam;
		}

		connectionTimer += dt;

		if (NetworkManager.instance.steamConnected && NetworkManager.instance.registered) {
			isConnected = true;
			connectionInfo.text = string.Empty;
			connectionInfo.text += "\n" + OptionsManager.instance.GetLocalizedString("ROO5");
			connectionInfo.text += "\n" + OptionsManager.instance.GetLocalizedString("ROO6");
			// On the first connected frame the two status lines stay visible; on every later
			// connected frame the text is cleared and the panel fades out.
			if (!requestedServers) {
				requestedServers = true;
			}
			else {
				connectionInfo.text = string.Empty;
				fadeAlphaTarget = 0f;
			}
		}
		else {
			// isConnected latches, so losing the connection later doesn't start the timeout.
			// Otherwise the warning shows after 15 s and the scene request after 20 s, and the
			// request stops repeating once the level starts loading.
			if (!isConnected && !TransitionManager.instance.isLoadingLevel) {
				if (connectionTimer > 15f) {
					connectionInfo.text = OptionsManager.instance.GetLocalizedString("ROO7");
				}
				if (connectionTimer > 20f) {
					TransitionManager.instance.LoadSceneRequest("CharacterSetupScene");
				}
			}
		}

	}

	public void SpawnPlayers() {
		// The flag makes spawning one-shot although Update calls this every frame; spawns needs an
		// entry for each local player.
		if (spawnedPlayers) {
			return;
		}
		spawnedPlayers = true;
		for (int i = 0; i < PlayerManager.instance.localPlayers; i++) {
			PlayerManager.instance.CreateNetworkedGoober(i, spawns[i].position, spawns[i].rotation);
		}
	}

	public List<int> CalculateScores() {
		return scores;
	}

	public override void ProcessCollisionEnter(GameObject gameObject, Collision other, string id) {
		base.ProcessCollisionEnter(gameObject, other, id);
	}

	public override void ProcessTriggerEnter(GameObject gameObject, Collider other, string id) {
		base.ProcessTriggerEnter(gameObject, other, id);


		if (other.gameObject.transform.root.GetComponent<NetworkedGooberController>() == null) {
			return;
		}
	}

	public void LobbyCreatedCallback() {
		BoltConsole.Write("Lobby created callback");
	}

	public void LobbyEntered() {
		BoltConsole.Write("GM_OnlineRoomBrowser::LobbyEntered()");
		TransitionManager.instance.LoadSceneRequest("OnlineWaiting");
	}

	public void SetRoomText(int index, string name, string members) {
		roomUi[index].roomName.text = name;
		roomUi[index].roomMembers.text = members;
	}

	/// <summary>
	/// Stores the player under its online seat index, not in the order players were set up.
	/// </summary>
	public override void SetupPlayer(GameObject player) {
		base.SetupPlayer(player);

		NetworkedGooberController ngc = player.GetComponent<NetworkedGooberController>();
		characters[ngc.onlineIndex] = player;
	}

}
