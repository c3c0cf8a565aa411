using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The title menu of the local lobby (CharacterSetupGame). currentMenu: 0 title, 1 options, 2 local setup,
/// 3 online (the lobby's own currentMenu is 1 for the local game, 2 for its options). On the title, Left Stick Y on any pad
/// picks Local game, Online game, Options or Quit and A confirms. The options screen (the lobby's OptionsMenu) returns
/// to the title by setting the lobby's menu back to 0. Local game brings in the players' setup panels; when a
/// player backs out of setup the lobby sets its own menu back to 0 and the title returns. While
/// in setup, everyone is ready once every joined player is ready.
/// </summary>
public class MainMenuUI : MonoBehaviour
{
    public static MainMenuUI instance;

    public int currentMenu;
    public List<TextMeshProUGUI> items = new List<TextMeshProUGUI>();
    public Color selectedColor = Color.white;
    public Color unselectedColor = new Color(0.2f, 0.2f, 0.2f);
    public string onlineScene = "OnlineSetup";
    // The game list (GameSelectPopup) that pick-your-games opens when the game setup is accepted.
    public GameObject gameSelectPopup;

    private int selected;
    private float axisDelay;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        CharacterSetupGame game = GameManagerBase.instance as CharacterSetupGame;
        if (game != null && game.gameSetup != null)
        {
            game.gameSetup.onAccept = OnSetupAccepted;
        }
    }

    /// <summary>
    /// The setup popup leaves pick-your-games (mode 2) to this menu: it opens the game list, and the
    /// list's Apply sets the rules from the games left on.
    /// </summary>
    private void OnSetupAccepted()
    {
        CharacterSetupGame game = GameManagerBase.instance as CharacterSetupGame;
        if (game == null || gameSelectPopup == null || PlayerManager.instance.networkData.state.gameMode != GamesManager.GAMEMODE_ADVENTURE)
        {
            return;
        }
        game.gameSetup.showingGameSelection = true;
        gameSelectPopup.SetActive(true);
        gameSelectPopup.GetComponent<GameSelectPopup>().onAccept = () =>
        {
            game.gameSetup.showingGameSelection = false;
            game.minigameToPlay = game.gameSetup.gameToPlay;
            game.UpdateGameRules();
        };
    }

    private void Update()
    {
        CharacterSetupGame game = GameManagerBase.instance as CharacterSetupGame;
        if (game == null || TransitionManager.instance.isLoadingLevel || QuitGameMenu.on)
        {
            return;
        }

        if (currentMenu == 1)
        {
            if (game.currentMenu == 0)
            {
                currentMenu = 0;
                game.TransitionIn();
            }
            return;
        }

        if (currentMenu == 2)
        {
            if (game.currentMenu == 0)
            {
                BackToTitle(game);
                return;
            }
            game.everyoneReady = EveryoneReady(game);
            return;
        }

        if (currentMenu != 0)
        {
            return;
        }

        axisDelay -= Time.deltaTime;
        for (int i = 0; i < 4; i++)
        {
            float y = ControllerInput.instance.GetAxis("Left Stick Y", i);
            if (axisDelay <= 0f && Mathf.Abs(y) >= 0.75f && items.Count > 0)
            {
                selected = (selected + (y < 0f ? 1 : items.Count - 1)) % items.Count;
                axisDelay = game.buttonDelay;
                AudioManager.instance.PlayUIClick(transform);
            }
            if (ControllerInput.instance.GetButtonDown("A", i))
            {
                Select(game);
                break;
            }
        }
        for (int i = 0; i < items.Count; i++)
        {
            items[i].color = i == selected ? selectedColor : unselectedColor;
        }
    }

    private void Select(CharacterSetupGame game)
    {
        switch (selected)
        {
            case 0:
                // The lobby counts its menus its own way: 1 is the local game with its rules panel.
                currentMenu = 2;
                game.currentMenu = 1;
                game.TransitionOut();
                game.OverrideMovement();
                game.ShowUI();
                break;
            case 1:
                currentMenu = 3;
                game.currentMenu = 3;
                game.TransitionOut();
                TransitionManager.instance.LoadLevel(onlineScene);
                break;
            case 2:
                currentMenu = 1;
                game.currentMenu = 2;
                game.TransitionOut();
                game.optionsMenu.gameObject.SetActive(true);
                break;
            default:
                Application.Quit();
                break;
        }
    }

    private void BackToTitle(CharacterSetupGame game)
    {
        currentMenu = 0;
        game.everyoneReady = false;
        game.HideUI();
        game.StopOverrideMovement();
        game.TransitionIn();
    }

    private static bool EveryoneReady(CharacterSetupGame game)
    {
        bool anyJoined = false;
        for (int i = 0; i < game.uis.Count; i++)
        {
            if (game.uis[i] == null || !game.uis[i].joined)
            {
                continue;
            }
            anyJoined = true;
            if (!game.uis[i].ready.isReady)
            {
                return false;
            }
        }
        return anyJoined;
    }
}
