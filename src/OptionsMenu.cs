using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The options screen of the local lobby, opened from the title menu. Its page (currentMenu) is 0 for the settings and 1
/// for the controls submenu: the controls menu runs only while its page is open, and sets the page back to 0 when the
/// player leaves it. On the settings page Left Stick Y on any pad picks a row and Left Stick X changes its value; A on
/// the last rows opens the controls, applies the values through OptionsManager.Apply, or goes back to the title. The
/// values are those Apply takes: 0 means on for fullscreen, camera effects, screenshake and colour-blind.
/// </summary>
public class OptionsMenu : MonoBehaviour
{
    public const int RESOLUTION = 0, FULLSCREEN = 1, QUALITY = 2, FPS = 3, CAMERA = 4, MUSIC = 5, SFX = 6, LANGUAGE = 7,
        ICONS = 8, SCREENSHAKE = 9, COLORBLIND = 10, CONTROLS = 11, APPLY = 12, BACK = 13;

    public int currentMenu;
    public ControlsMenu controls;
    // A label for each row in the order above, and a value text for each settings row (RESOLUTION to COLORBLIND).
    public List<TextMeshProUGUI> items = new List<TextMeshProUGUI>();
    public List<TextMeshProUGUI> values = new List<TextMeshProUGUI>();
    public Color selectedColor = Color.white;
    public Color unselectedColor = new Color(0.2f, 0.2f, 0.2f);
    public string[] iconNames = { "Xbox", "Xbox colour", "PlayStation" };
    public int volumeStep = 10;

    public int selected;
    // The value of each settings row, as the screen shows it.
    public int[] settings = new int[COLORBLIND + 1];

    private float axisDelay;
    private int lastMenu;

    // The screen opens on the options in force.
    private void OnEnable()
    {
        OptionsManager o = OptionsManager.instance;
        settings = new[]
        {
            o.currentResolution, o.currentFullscreen ? 0 : 1, o.currentGraphics, o.currentFPS, o.currentCamEffects ? 0 : 1,
            o.currentMusicVol, o.currentSFXVol, o.currentLanguage, o.currentControllerIconsType, o.useScreenshake ? 0 : 1,
            o.colorblindModeOn ? 0 : 1
        };
        selected = 0;
        currentMenu = 0;
        axisDelay = 0.2f;
    }

    private void Update()
    {
        if (controls != null)
        {
            controls.active = currentMenu == 1;
        }
        // The press that changes the page is not taken again by the page it opens.
        if (currentMenu != lastMenu)
        {
            lastMenu = currentMenu;
            axisDelay = 0.2f;
        }

        CharacterSetupGame game = GameManagerBase.instance as CharacterSetupGame;
        if (currentMenu != 0 || game == null)
        {
            return;
        }

        axisDelay -= Time.deltaTime;
        for (int i = 0; i < 4 && axisDelay <= 0f; i++)
        {
            float y = ControllerInput.instance.GetAxis("Left Stick Y", i);
            float x = ControllerInput.instance.GetAxis("Left Stick X", i);
            if (Mathf.Abs(y) >= 0.75f)
            {
                selected = (selected + (y < 0f ? 1 : items.Count - 1)) % items.Count;
            }
            else if (Mathf.Abs(x) >= 0.75f && selected < settings.Length)
            {
                settings[selected] = Step(selected, settings[selected], x > 0f ? 1 : -1);
            }
            else if (ControllerInput.instance.GetButtonDown("A", i))
            {
                Select(game);
            }
            else
            {
                continue;
            }
            axisDelay = game.buttonDelay;
            AudioManager.instance.PlayUIClick(transform);
        }

        for (int i = 0; i < items.Count; i++)
        {
            items[i].color = i == selected ? selectedColor : unselectedColor;
        }
        for (int i = 0; i < values.Count; i++)
        {
            values[i].text = ValueText(i, settings[i]);
        }
    }

    private int Step(int row, int value, int by)
    {
        OptionsManager o = OptionsManager.instance;
        switch (row)
        {
            case MUSIC:
            case SFX:
                return Mathf.Clamp(value + by * volumeStep, 0, 100);
            case RESOLUTION:
                return (int)Mathf.Repeat(value + by, o.width.Count);
            case QUALITY:
                return (int)Mathf.Repeat(value + by, o.graphics.Length);
            case FPS:
                return (int)Mathf.Repeat(value + by, o.fps.Length);
            case LANGUAGE:
                return (int)Mathf.Repeat(value + by, o.languages.Length);
            case ICONS:
                return (int)Mathf.Repeat(value + by, o.controllerIconsType.Length);
            default:
                return (int)Mathf.Repeat(value + by, 2);
        }
    }

    private string ValueText(int row, int value)
    {
        OptionsManager o = OptionsManager.instance;
        switch (row)
        {
            case RESOLUTION:
                return o.width.Count > value ? o.width[value] + " x " + o.height[value] : string.Empty;
            case QUALITY:
                return value.ToString();
            case FPS:
                return value == 0 ? "30" : value == 1 ? "60" : o.GetLocalizedString("OPT_UNCAPPED");
            case MUSIC:
            case SFX:
                return value + "%";
            case LANGUAGE:
                return o.languages[value].id;
            case ICONS:
                return value < iconNames.Length ? iconNames[value] : value.ToString();
            default:
                return o.GetLocalizedString(value == 0 ? "LOBBY_ON" : "LOBBY_OFF");
        }
    }

    private void Select(CharacterSetupGame game)
    {
        switch (selected)
        {
            case CONTROLS:
                if (controls != null)
                {
                    currentMenu = 1;
                }
                break;
            case APPLY:
                Apply();
                break;
            case BACK:
                // The title menu takes the lobby's menu going back to 0 as the way back to the title.
                game.currentMenu = 0;
                gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Applies and saves the values, then relabels what is on screen: a new language gives every localized text, list of
    /// texts and font its strings and font again; otherwise the texts are set again for the button prompts.
    /// </summary>
    public void Apply()
    {
        OptionsManager o = OptionsManager.instance;
        int[] s = settings;
        bool newLanguage = s[LANGUAGE] != o.currentLanguage;
        o.Apply(s[RESOLUTION], s[FULLSCREEN], s[QUALITY], s[FPS], s[CAMERA], s[MUSIC], s[SFX], s[LANGUAGE], s[ICONS],
            s[SCREENSHAKE], s[COLORBLIND]);

        foreach (SetLocalizedText text in FindObjectsOfType<SetLocalizedText>())
        {
            if (newLanguage) text.Start();
            else text.SetText();
        }
        if (!newLanguage)
        {
            return;
        }
        foreach (SetLocalizedTextMultiple text in FindObjectsOfType<SetLocalizedTextMultiple>())
        {
            text.Start();
        }
        foreach (SetLocalizedFont font in FindObjectsOfType<SetLocalizedFont>())
        {
            font.Awake();
        }
    }
}
