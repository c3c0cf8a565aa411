using System.Collections.Generic;
using System.IO;
using System.Linq;
using Chronos;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The game's first scene: the persistent managers. The managers that don't keep themselves across loads sit under
    /// one root that the scene keeps; NetworkManager's Awake starts the single-player Bolt server.
    /// </summary>
    public static class BootScene
    {
        public static readonly string[] ColorNames = { "Red", "Orange", "Yellow", "Green", "Blue", "Purple", "Pink", "White" };
        // The colour-blind set that replaces each colour in colour-blind mode: hues told apart with any colour vision.
        public static readonly Color[] ColorblindColors =
        {
            new Color(0.84f, 0.37f, 0f), new Color(0.9f, 0.62f, 0f), new Color(0.94f, 0.89f, 0.26f), new Color(0f, 0.62f, 0.45f),
            new Color(0f, 0.45f, 0.7f), new Color(0.8f, 0.47f, 0.65f), new Color(0.34f, 0.71f, 0.91f), Color.white
        };
        public static readonly string[] CostumeNames = { "None", "Cap", "Top Hat", "Crown", "Beanie", "Cowboy Hat", "Party Hat", "Helmet" };

        public static void Build()
        {
            var managers = new GameObject("Managers");
            Object.DontDestroyOnLoad(managers);

            Add<Timekeeper>(managers, "Timekeeper").gameObject.AddComponent<GlobalClock>().key = "Global Time";

            PlayerManager players = Add<PlayerManager>(managers, "PlayerManager");
            for (int i = 0; i < 4; i++) players.players.Add(new PlayerData());
            for (int i = 0; i < ColorNames.Length; i++)
            {
                Color c = Color.HSVToRGB(i / (float)ColorNames.Length, i == ColorNames.Length - 1 ? 0f : 1f, 1f);
                players.colors.Add(new NamedColor { name = ColorNames[i], color = c });
                players.colorSets.Add(new ColorPair { normal = c, colorblind = ColorblindColors[i] });
            }
            foreach (string hat in CostumeNames) players.costumes.Add(new Costume { name = hat });
            // The helmet is rigged: worn, it stays apart from the goober, its "Head" copying the head bone's pose, on a
            // layer nothing hits.
            GameObject helmet = SceneParts.Template("Helmet");
            helmet.transform.parent.SetParent(managers.transform, false);
            helmet.AddComponent<PoseMatcher>().root = SceneParts.Child(helmet, "Head", Vector3.zero).transform;
            helmet.AddComponent<SetLayer>().layer = "IgnoreEverything";
            players.costumes[players.costumes.Count - 1].prefab = helmet;
            players.names.AddRange(new[] { "Blobby", "Wobbles", "Gloop", "Squish", "Jelly", "Puddle", "Bouncer", "Noodle" });

            var audio = new GameObject("AudioManagerContainer");
            audio.AddComponent<AudioSource>();
            AudioManager sounds = Placeholders.Fill(ScriptableObject.CreateInstance<AudioManager>());
            // The mixer's group for each seat's sounds, where a split-screen game (the Arena) sends them.
            for (int i = 0; i < 4; i++) sounds.playerMixerGroups.Add(new UnityEngine.Audio.AudioMixerGroup { name = "Player " + (i + 1) });
            audio.AddComponent<AudioManagerContainer>().audioManager = sounds;

            OptionsManager options = Add<OptionsManager>(managers, "OptionsManager");
            options.textFile = new TextAsset(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Data", "Localization.txt")));
            options.languages = new[] { "EN", "FR", "DE", "ES", "JA" }.Select(id => new LanguageID { id = id, font = Font(id) }).ToArray();
            options.buttonPrefab = ButtonPrompt(managers);
            options.buttonConfigs = ButtonConfigs();

            Add<SaveManager>(managers, "SaveManager").saveFileName = "SaveData";
            Add<ControllerInput>(managers, "ControllerInput");
            Add<TransitionManager>(managers, "TransitionManager");
            GamesManager games = new GameObject("GamesManager").AddComponent<GamesManager>();
            new GameObject("StatsManager").AddComponent<StatsManager>();
            new GameObject("ProgressionManager").AddComponent<ProgressionManager>();
            new GameObject("GameTimeManager").AddComponent<GameTimeManager>();
            QuitMenu.Build(new GameObject("QuitGameMenu").AddComponent<QuitGameMenu>());
            new GameObject("ChatFilter").AddComponent<ChatFilter>().dirtyWordList = new List<string>(File.ReadAllLines(Path.Combine(System.AppContext.BaseDirectory, "Data", "DirtyWords.txt")));
            ChatManager chat = new GameObject("ChatManager").AddComponent<ChatManager>();
            chat.chatPanel = SceneParts.Child(chat.gameObject, "Chat Panel", Vector3.zero);
            chat.chatLog = SceneParts.Text(chat.chatPanel, "Chat Log", Vector3.zero);
            chat.inputText = SceneParts.Text(chat.chatPanel, "Chat Input", new Vector3(0f, -200f, 0f));
            chat.chatPanel.SetActive(false);
            chat.gameObject.AddComponent<ChatReport>().chat = chat;

            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.AddComponent<AudioListener>();

            NetworkManager network = Add<NetworkManager>(managers, "NetworkManager");
            if (GameHost.Options.Port != 0) network.serverPort = GameHost.Options.Port;
            // The developers' harness (--bolt-menu): Bolt's Start Server / Start Client buttons, and no single-player start;
            // its test mode seats one local player on each instance (BoltSetup: testTotalPlayers in all).
            network.useBoltMenu = network.isTesting = GameHost.Options.BoltMenu;
            if (network.useBoltMenu)
            {
                new GameObject("BoltMenu").AddComponent<BoltMenu>();
                managers.AddComponent<BoltMenuReport>();
            }

            // The developer tools: the frame time drawn top left, and the network stats overlay Left Shift+N shows.
            Add<FPSDisplay>(managers, "FPS Display");
            ToggleNetworkCanvas stats = Add<ToggleNetworkCanvas>(managers, "Network Stats");
            stats.gameObject.AddComponent<Canvas>();
            stats.text = SceneParts.Text(stats.gameObject, "Stats", Vector3.zero);

            RulesPanels(games);
        }

        // The lobby's part of GamesManager: the rules panel (and screenshot) the menus show for each minigame, board,
        // the gauntlet and the adventure. Blank panels named after what they explain, kept with the GamesManager.
        private static void RulesPanels(GamesManager games)
        {
            foreach (GamesManager.GameInfo game in games.games)
            {
                game.gameRulesUI = Panel(games, game.sceneName + " Rules");
                game.gameScreenshot = new Sprite { name = game.sceneName + " Screenshot" };
            }
            foreach (GamesManager.MapInfo map in games.boards) map.gameRulesUI = Panel(games, map.sceneName + " Rules");
            foreach (GamesManager.MapInfo map in games.islands) map.gameRulesUI = Panel(games, map.sceneName + " Rules");
            games.gauntletUI = Panel(games, "Gauntlet Rules");
            games.adventureUI = Panel(games, "Adventure Rules");
        }

        private static GameObject Panel(GamesManager games, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(games.transform, false);
            return go;
        }

        // The button prompt ControllerButton shows (a button combo's letters): its image, overlay and label, children 0, 1
        // and 2, as a prefab kept with the managers.
        private static GameObject ButtonPrompt(GameObject managers)
        {
            GameObject prompt = SceneParts.Template("Button Prompt");
            prompt.transform.parent.SetParent(managers.transform, false);
            SceneParts.Child(prompt, "Image", Vector3.zero).AddComponent<UnityEngine.UI.Image>();
            SceneParts.Child(prompt, "Overlay", Vector3.zero).AddComponent<UnityEngine.UI.Image>();
            SceneParts.Text(prompt, "Label", Vector3.zero);
            return prompt;
        }

        // A language's font: a blank placeholder named after it.
        private static TMPro.TMP_FontAsset Font(string language)
        {
            TMPro.TMP_FontAsset font = ScriptableObject.CreateInstance<TMPro.TMP_FontAsset>();
            font.name = language + " Font";
            return font;
        }

        // The prompts' look, four buttons (A, B, X, Y) for each icon type as OptionsManager.GetConfig counts them: Xbox
        // (grey buttons, coloured letters), Xbox colour (coloured buttons, white letters) and PlayStation (grey
        // buttons, coloured shapes). The sprites are blank placeholders named after the button.
        private static List<ButtonConfig> ButtonConfigs()
        {
            string[] types = { "Xbox", "Xbox Colour", "PS" };
            string[][] labels = { new[] { "A", "B", "X", "Y" }, new[] { "A", "B", "X", "Y" }, new[] { "Cross", "Circle", "Square", "Triangle" } };
            Color[][] colors =
            {
                new[] { Color.green, Color.red, Color.blue, new Color(1f, 0.92f, 0.02f) }, new[] { Color.green, Color.red, Color.blue, new Color(1f, 0.92f, 0.02f) },
                new[] { new Color(0.4f, 0.6f, 1f), new Color(1f, 0.3f, 0.3f), new Color(1f, 0.5f, 0.8f), new Color(0.2f, 0.8f, 0.6f) }
            };
            ControllerLogicBase.Button[] buttons = { ControllerLogicBase.Button.A, ControllerLogicBase.Button.B, ControllerLogicBase.Button.X, ControllerLogicBase.Button.Y };
            var configs = new List<ButtonConfig>();
            Color grey = new Color(0.2f, 0.2f, 0.2f);
            for (int t = 0; t < types.Length; t++)
                for (int b = 0; b < buttons.Length; b++)
                    configs.Add(new ButtonConfig
                    {
                        id = Rewired.ControllerType.Joystick, button = buttons[b], sprite = new Sprite { name = types[t] + " " + labels[t][b] },
                        spriteColor = t == 1 ? colors[t][b] : grey, overlayColor = new Color(1f, 1f, 1f, 0f), buttonLabel = labels[t][b],
                        buttonLabelColor = t == 1 ? Color.white : colors[t][b]
                    });
            return configs;
        }

        // Prints the line the chat log gains (its last) each time it changes.
        public sealed class ChatReport : MonoBehaviour
        {
            public ChatManager chat;
            private string shown = "";

            private void LateUpdate()
            {
                if (chat.chatLog.text == shown) return;
                shown = chat.chatLog.text;
                Report.Out.WriteLine("   chat at {0:F1} s: {1}", GameHost.Now, shown.Split('\n').Last());
            }
        }

        // The harness's connections as Bolt reports them: the side, the peer and the seats the server gave the client.
        public sealed class BoltMenuReport : Bolt.GlobalEventListener
        {
            public override void Connected(BoltConnection connection)
            {
                Vector4 seats = ((Vector4Token)connection.AcceptToken).v;
                Report.Out.WriteLine("   bolt connected at {0:F1} s: {1} with {2}, client seats {3}, {4}, {5}, {6}", GameHost.Now,
                    BoltNetwork.isServer ? "server" : "client", connection, seats.x, seats.y, seats.z, seats.w);
            }
        }

        private static T Add<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go.AddComponent<T>();
        }
    }
}
