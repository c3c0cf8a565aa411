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
                players.colorSets.Add(new ColorPair { normal = c, colorblind = c });
            }
            foreach (string hat in CostumeNames) players.costumes.Add(new Costume { name = hat });
            players.names.AddRange(new[] { "Blobby", "Wobbles", "Gloop", "Squish", "Jelly", "Puddle", "Bouncer", "Noodle" });

            var audio = new GameObject("AudioManagerContainer");
            audio.AddComponent<AudioSource>();
            AudioManager sounds = Placeholders.Fill(ScriptableObject.CreateInstance<AudioManager>());
            // The mixer's group for each seat's sounds, where a split-screen game (the Arena) sends them.
            for (int i = 0; i < 4; i++) sounds.playerMixerGroups.Add(new UnityEngine.Audio.AudioMixerGroup { name = "Player " + (i + 1) });
            audio.AddComponent<AudioManagerContainer>().audioManager = sounds;

            OptionsManager options = Add<OptionsManager>(managers, "OptionsManager");
            options.textFile = new TextAsset(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Data", "Localization.txt")));
            options.languages = new[] { "EN", "FR", "DE", "ES", "JA" }.Select(id => new LanguageID { id = id }).ToArray();
            options.buttonPrefab = ButtonPrompt(managers);

            Add<SaveManager>(managers, "SaveManager").saveFileName = "SaveData";
            Add<ControllerInput>(managers, "ControllerInput");
            Add<TransitionManager>(managers, "TransitionManager");
            GamesManager games = new GameObject("GamesManager").AddComponent<GamesManager>();
            new GameObject("StatsManager").AddComponent<StatsManager>();
            new GameObject("ProgressionManager").AddComponent<ProgressionManager>();
            new GameObject("GameTimeManager").AddComponent<GameTimeManager>();
            new GameObject("QuitGameMenu").AddComponent<QuitGameMenu>();
            new GameObject("ChatFilter").AddComponent<ChatFilter>().dirtyWordList = new List<string>(File.ReadAllLines(Path.Combine(System.AppContext.BaseDirectory, "Data", "DirtyWords.txt")));
            new GameObject("ChatManager").AddComponent<ChatManager>();

            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.AddComponent<AudioListener>();

            Add<NetworkManager>(managers, "NetworkManager");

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

        private static T Add<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go.AddComponent<T>();
        }
    }
}
