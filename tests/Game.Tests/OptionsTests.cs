/*
 * Drives the game through a scripted HostRun to test the options screen: scripts from host/options
 * pick rows and Apply, and each test checks the values applied to the screen, audio, frame rate,
 * colours and prompts, and what was saved to PlayerPrefs or the Rewired user data. Restart boots a
 * second host on the same data folder, so the later asserts show what a new start reads back. Wait
 * and Key advance game time rather than wall time, and OpenedAndClosed must run before anything is
 * read from a script that opens and leaves the screen.
 */
using System.Linq;
using Host;
using Rewired;
using TMPro;
using UnityEngine;
using Xunit;

public class OptionsTests
{
    private static string Script(string name)
    {
        // Reads the named input script from the repository's host/options folder, so each test's
        // steps live in a text file beside the others.
        return InputScript.Read(HostRun.RepoFile("host", "options", name));
    }

    // Runs until the title's Options has opened the options screen and it has closed again.
    private static OptionsMenu OpenedAndClosed(HostRun run)
    {
        Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene") && GameManagerBase.instance is CharacterSetupGame, 30f));
        OptionsMenu menu = ((CharacterSetupGame)GameManagerBase.instance).optionsMenu;
        // Waiting for the open first means the close wait below can't pass just because the menu
        // has not opened yet.
        Assert.True(run.Until(() => menu.gameObject.activeSelf, 15f), "the options did not open");
        Assert.True(run.Until(() => !menu.gameObject.activeSelf, 30f), "the options did not close");
        return menu;
    }

    // The program starts again on the same data folder, as a user starts it the next time.
    private static void Restart(HostRun run)
    {
        // The loop is reset before booting again, and DataFolder is reused so the PlayerPrefs and
        // bindings written by the first run are what the new start loads; the empty InputScript
        // gives it no input.
        PlayerLoop.Reset();
        GameHost.Boot(new HostOptions { DataFolder = run.DataFolder, InputScript = "", Verbose = false, FrameTime = 0.05f });
        Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene") && GameManagerBase.instance is CharacterSetupGame, 30f));
    }

    private static void AssertColorblindColours(bool on)
    {
        PlayerManager players = PlayerManager.instance;
        // Each colour slot must match its colour set's colorblind entry when the mode is on and
        // its normal entry when off.
        for (int i = 0; i < players.colors.Count; i++)
            Assert.Equal(on ? players.colorSets[i].colorblind : players.colorSets[i].normal, players.colors[i].color);
    }

    [Fact]
    public void TheOptionsScreenAppliesItsRowsSavesThemAndTheNextStartRestoresThem()
    {
        using (var run = new HostRun(Script("settings.txt")))
        {
            OpenedAndClosed(run);
            OptionsManager o = OptionsManager.instance;
            // A short pause after the close, so the title's menu state has settled before it is
            // read.
            Wait(run, 0.1f);
            Assert.Equal(0, MainMenuUI.instance.currentMenu);   // back on the title
            // 1920 x 1080 one step left, windowed, quality 2, 60 fps, camera effects off, music 50, sfx 80.
            Assert.Equal((1600, 900, false), (Screen.width, Screen.height, Screen.fullScreen));
            Assert.Equal(2, o.currentGraphics);
            Assert.Equal((60, 1), (Application.targetFrameRate, QualitySettings.vSyncCount));
            Assert.False(o.currentCamEffects);
            // The stored volumes differ from the rows' values: music 50 gives 0.15 and sfx 80
            // gives 1.6.
            Assert.Equal(0.15f, AudioManager.instance.gameMusicVolume, 4);
            Assert.Equal(1.6f, AudioManager.instance.sfxVolume, 4);
            Assert.False(o.useScreenshake);
            Assert.True(o.colorblindModeOn);
            AssertColorblindColours(true);
            // Saved as the rows' indexes: 0 means on.
            Assert.Equal((1, 1, 0), (PlayerPrefs.GetInt("FPS"), PlayerPrefs.GetInt("Screenshake"), PlayerPrefs.GetInt("ColorblindMode")));

            Restart(run);
            o = OptionsManager.instance;
            // After the restart the options read back the saved rows: music 50, sfx 80, FPS row 1
            // and graphics 2, and the volumes are applied again.
            Assert.Equal((50, 80, 1, 2), (o.currentMusicVol, o.currentSFXVol, o.currentFPS, o.currentGraphics));
            Assert.Equal(0.15f, AudioManager.instance.gameMusicVolume, 4);
            Assert.Equal(1.6f, AudioManager.instance.sfxVolume, 4);
            // The saved frame rate is shown, but the start leaves the rate uncapped.
            Assert.Equal(-1, Application.targetFrameRate);
            Assert.Equal((1600, 900, false), (Screen.width, Screen.height, Screen.fullScreen));
            Assert.False(o.useScreenshake);
            Assert.True(o.colorblindModeOn);
            AssertColorblindColours(true);

            // Screen shake off: a game's shake leaves its camera still.
            run.Round<GameManager_GooberGrab>(0, "HBBB");
            // A full shake with screen shake off; half a second later the camera must still sit at
            // its origin.
            ScreenShake.instance.Shake(1f, 1f);
            Wait(run, 0.5f);
            Assert.Equal(Vector3.zero, ScreenShake.instance.camera.transform.localPosition);
            // Fails the test if the run logged any exception, even when every value above matched.
            run.AssertNoExceptions();
        }
    }

    [Fact]
    public void TheControlsPageRebindsAKeyAndBackSavesTheBindingsForTheNextStart()
    {
        // To the Controls row and into the page, then down to Jump (row 6) and A: the page waits for a key.
        string script = Script("open.txt") + string.Concat(Enumerable.Repeat("+0.5 0 Left_Stick_Y -1\n+0.1 0 Left_Stick_Y 0\n", 11)) +
            "+0.5 0 A\n" + string.Concat(Enumerable.Repeat("+0.6 0 Left_Stick_Y -1\n+0.1 0 Left_Stick_Y 0\n", 6)) + "+0.6 0 A\n";
        using (var run = new HostRun(script))
        {
            // Up to 40 s for the script to open the Controls page and start the rebind: waiting is
            // set once A is pressed on a binding row.
            Assert.True(run.Until(() => GameManagerBase.instance is CharacterSetupGame && ((CharacterSetupGame)GameManagerBase.instance).optionsMenu.controls.waiting, 40f));
            OptionsMenu menu = ((CharacterSetupGame)GameManagerBase.instance).optionsMenu;
            ControlsMenu controls = menu.controls;
            // Page 1 is the Controls page, and item 6 is the Jump row the script stopped on.
            Assert.Equal((1, 6), (menu.currentMenu, controls.menuItem));
            Assert.Equal(0, controls.playerInputs[0]);    // no joystick: the keyboard
            // The held key becomes the new binding and ends the wait.
            Key(run, KeyCode.LeftShift);
            Assert.False(controls.waiting);
            // The page shows the key's full name, while the prompt text uses the short form below.
            Assert.Equal("LeftShift", controls.itemsVal[6].text);
            // The Jump row is bound to RulesButtons.A, so the new key is the one shown for A.
            Assert.Equal("LShift", OptionsManager.instance.GetKeyboardFromButton(RulesButtons.A));
            // Down past the other bindings, Invert, Clear and Defaults to Back, by the arrow keys, and Space: the bindings
            // are saved.
            for (int i = 0; i < 8; i++) Key(run, KeyCode.DownArrow);
            // Space presses Back, which leaves the page for the main options list and writes the
            // bindings file.
            Key(run, KeyCode.Space);
            Assert.Equal(0, menu.currentMenu);
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(run.DataFolder, "Rewired", "UserData.json")));

            Restart(run);
            // The new start reads the bindings back from that file, so A still shows the shifted
            // key.
            Assert.Equal("LShift", OptionsManager.instance.GetKeyboardFromButton(RulesButtons.A));
            run.AssertNoExceptions();
        }
    }

    // A key pressed for a tenth of a second, then the menu's repeat delay.
    private static void Key(HostRun run, KeyCode key)
    {
        // Unity's key state is set directly rather than through the script, so the press is seen
        // by the same input code the menu reads.
        Input.SetKey(key, true);
        Wait(run, 0.1f);
        Input.SetKey(key, false);
        Wait(run, 0.6f);
    }

    private static void Wait(HostRun run, float seconds)
    {
        // The target is absolute game time, so several waits in a row add up: from Now 2.0,
        // Wait(0.1) runs until Now reaches 2.1.
        float until = GameHost.Now + seconds;
        // The 0.001 slack absorbs float drift from summing frame times, and the timeout of seconds
        // + 1 keeps the wait from ending early; its result is ignored because reaching the time is
        // all that is needed.
        run.Until(() => GameHost.Now >= until - 0.001f, seconds + 1f);
    }

    [Fact]
    public void TheChosenLanguageRelabelsEveryTextAndFontOnScreen()
    {
        using (var run = new HostRun(Script("language.txt")))
        {
            OptionsMenu menu = OpenedAndClosed(run);
            OptionsManager o = OptionsManager.instance;
            // The script chose language 3, and the choice is saved under "Language".
            Assert.Equal(3, o.currentLanguage);
            Assert.Equal(3, PlayerPrefs.GetInt("Language"));
            // The title's four items are relabelled without a restart.
            Assert.Equal(new[] { "Partida local", "Partida en línea", "Opciones", "Salir" }, MainMenuUI.instance.items.Select(t => t.text));
            Assert.Equal("Arriba/abajo: elegir un ajuste Izquierda/derecha: cambiarlo", menu.GetComponentInChildren<SetLocalizedTextMultiple>(true).GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("Aplicar", menu.items[OptionsMenu.APPLY].text);
            // Every localized text on screen, including inactive ones, takes the chosen language's
            // font, not just the text.
            foreach (SetLocalizedText text in Object.FindObjectsOfType<SetLocalizedText>())
                Assert.Equal("ES Font", text.GetComponent<TextMeshProUGUI>().font.name);
            run.AssertNoExceptions();
        }
    }

    [Theory]
    [InlineData(null, 0)]            // no Steam client: the first language
    [InlineData("german", 2)]
    [InlineData("japanese", 4)]
    [InlineData("klingon", 0)]       // a language the game lacks
    public void WithNoSavedLanguageSteamsGameLanguageIsTheDefault(string steamLanguage, int language)
    {
        // No input script; the third argument sets what Steam reports as the game language, or no
        // Steam client for null.
        using (var run = new HostRun("", null, steamLanguage))
        {
            Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene") && MainMenuUI.instance != null, 30f));
            // Half a second more lets the title apply the language to its items.
            Wait(run, 0.5f);
            OptionsManager o = OptionsManager.instance;
            Assert.Equal(language, o.currentLanguage);
            Assert.Equal(o.languages[language].font, MainMenuUI.instance.items[0].font);
            Assert.Equal(o.GetLocalizedString("LOBBY_LOCAL"), MainMenuUI.instance.items[0].text);
            // An unknown id gives nothing; a known one with no column for the language gives "error".
            Assert.Equal("", o.GetLocalizedString("NO_SUCH_STRING"));
            // One past the last language: no column exists for it, though the id is known.
            o.currentLanguage = o.languages.Length;
            Assert.Equal("error", o.GetLocalizedString("LOBBY_LOCAL"));
        }
    }

    [Fact]
    public void TheChosenIconsGiveThePromptsTheirLookAndTintIsUndoneByReset()
    {
        using (var run = new HostRun(Script("prompts.txt")))
        {
            OpenedAndClosed(run);
            OptionsManager o = OptionsManager.instance;
            // The script chose icon type 2 and turned keyboard labels on; the type is saved under
            // "ControllerIcons".
            Assert.Equal(2, o.currentControllerIconsType);
            Assert.True(o.showKeyboardLabels);
            Assert.Equal(2, PlayerPrefs.GetInt("ControllerIcons"));
            // No joystick: the prompts name player 1's keys.
            Assert.Equal(1, o.currentLabelDisplay);
            // The key name is wrapped in a grey colour tag, the same form GetButtonStringForTMP
            // gives for keys.
            Assert.Equal("Hold <#AAAAAA>(Q)</color> for game setup", GameSetupPopupMainMenu.instance.button.GetComponent<TextMeshProUGUI>().text);

            // A prompt for B, as Food Race shows them: the PlayStation circle.
            var go = new GameObject("Prompt");
            // A prompt added at runtime builds its own label on a later frame, hence the wait
            // before reading it.
            ControllerButton prompt = go.AddComponent<ControllerButton>();
            prompt.button = ControllerLogicBase.Button.B;
            Wait(run, 0.1f);
            TextMeshProUGUI label = go.GetComponentInChildren<TextMeshProUGUI>();
            Assert.Equal("Circle", label.text);
            Color red = new Color(1f, 0.3f, 0.3f);
            Assert.Equal(red, label.color);
            // Two half tints toward black give 0.5 and not 0.25 on red: each Tint blends from the
            // prompt's own colour rather than from the last tint, and ResetTint returns to that
            // colour.
            prompt.Tint(Color.black, 0.5f);
            prompt.Tint(Color.black, 0.5f);
            Assert.Equal(new[] { 0.5f, 0.15f, 0.15f }, new[] { label.color.r, label.color.g, label.color.b });
            prompt.ResetTint();
            Assert.Equal(red, label.color);
            run.AssertNoExceptions();
        }
    }

    /// <summary>
    /// Icon types 0 and 2 share one sprite set and 1 and 3 the other; the left stick is sprite 9 in
    /// all of them.
    /// </summary>
    [Theory]
    [InlineData(0, "<sprite=5><sprite=6><sprite=7><sprite=8><sprite=9>")]
    [InlineData(1, "<sprite=4><sprite=1><sprite=2><sprite=3><sprite=9>")]
    [InlineData(2, "<sprite=5><sprite=6><sprite=7><sprite=8><sprite=9>")]
    [InlineData(3, "<sprite=4><sprite=1><sprite=2><sprite=3><sprite=9>")]
    public void SpritePromptsFollowTheIconType(int icons, string prompts)
    {
        using (var run = new HostRun())
        {
            Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene"), 30f));
            OptionsManager o = OptionsManager.instance;
            o.currentControllerIconsType = icons;
            // Label display 0 gives sprite prompts rather than key names.
            o.currentLabelDisplay = 0;
            var buttons = new[] { RulesButtons.A, RulesButtons.B, RulesButtons.X, RulesButtons.Y, RulesButtons.LStick };
            Assert.Equal(prompts, string.Concat(buttons.Select(o.GetButtonStringForTMP)));
        }
    }

    [Fact]
    public void KeyPromptsNamePlayerOnesKeysAndMouseButtons()
    {
        using (var run = new HostRun())
        {
            Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene"), 30f));
            OptionsManager o = OptionsManager.instance;
            // Label display 1 names player 1's keys instead of sprites.
            o.currentLabelDisplay = 1;
            Player p = ReInput.players.GetPlayer(0);
            ControllerMap keys = p.controllers.maps.GetAllMaps(ControllerType.Keyboard).First();
            ControllerMap mouse = p.controllers.maps.GetAllMaps(ControllerType.Mouse).First();
            int x = ReInput.mapping.GetAction("Left Stick X").id, y = ReInput.mapping.GetAction("Left Stick Y").id;
            Assert.Equal("<#AAAAAA>(SWAD)</color>", o.GetButtonStringForTMP(RulesButtons.LStick));   // Y's keys before X's

            keys.DeleteElementMapsWithAction(x);
            keys.DeleteElementMapsWithAction(y);
            // Three of the four arrows: with a key missing, each key is named, the Y axis's before
            // the X axis's.
            keys.CreateElementMap(x, Pole.Negative, KeyCode.LeftArrow, ModifierKeyFlags.None);
            keys.CreateElementMap(x, Pole.Positive, KeyCode.RightArrow, ModifierKeyFlags.None);
            keys.CreateElementMap(y, Pole.Positive, KeyCode.UpArrow, ModifierKeyFlags.None);
            Assert.Equal("UpLeftRight", o.GetKeyboardFromButton(RulesButtons.LStick));
            // With all four arrows on the stick the prompt collapses to one word.
            keys.CreateElementMap(y, Pole.Negative, KeyCode.DownArrow, ModifierKeyFlags.None);
            Assert.Equal("Arrows", o.GetKeyboardFromButton(RulesButtons.LStick));

            // B on E and the left mouse button, X on the right shift and the right mouse button.
            int b = ReInput.mapping.GetAction("B").id, xButton = ReInput.mapping.GetAction("X").id;
            // The mouse map gains B on the left button, so B's prompt lists its key first and then
            // the mouse button.
            mouse.CreateElementMap(b, Pole.Positive, 3, ControllerElementType.Button, AxisRange.Positive);
            keys.DeleteElementMapsWithAction(xButton);
            keys.CreateElementMap(xButton, Pole.Positive, KeyCode.RightShift, ModifierKeyFlags.None);
            mouse.CreateElementMap(xButton, Pole.Positive, 4, ControllerElementType.Button, AxisRange.Positive);
            // The keyboard name comes first, then the mouse button's short name with no separator.
            Assert.Equal("ELMB", o.GetKeyboardFromButton(RulesButtons.B));
            Assert.Equal("RShiftRMB", o.GetKeyboardFromButton(RulesButtons.X));
        }
    }
}
