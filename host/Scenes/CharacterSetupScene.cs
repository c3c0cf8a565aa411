using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// "CharacterSetupScene": the title menu and the local lobby. A floor with the four spawns, the seats' marks and the
    /// spots the bots wander to; the camera in its container; the lights and the party lights; CharacterSetupGame with
    /// its controller templates, the PlayerSetupUI panel template (PlayerSetupPanel) and the panels' anchors; the title
    /// texts and logo with their MovementSequencers (MainMenuUI: Local game, Online game, Options, Quit); the options
    /// screen (OptionsScreen); the game setup popup
    /// (GameSetupPopupMainMenu, hidden until X is held), the game list (GameSelectPopup, closed) and the rules panel
    /// (GameRulesController) with the game-info text; the loot box, its spawn, camera and hat positions.
    /// </summary>
    public static class CharacterSetupScene
    {
        public static void Build()
        {
            var floor = new GameObject("Floor");
            floor.transform.position = new Vector3(0f, -0.5f, 0f);
            floor.AddComponent<BoxCollider>().size = new Vector3(30f, 1f, 20f);

            var cameraContainer = new GameObject("Camera Container");
            cameraContainer.transform.position = new Vector3(0f, 3f, -9f);
            cameraContainer.transform.rotation = Quaternion.Euler(10f, 0f, 0f);
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.transform.SetParent(cameraContainer.transform, false);
            camera.AddComponent<Camera>();
            camera.AddComponent<AudioListener>();

            var lights = new GameObject("Lights");
            lights.AddComponent<Light>();
            // Party lights off: the lobby takes their switching on as the first frame of everyone being ready.
            var partyLights = new GameObject("Party Lights");
            partyLights.AddComponent<Light>();
            partyLights.SetActive(false);

            var go = new GameObject("GameManager");
            ControllerPlayer player = go.AddComponent<ControllerPlayer>();
            player.enableInput = true;
            ControllerAI ai = go.AddComponent<ControllerAI>();
            CharacterSetupGame game = go.AddComponent<CharacterSetupGame>();
            game.gamePlayerPrefab = PlayerType.GooberController;
            game.playerController = player;
            game.aiController = ai;
            game.cameraContainer = cameraContainer.transform;
            game.lights = lights;
            game.partyLights = partyLights;

            // The goobers stand in a row facing the camera; their panels float above their marks.
            game.spawns = new Transform[4];
            for (int i = 0; i < 4; i++)
            {
                float x = -3f + 2f * i;
                game.spawns[i] = SceneParts.Point(go, "Respawn " + (i + 1), new Vector3(x, 0.05f, 2f), Quaternion.Euler(0f, 180f, 0f));
                game.targetPositions.Add(SceneParts.Point(go, "Setup Mark " + (i + 1), new Vector3(x, 0f, 0f), Quaternion.identity));
                game.uiPositions.Add(SceneParts.Point(go, "Panel Anchor " + (i + 1), new Vector3(x, 2.4f, 0f), Quaternion.identity));
                game.uis.Add(null);
            }
            for (int i = 0; i < 6; i++)
                game.randomPositions.Add(SceneParts.Point(go, "Wander Spot " + (i + 1), new Vector3(-5f + 2f * i, 0f, i % 2 == 0 ? 1f : 3f), Quaternion.identity));

            var canvas = new GameObject("Canvas");
            canvas.AddComponent<Canvas>();
            game.uiPrefab = PlayerSetupPanel.Build(canvas);

            // The title: logo and menu texts slide in and out with their sequencers.
            game.logoImage = new GameObject("Logo");
            game.logoImage.transform.SetParent(canvas.transform, false);
            game.logoImage.AddComponent<Image>();
            Slide(game.logoImage, new Vector3(0f, 400f, 0f), new Vector3(0f, 1400f, 0f));
            game.localGameText = MenuText(canvas, "Local Game", "LOBBY_LOCAL", 0);
            game.onlineGameText = MenuText(canvas, "Online Game", "LOBBY_ONLINE", 1);
            game.quitText = MenuText(canvas, "Quit", "LOBBY_QUIT", 2);
            game.startGameText = MenuText(canvas, "Start Game", null, 3);
            game.optionsText = MenuText(canvas, "Options", "LOBBY_OPTIONS", 4);
            game.onlineText = MenuText(canvas, "Online", null, 5);
            game.deathmatchWarning = new GameObject("Deathmatch Warning");
            game.deathmatchWarning.transform.SetParent(canvas.transform, false);
            game.deathmatchWarning.SetActive(false);

            MainMenuUI menu = canvas.AddComponent<MainMenuUI>();
            menu.items = new List<TextMeshProUGUI> { game.localGameText, game.onlineGameText, game.optionsText, game.quitText };
            game.optionsMenu = OptionsScreen.Build(canvas);

            game.gameSetup = SetupPopup(canvas);
            menu.gameSelectPopup = GameList(canvas);
            game.gameRulesCanvas = RulesPanel(canvas);
            game.gameInfo = Text(game.gameRulesCanvas.gameObject, "Game Info", null, new Vector3(0f, -300f, 0f));
            // A bomb to toss about, off to the side of the marks, which the server keeps spawned.
            PrefabSpawner spawner = SceneParts.Point(go, "Bomb Spawner", new Vector3(9f, 0.5f, 3f), Quaternion.identity).gameObject.AddComponent<PrefabSpawner>();
            spawner.prefab = HoldablePrefab.Bomb;
            spawner.isHoldable = true;
            LootBoxParts(go, game);
        }

        // The loot box a seat's panel opens: it drops in front of the goobers' row, the camera comes down to watch it,
        // and its lid's halves fly to the hat positions either side; the box (with the won hat's name) and its burst
        // are blank prefabs.
        private static void LootBoxParts(GameObject go, CharacterSetupGame game)
        {
            game.lootBoxSpawnPos = SceneParts.Point(go, "Loot Box Spawn", new Vector3(0f, 0f, -3f), Quaternion.Euler(0f, 180f, 0f));
            game.lootBoxCameraPos = SceneParts.Point(go, "Loot Box Camera", new Vector3(0f, 1.5f, -7f), Quaternion.Euler(10f, 0f, 0f));
            game.hatPosL = SceneParts.Point(go, "Hat Left", new Vector3(-1.5f, 1.5f, -3f), Quaternion.identity);
            game.hatPosR = SceneParts.Point(go, "Hat Right", new Vector3(1.5f, 1.5f, -3f), Quaternion.identity);
            GameObject box = SceneParts.Template("Loot Box");
            LootBox lootBox = box.AddComponent<LootBox>();
            lootBox.lidLeft = SceneParts.Child(box, "Lid Left", new Vector3(-0.25f, 0.5f, 0f)).transform;
            lootBox.lidRight = SceneParts.Child(box, "Lid Right", new Vector3(0.25f, 0.5f, 0f)).transform;
            lootBox.hatName = SceneParts.Text(box, "Hat Name", new Vector3(0f, 1f, 0f));
            game.lootBoxPrefab = box;
            game.spawnVFX = SceneParts.Template("Loot Box Burst");
            new GameObject("Loot Box Report").AddComponent<LootBoxReport>().game = game;
        }

        // GameSetupPopupMainMenu: five rows (mode, target, bots, drinking game, accept), left the label and right the
        // value; the panel fades, the sequencer slides it (0 hidden, 1 shown, 2 hidden) and the button is the hint.
        private static GameSetupPopupMainMenu SetupPopup(GameObject canvas)
        {
            var go = new GameObject("Game Setup");
            go.transform.SetParent(canvas.transform, false);
            GameSetupPopupMainMenu popup = go.AddComponent<GameSetupPopupMainMenu>();
            popup.showAtStart = false;
            popup.selectedColor = Color.white;
            popup.unselectedColor = new Color(0.5f, 0.5f, 0.5f);
            popup.panel = go.AddComponent<Image>();
            popup.sequencer = Slide(go, new Vector3(0f, 0f, 0f), new Vector3(-1400f, 0f, 0f));
            string[] labels = { null, null, null, null, "LOBBY_ACCEPT" };
            popup.left = new List<TextMeshProUGUI>();
            popup.right = new List<TextMeshProUGUI>();
            for (int i = 0; i < 5; i++)
            {
                popup.left.Add(Text(go, "Label " + (i + 1), labels[i], new Vector3(-150f, 120f - 60f * i, 0f)));
                if (i < 4) popup.right.Add(Text(go, "Value " + (i + 1), null, new Vector3(150f, 120f - 60f * i, 0f)));
            }
            TextMeshProUGUI hint = Text(canvas, "Game Setup Hint", "LOBBY_SETUP_HINT", new Vector3(0f, -450f, 0f));
            hint.GetComponent<SetLocalizedText>().param = "BUTTON_LABEL_X";
            popup.button = Slide(hint.gameObject, new Vector3(0f, -450f, 0f), new Vector3(0f, -700f, 0f));
            return popup;
        }

        // GameSelectPopup, closed until pick-your-games is accepted: the toggle-all and apply rows, the browsed game's
        // screenshot, on/off marks and rules.
        private static GameObject GameList(GameObject canvas)
        {
            var go = new GameObject("Game List");
            go.transform.SetParent(canvas.transform, false);
            go.SetActive(false);
            GameSelectPopup list = go.AddComponent<GameSelectPopup>();
            list.selectedColor = Color.white;
            list.unselectedColor = new Color(0.5f, 0.5f, 0.5f);
            list.toggleText = Text(go, "Toggle All", "LOBBY_TOGGLE_ALL", new Vector3(0f, 300f, 0f));
            list.applyText = Text(go, "Apply", "LOBBY_APPLY", new Vector3(0f, 240f, 0f));
            list.leftArrow = Text(go, "Left Arrow", null, new Vector3(-300f, 0f, 0f));
            list.leftArrow.text = "<";
            list.rightArrow = Text(go, "Right Arrow", null, new Vector3(300f, 0f, 0f));
            list.rightArrow.text = ">";
            list.screenshotContainer = SceneParts.Image(go, "Screenshot");
            list.screenshotOverlay = SceneParts.Image(go, "Screenshot Overlay");
            list.rulesContainer = new GameObject("Rules");
            list.rulesContainer.transform.SetParent(go.transform, false);
            list.onText = Text(go, "On", "LOBBY_ON", new Vector3(0f, -200f, 0f)).gameObject;
            list.offText = Text(go, "Off", "LOBBY_OFF", new Vector3(0f, -200f, 0f)).gameObject;
            list.disabledText = Text(go, "Local Only", "LOBBY_LOCAL_ONLY", new Vector3(0f, -260f, 0f)).gameObject;
            return go;
        }

        // GameRulesController: the rules of the next game go in the container; the panel slides in and out with the
        // sequencer (0 hidden, 1 shown, 2 hidden), its title with the text sequencer. Usable from the start (Y toggles).
        private static GameRulesController RulesPanel(GameObject canvas)
        {
            var go = new GameObject("Rules Panel");
            go.transform.SetParent(canvas.transform, false);
            GameRulesController rules = go.AddComponent<GameRulesController>();
            rules.enableAtStart = true;
            rules.container = new GameObject("Rules Container");
            rules.container.transform.SetParent(go.transform, false);
            rules.container.transform.localPosition = new Vector3(1600f, 0f, 0f);
            rules.sequencer = Slide(rules.container, new Vector3(700f, 0f, 0f), new Vector3(1600f, 0f, 0f));
            TextMeshProUGUI title = Text(go, "Rules Title", "LOBBY_RULES", new Vector3(1600f, 350f, 0f));
            title.GetComponent<SetLocalizedText>().param = "BUTTON_LABEL_Y";
            rules.textSequencer = Slide(title.gameObject, new Vector3(700f, 350f, 0f), new Vector3(1600f, 350f, 0f));
            return rules;
        }

        private static TextMeshProUGUI MenuText(GameObject canvas, string name, string id, int row)
        {
            Vector3 shown = new Vector3(0f, 100f - 70f * row, 0f);
            TextMeshProUGUI text = Text(canvas, name, id, shown);
            Slide(text.gameObject, shown, shown + new Vector3(-1400f, 0f, 0f));
            return text;
        }

        // A MovementSequencer on the object with three key poses as children: off at 0, on at 1 (a pause), off at 2.
        private static MovementSequencer Slide(GameObject go, Vector3 on, Vector3 off)
        {
            MovementSequencer sequencer = go.AddComponent<MovementSequencer>();
            Key(go, 0f, off, false);
            Key(go, 1f, on, true);
            Key(go, 2f, off, false);
            return sequencer;
        }

        private static void Key(GameObject parent, float time, Vector3 position, bool pause)
        {
            var go = new GameObject("Key " + time);
            go.transform.SetParent(parent.transform, false);
            go.transform.position = position;
            MovementSequenceElement key = go.AddComponent<MovementSequenceElement>();
            key.time = time;
            key.pause = pause;
        }

        private static TextMeshProUGUI Text(GameObject parent, string name, string id, Vector3 position)
        {
            TextMeshProUGUI text = SceneParts.Text(parent, name, position);
            if (id != null) text.gameObject.AddComponent<SetLocalizedText>().id = id;
            return text;
        }
    }

    /// <summary>
    /// Prints, for the report, the hat each loot box the lobby opens holds, and the profile once the box is closed.
    /// </summary>
    public sealed class LootBoxReport : MonoBehaviour
    {
        public CharacterSetupGame game;
        private bool open;

        private void LateUpdate()
        {
            if (open == ProgressionManager.instance.openingLootBox) return;
            open = !open;
            if (!open)
            {
                Report.Profile("loot box closed");
                return;
            }
            LootBox box = game.lootBoxSpawned.GetComponent<LootBox>();
            Report.Out.WriteLine("   loot box opened at {0:F1} s: hat {1} {2}", GameHost.Now, box.hat, box.hatName.text);
        }
    }
}
