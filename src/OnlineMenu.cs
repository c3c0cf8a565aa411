/*
 * Drives an online lobby menu from up to four controllers. Start hides every element when Steam is
 * not initialized. Update moves a highlight over the room list with the left stick and routes the
 * Y and A buttons to CreateServer and JoinServer, with stick input sharing one repeat delay timed
 * on the Chronos Global Time clock.
 */
using Bolt;
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using Chronos;
using UnityEngine.Networking.Match;
using UdpKit;
using Bolt.Photon;
using Bolt.Matchmaking;

public class OnlineMenu : MonoBehaviour {
    public TextMeshProUGUI          infoText;

    public TextMeshProUGUI          currentRoom;

    public List<TextMeshProUGUI>    roomMembers = new List<TextMeshProUGUI>();
    public List<TextMeshProUGUI>    otherRooms = new List<TextMeshProUGUI>();

    public TextMeshProUGUI          leave;
    public TextMeshProUGUI          join;
    public TextMeshProUGUI          create;

    public Color                    selectedColor;
    public Color                    unselectedColor;

    public int                      roomSelected = 0;

    /// <summary>
    /// Seconds left before the stick can move the selection again; shared by all controllers, so
    /// once one moves it the others are ignored until the delay runs out.
    /// </summary>
    float                           axisDelay = 0.2f;

    void Start () {

        if (!SteamManager.Initialized) {
            infoText.text += "Could not connect to Steam.  Try again later";
            DisableAll();
            return;
        }
    }

    public void UpdateLobbyList() {
       int index = 0;
        for (int i = 0; i < otherRooms.Count; i ++) {
            otherRooms[i].gameObject.SetActive(false);
        }

        Debug.Log("there are "+index+" lobbies");
    }

    public void Update() {
        float dt = Timekeeper.instance.Clock("Global Time").deltaTime;

        axisDelay -= dt;

        int change = 0;
        for (int i = 0; i < 4; i ++) {
            if (axisDelay <= 0) {
                float ly = ControllerInput.instance.GetAxis("Left Stick Y", i);

                // Stick down at -0.75 or lower moves one row forward; up at 0.75 or higher moves
                // one row back.
                if (ly <= -0.75f) {
                    change = 1;
                    axisDelay = 0.2f;
                }
                else if (ly >= 0.75f) {
                    change = -1;
                    axisDelay = 0.2f;
                }
            }
        }

        roomSelected += change;

        // Wraps the selection to 0, 1 or 2: from 2 a step forward gives 3 and wraps to 0, and from
        // 0 a step back gives -1 and wraps to 2. otherRooms must therefore hold at least three
        // entries.
        roomSelected = (int)Mathf.Repeat(roomSelected, 3);

        for (int i = 0; i < 4; i ++) {
            if (ControllerInput.instance.GetButtonDown("Y", i)) {
                CreateServer();
            }

            if (ControllerInput.instance.GetButtonDown("A", i)) {
                JoinServer();
            }
        }

        for (int i = 0; i < otherRooms.Count; i ++) {
            otherRooms[i].color = unselectedColor;
        }

        otherRooms[roomSelected].color = selectedColor;
    }

    public void CreateServer() {
    }
        
	public void JoinServer() {
    }

    /// <summary>
    /// Expects roomMembers to hold at least four entries, since it indexes 0 to 3 without checking
    /// the count.
    /// </summary>
    public void DisableAll() {
        currentRoom.gameObject.SetActive(false);
        for (int i = 0; i < 4; i ++) {
            roomMembers[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < otherRooms.Count; i ++) {
            otherRooms[i].gameObject.SetActive(false);
        }
        leave.gameObject.SetActive(false);
        join.gameObject.SetActive(false);
        create.gameObject.SetActive(false);
    }
}
