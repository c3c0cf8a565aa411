using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// Prints, at each scene load, the scene's name and what the game has computed: the seats, the scores and the
    /// confirmed minigame scores; and the sounds the game started since the last load (no sound is heard: the AudioSource
    /// stand-in holds what the game set), by clip, and the music.
    /// </summary>
    public static class Report
    {
        // The console as it was before a quiet run silenced the game's log.
        public static TextWriter Out;

        public static void Attach()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneLoaded += OnSceneLoaded;
            AudioSource.Played -= OnPlayed;
            AudioSource.Played += OnPlayed;
            sounds.Clear();
        }

        // By clip name: how many started, and the last one's source, the volume it started at and how it plays (music, 3D,
        // fake 3D or flat). The music is the sound that follows the AudioManagerContainer.
        private static readonly Dictionary<string, (int count, AudioSource source, float volume, string kind)> sounds = new Dictionary<string, (int, AudioSource, float, string)>();

        private static void OnPlayed(AudioSource source, AudioClip clip, float volume)
        {
            sounds.TryGetValue(clip.name, out var s);
            AudioManagerClip sound = source.GetComponent<AudioManagerClip>();
            string kind = source.spatialBlend > 0f ? "3D" : sound != null && sound.GetComponent<Fake3DVolumeControl>().enabled ? "fake 3D" : "flat";
            if (sound != null && AudioManagerContainer.instance != null && sound.trans == AudioManagerContainer.instance.transform) kind = "music";
            sounds[clip.name] = (s.count + 1, source, volume, kind);
        }

        // The music's volume and pitch are shown as they are now, at the scene's end.
        private static void Sounds()
        {
            foreach (var s in sounds.OrderBy(s => s.Key))
                Out.WriteLine("   sound {0} x{1}: volume {2:F2}{3}, pitch {4:F2}, {5}", s.Key, s.Value.count, s.Value.volume,
                    s.Value.kind == "music" ? " now " + s.Value.source.volume.ToString("F2") : "", s.Value.source.pitch, s.Value.kind);
            sounds.Clear();
        }

        private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            Out.WriteLine("== scene {0} ({1}) at {2:F1} s", scene.name, mode, GameHost.Now);
            if (mode == LoadSceneMode.Single) Summary();
        }

        public static void Summary()
        {
            Sounds();
            PlayerManager players = PlayerManager.instance;
            if (players == null) return;
            for (int i = 0; i < players.players.Count; i++)
            {
                PlayerData p = players.players[i];
                Out.WriteLine("   seat {0}: {1,-12} {2}{3} colour {4} hat {5} score {6} game score {7}", i, p.playerName,
                    p.isEnabled ? "enabled" : "off", p.isAI ? " AI" : "", p.PlayerColorIndex, p.playerCostume[0], p.score, p.gameScore);
            }
            if (GamesManager.instance != null)
                Out.WriteLine("   mode {0}, games played {1}, score needed {2}", GamesManager.instance.gameMode, GamesManager.instance.numGamesPlayed, GamesManager.instance.scoreNeeded);
            foreach (var c in PlayerManager.scoreConfirmations.OrderBy(c => c.Key))
                Out.WriteLine("   confirmed game {0}: {1}", c.Key, string.Join(", ", c.Value));
            if (UnityEngine.GUI.labels.Count > 0) Out.WriteLine("   on screen: {0}", string.Join(" | ", UnityEngine.GUI.labels));
            if (ToggleNetworkCanvas.instance != null && ToggleNetworkCanvas.instance.on)
                Out.WriteLine("   network overlay: {0}", ToggleNetworkCanvas.instance.text.text.Replace("\n", " / "));
        }

        // The score scene has counted the round's confirmed scores into the seats' totals.
        public static void Tally(System.Collections.Generic.List<int> roundScores)
        {
            Out.WriteLine("   tally at {0:F1} s: round {1} -> totals {2} (needed {3})", GameHost.Now, string.Join(", ", roundScores),
                string.Join(", ", PlayerManager.instance.players.Select(p => p.displayedScore)), GamesManager.instance.scoreNeeded);
        }

        // The profile's progression: its level, its experience toward the next, its unopened loot boxes and the hats it
        // has unlocked ('1' each).
        public static void Profile(string when)
        {
            SaveData save = SaveManager.instance.data;
            Out.WriteLine("   {0} at {1:F1} s: level {2}, experience {3}, loot boxes {4}, hats unlocked {5}", when, GameHost.Now,
                save.playerLevel, save.playerExp, save.unopenedBoxes, save.unlockedHats);
        }

        // A board has paid the last minigame out (or, on its first load, handed out the starting money).
        public static void Board(int turn, int turns)
        {
            Out.WriteLine("   board at {0:F1} s, {1}: money {2}, trophies {3}", GameHost.Now,
                turn > turns ? "game over after " + turns + " turns" : "turn " + turn + " of " + turns,
                string.Join(", ", Enumerable.Range(0, 4).Select(i => GameManagerBase.instance.GetPlayerBGScore(i))),
                string.Join(", ", GamesManager.instance.boardGameTrophies));
        }

        // A board's ending has named its winner: most trophies with the bonus ones, then most money.
        public static void BoardWinner(int seat, System.Collections.Generic.List<int> bonus)
        {
            Out.WriteLine("   board winner at {0:F1} s: seat {1} {2} with {3} trophies ({4} bonus) and {5} money", GameHost.Now, seat,
                PlayerManager.instance.players[seat].playerName, GamesManager.instance.boardGameTrophies[seat] + bonus[seat], bonus[seat],
                GameManagerBase.instance.GetPlayerBGScore(seat));
        }

        // The options screen has opened or closed: the options in force and what the game makes of them (the engine's
        // settings, the volumes, the seat colours, the labels and the button prompts on screen).
        public static void Options(OptionsMenu menu, string when)
        {
            OptionsManager o = OptionsManager.instance;
            Out.WriteLine("   options {0} at {1:F1} s: resolution {2} x {3} ({4}), quality {5}, fps {6} (target {7}, vsync {8}), camera effects {9}, " +
                "music {10} (volume {11}), sfx {12} (volume {13}), language {14} {15}, icons {16} (keyboard labels {17}), screenshake {18}, colour-blind {19}",
                when, GameHost.Now, UnityEngine.Screen.width, UnityEngine.Screen.height, UnityEngine.Screen.fullScreen ? "fullscreen" : "windowed",
                o.currentGraphics, o.currentFPS, UnityEngine.Application.targetFrameRate, UnityEngine.QualitySettings.vSyncCount, OnOff(o.currentCamEffects),
                o.currentMusicVol, AudioManager.instance.gameMusicVolume, o.currentSFXVol, AudioManager.instance.sfxVolume, o.currentLanguage,
                o.languages[o.currentLanguage].id, o.currentControllerIconsType, OnOff(o.showKeyboardLabels), OnOff(o.useScreenshake), OnOff(o.colorblindModeOn));
            Out.WriteLine("   colours: {0}", string.Join(", ", PlayerManager.instance.colors.Select(c => c.name + " " + c.color.ToRGBHex())));
            var hint = menu.GetComponentInChildren<SetLocalizedTextMultiple>(true).GetComponent<TMPro.TextMeshProUGUI>();
            Out.WriteLine("   labels ({0}): {1} | {2}", MainMenuUI.instance.items[0].font.name, string.Join(" | ", MainMenuUI.instance.items.Select(t => t.text)), hint.text);
            var prompts = new[] { RulesButtons.A, RulesButtons.B, RulesButtons.X, RulesButtons.Y, RulesButtons.LStick };
            Out.WriteLine("   prompts (shown as {0}): {1}; setup hint \"{2}\"", o.currentLabelDisplay == 0 ? "sprites" : "keys",
                string.Join(", ", prompts.Select(b => b + " <sprite=" + o.GetSpriteIDFromButton(b) + "> (" + o.GetKeyboardFromButton(b) + ")")),
                GameSetupPopupMainMenu.instance.button.GetComponent<TMPro.TextMeshProUGUI>().text);
        }

        // The options screen's controls page has opened or closed (Back saves the bindings): its rows and their values.
        public static void Controls(ControlsMenu controls, string when)
        {
            Out.WriteLine("   controls {0} at {1:F1} s: {2}", when, GameHost.Now,
                string.Join(", ", controls.items.Select((t, i) => (t.text + " " + controls.itemsVal[i].text).Trim())));
        }

        private static string OnOff(bool on) { return on ? "on" : "off"; }

        // The score scene has declared the match's winner.
        public static void Winner(int seat)
        {
            PlayerData p = PlayerManager.instance.players[seat];
            Out.WriteLine("   winner at {0:F1} s: seat {1} {2} with {3}", GameHost.Now, seat, p.playerName, p.displayedScore);
        }
    }

    /// <summary>
    /// Watches a round's looks for the report: in how many frames the screen shook and how far at most, and, once the
    /// round is over, the clock's colour and each head's colour beside its seat's.
    /// </summary>
    public sealed class LooksReport : MonoBehaviour
    {
        private int shaken;
        private float most;
        private bool reported;

        private void LateUpdate()
        {
            GameManagerBase game = GameManagerBase.instance;
            if (reported || game == null || ScreenShake.instance == null) return;
            float off = ScreenShake.instance.camera.transform.localPosition.magnitude;
            if (off > 0f) shaken++;
            most = Mathf.Max(most, off);
            if (!game.gameOver) return;
            reported = true;
            Report.Out.WriteLine("   looks at {0:F1} s: the screen shook in {1} frames, at most {2:F3} off its rest; the clock {3:0}% left, in {4}", GameHost.Now,
                shaken, most, game.gameTimerClock.fillAmount * 100f, game.gameTimerClock.color.ToRGBHex());
            foreach (SetHeadColor head in FindObjectsOfType<SetHeadColor>())
                Report.Out.WriteLine("   head of seat {0} in {1}, its seat's colour {2}", head.player,
                    head.GetComponent<Head>().head.GetComponent<Renderer>().material.color.ToRGBHex(), PlayerManager.instance.players[head.player].playerColor.ToRGBHex());
        }
    }
}
