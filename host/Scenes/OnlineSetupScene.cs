/*
 * Builds the online room browser scene in code: a camera, a canvas, one OnlineSetup, its players
 * popup, the status and help texts, and a menu. Each menu entry is appended to setup.menuItems in
 * build order, giving Region 0, Server_Pages 1, the room rows 2 to 11, Join_Game 12, Find_Game 13,
 * Create_Game 14 and the two password fields 15 and 16. Item, Field and Mouse tag each entry with
 * a StringID and, for clickable ones, an OnlineSetupMouseEvent index. BrowserReport reads the same
 * fields after each frame's updates and writes to the report only when the visible text changes.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// "OnlineSetup", the online room browser the title's "Online game" loads: the camera, the players popup
    /// (PlayersPopupController: the stick picks 1-4 local players, A held submits), and OnlineSetup with its status
    /// panel, help text and its menu: Region, Server_Pages, the ten room rows Server_0..9 (ServerBrowserRoomUI), Join_Game,
    /// Find_Game and Create_Game (the indices its mouse events use), then the two password fields.
    /// </summary>
    public static class OnlineSetupScene
    {
        public static void Build()
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.AddComponent<AudioListener>();
            GameObject canvas = SceneParts.Canvas().gameObject;

            var go = new GameObject("OnlineSetup");
            OnlineSetup setup = go.AddComponent<OnlineSetup>();
            setup.selectedColor = Color.white;
            setup.unselectedColor = new Color(0.5f, 0.5f, 0.5f);
            // Starts at -1, below every room row index from 0 to 9.
            setup.currentServerIndex = -1;

            GameObject popup = SceneParts.Child(canvas, "Players Popup", Vector3.zero);
            PlayersPopupController players = popup.AddComponent<PlayersPopupController>();
            players.sequencer = popup.AddComponent<MovementSequencer>();
            players.numberText = SceneParts.Text(popup, "Number", Vector3.zero);
            players.readyText = SceneParts.Text(popup, "Ready", new Vector3(0f, -60f, 0f));
            players.panel = SceneParts.Image(popup, "Panel");
            // The popup GameObject and its panel are handed to OnlineSetup, while
            // PlayersPopupController keeps its own reference to the same panel.
            setup.numPlayersPopup = popup;
            setup.playersPopupPanel = players.panel;

            setup.statusText = SceneParts.Text(canvas, "Status", Vector3.zero);
            setup.statusPanel = SceneParts.Image(canvas, "Status Panel");
            setup.helpText = SceneParts.Text(canvas, "Help", new Vector3(0f, -400f, 0f));

            setup.regionSelector = Item(setup, canvas, "Region", 0);
            setup.pageSelector = Item(setup, canvas, "Server_Pages", 1);
            // Server_0 sits at y 250 and Server_9 at y -110, 40 apart, between the Server_Pages
            // selector at y 260 and Join_Game at y -180.
            for (int i = 0; i < 10; i++)
            {
                GameObject row = SceneParts.Child(canvas, "Server_" + i, new Vector3(0f, 250f - 40f * i, 0f));
                row.AddComponent<StringID>().id = "Server_" + i;
                ServerBrowserRoomUI room = row.AddComponent<ServerBrowserRoomUI>();
                room.gameName = SceneParts.Text(row, "Name", new Vector3(-400f, 0f, 0f));
                room.numPlayers = SceneParts.Text(row, "Players", new Vector3(-100f, 0f, 0f));
                room.currentGameMode = SceneParts.Text(row, "Mode", Vector3.zero);
                room.serverAge = SceneParts.Text(row, "Age", new Vector3(150f, 0f, 0f));
                room.roomType = SceneParts.Text(row, "Type", new Vector3(250f, 0f, 0f));
                room.roomStatus = SceneParts.Text(row, "Status", new Vector3(350f, 0f, 0f));
                // Rows pass their own number 0 to 9 with isServer set, not their menuItems
                // position, which is i plus 2.
                Mouse(row, i, true);
                // serversUI and menuItems grow together here, so serversUI[i] is always the row at
                // menuItems[i + 2].
                setup.serversUI.Add(room);
                setup.menuItems.Add(row);
            }
            // Indices 12 to 14 follow the ten rows, so Item places Join_Game at 300 - 40 * 12 =
            // -180.
            setup.joinGameButton = Item(setup, canvas, "Join_Game", 12);
            setup.findGameButton = Item(setup, canvas, "Find_Game", 13);
            setup.createGameButton = Item(setup, canvas, "Create_Game", 14);
            setup.joinPassword = Field(setup, canvas, "Join_Password");
            setup.createPassword = Field(setup, canvas, "Create_Password");
            go.AddComponent<BrowserReport>().setup = setup;
        }

        /// <summary>
        /// The index sets both the vertical slot (300 - 40 * index) and the mouse event's index,
        /// and the entry joins menuItems at the end.
        /// </summary>
        private static TextMeshProUGUI Item(OnlineSetup setup, GameObject canvas, string id, int index)
        {
            TextMeshProUGUI text = SceneParts.Text(canvas, id, new Vector3(0f, 300f - 40f * index, 0f));
            text.gameObject.AddComponent<StringID>().id = id;
            Mouse(text.gameObject, index, false);
            setup.menuItems.Add(text.gameObject);
            return text;
        }

        /// <summary>
        /// Password fields get a StringID and a menuItems slot but no mouse event, and they sit at
        /// the canvas origin.
        /// </summary>
        private static TMP_InputField Field(OnlineSetup setup, GameObject canvas, string id)
        {
            GameObject go = SceneParts.Child(canvas, id, Vector3.zero);
            go.AddComponent<StringID>().id = id;
            setup.menuItems.Add(go);
            return go.AddComponent<TMP_InputField>();
        }

        private static void Mouse(GameObject go, int index, bool isServer)
        {
            OnlineSetupMouseEvent mouse = go.AddComponent<OnlineSetupMouseEvent>();
            mouse.index = index;
            mouse.isServer = isServer;
        }
    }

    /// <summary>
    /// Prints what the browser shows as it changes: the status text (without its loading dots), the region and page
    /// selectors, and each row of the room list.
    /// </summary>
    public sealed class BrowserReport : MonoBehaviour
    {
        public OnlineSetup setup;
        /// <summary>
        /// Starts empty, so the first frame always prints.
        /// </summary>
        private string shown = "";

        private void LateUpdate()
        {
            // Removing " ." strips the loading dots, so a status that only animates does not print
            // a new line each frame.
            var lines = new List<string> { "status: " + setup.statusText.text.Replace(" .", ""), "region: " + setup.regionSelector.text, "pages: " + setup.pageSelector.text };
            foreach (ServerBrowserRoomUI room in setup.serversUI)
                if (!room.cleared || room.currentGameMode.text != "")
                    lines.Add(string.Join(" | ", room.gameName.text, room.numPlayers.text, room.currentGameMode.text, room.serverAge.text, room.roomType.text, room.roomStatus.text));
            string now = string.Join("\n", lines);
            // Comparing the whole joined text means any change in any field prints every line
            // again.
            if (now == shown) return;
            shown = now;
            Report.Out.WriteLine("   browser at {0:F1} s: {1}", GameHost.Now, string.Join("\n      ", lines));
        }
    }
}
