using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// "OnlineCharacterSetup", the online lobby: the floor with the four spawns and the panels' anchors, the camera in its
    /// container with its lobby and loot-box poses, the lights and party lights, OnlineCharacterSetup with its controller
    /// templates, the PlayerSetupUI panel template (PlayerSetupPanel), the ping and game-info texts, the host's game setup
    /// popup (GameSetupPopup: mode, target, bots, drinking game, accept), the game list and rules panel the local lobby
    /// has (CharacterSetupScene's), the host-starts hint and the waiting-for-players fader.
    /// </summary>
    public static class OnlineCharacterSetupScene
    {
        public static void Build()
        {
            var floor = new GameObject("Floor");
            floor.transform.position = new Vector3(0f, -0.5f, 0f);
            floor.AddComponent<BoxCollider>().size = new Vector3(30f, 1f, 20f);

            GameObject rig = SceneParts.CameraRig(new Vector3(0f, 3f, -9f), Quaternion.Euler(10f, 0f, 0f));
            var lights = new GameObject("Lights");
            lights.AddComponent<Light>();
            var partyLights = new GameObject("Party Lights");
            partyLights.AddComponent<Light>();
            partyLights.SetActive(false);

            OnlineCharacterSetup game = SceneParts.Manager<OnlineCharacterSetup>(PlayerType.GooberController, i => new Vector3(-3f + 2f * i, 0.05f, 2f), Quaternion.Euler(0f, 180f, 0f));
            game.playerController.enableInput = true;
            // The lobby spawns each machine's own goobers itself.
            game.createPlayersOnStart = false;
            GameObject go = game.gameObject;
            for (int i = 0; i < 4; i++) game.uiPositions.Add(SceneParts.Point(go, "Panel Anchor " + (i + 1), new Vector3(-3f + 2f * i, 2.4f, 0f), Quaternion.identity));
            game.lights = lights;
            game.partyLights = partyLights;
            game.cameraContainer = rig;
            game.cameraPos = SceneParts.Point(go, "Camera Pose", rig.transform.position, rig.transform.rotation);
            game.lootBoxCameraPos = SceneParts.Point(go, "Loot Box Camera Pose", new Vector3(0f, 2f, -4f), Quaternion.identity);
            game.lootBoxSpawnPos = SceneParts.Point(go, "Loot Box Spawn", new Vector3(0f, 1f, 0f), Quaternion.identity);
            game.hatPosL = SceneParts.Point(go, "Hat Left", new Vector3(-1f, 1.5f, 0f), Quaternion.identity);
            game.hatPosR = SceneParts.Point(go, "Hat Right", new Vector3(1f, 1.5f, 0f), Quaternion.identity);
            game.spawnVFX = SceneParts.Prop("Spawn VFX");

            Canvas canvas = SceneParts.Canvas();
            GameObject ui = canvas.gameObject;
            // The panel is a prefab here (the lobby's copies come out active), held under an inactive object.
            var panels = new GameObject("PlayerSetupUI Prefab");
            panels.SetActive(false);
            game.uiPrefab = PlayerSetupPanel.Build(panels);
            game.uiPrefab.SetActive(true);
            game.ping = SceneParts.Text(ui, "Ping", new Vector3(-800f, 500f, 0f));
            game.gameSetup = SetupPopup(ui);
            game.gameSelectPopup = CharacterSetupScene.GameList(ui);
            game.gameRules = CharacterSetupScene.RulesPanel(ui);
            game.gameInfo = SceneParts.Text(game.gameRules.gameObject, "Game Info", new Vector3(0f, -300f, 0f));
            game.hostStartsUI = SceneParts.Child(ui, "Host Starts", new Vector3(0f, -450f, 0f));
            game.waitForPlayersFader = SceneParts.Image(ui, "Wait For Players");
        }

        // GameSetupPopup: the five rows (mode, target, bots, drinking game, accept), the label left and the value right;
        // the panel fades, the sequencer slides it and the button is the hint.
        private static GameSetupPopup SetupPopup(GameObject canvas)
        {
            GameObject go = SceneParts.Child(canvas, "Game Setup", Vector3.zero);
            go.SetActive(false);
            GameSetupPopup popup = go.AddComponent<GameSetupPopup>();
            popup.selectedColor = Color.white;
            popup.unselectedColor = new Color(0.5f, 0.5f, 0.5f);
            popup.panel = go.AddComponent<Image>();
            popup.sequencer = CharacterSetupScene.Slide(go, Vector3.zero, new Vector3(-1400f, 0f, 0f));
            popup.readyText = SceneParts.Text(go, "Ready", new Vector3(0f, -200f, 0f));
            popup.left = new List<TMPro.TextMeshProUGUI>();
            popup.right = new List<TMPro.TextMeshProUGUI>();
            for (int i = 0; i < 5; i++)
            {
                popup.left.Add(CharacterSetupScene.Text(go, "Label " + (i + 1), i == 4 ? "LOBBY_ACCEPT" : null, new Vector3(-150f, 120f - 60f * i, 0f)));
                if (i < 4) popup.right.Add(SceneParts.Text(go, "Value " + (i + 1), new Vector3(150f, 120f - 60f * i, 0f)));
            }
            GameObject hint = SceneParts.Child(canvas, "Game Setup Hint", new Vector3(0f, -450f, 0f));
            popup.button = CharacterSetupScene.Slide(hint, new Vector3(0f, -450f, 0f), new Vector3(0f, -700f, 0f));
            go.SetActive(true);
            return popup;
        }
    }
}
