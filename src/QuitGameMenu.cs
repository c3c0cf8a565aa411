using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The pause menu any pad opens with Start: Left Stick Y picks Resume or Quit, A confirms, Start or
/// B closes. Offline it pauses game time while open; online time runs on. Quit returns offline
/// players to the main menu, takes an online host's room back to the lobby, and disconnects an
/// online client. delay counts frames after closing (to -1) so the closing press is not reused.
/// </summary>
public class QuitGameMenu : MonoBehaviour
{
    public static QuitGameMenu instance;
    public static bool on;
    public static int delay = -1;

    public GameObject panel;
    public List<TextMeshProUGUI> items = new List<TextMeshProUGUI>();
    public Color selectedColor = Color.white;
    public Color unselectedColor = new Color(0.2f, 0.2f, 0.2f);
    public int closeDelayFrames = 10;

    private int selected;
    private float axisDelay;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        Close();
        delay = -1;
    }

    /// <summary>
    /// Called by each scene that offers quitting, with whether the session is online; whether the
    /// menu holds time is read from the session as it opens, wherever that is.
    /// </summary>
    public void Setup(bool online)
    {
        if (on)
        {
            Close();
        }
    }

    private void Update()
    {
        if (delay >= 0)
        {
            delay--;
        }
        axisDelay -= Time.unscaledDeltaTime;

        for (int i = 0; i < 4; i++)
        {
            if (!on)
            {
                if (delay < 0 && ControllerInput.instance.GetButtonDown("Start", i))
                {
                    Open();
                    return;
                }
                continue;
            }

            if (ControllerInput.instance.GetButtonDown("Start", i) || ControllerInput.instance.GetButtonDown("B", i))
            {
                Close();
                return;
            }
            float y = ControllerInput.instance.GetAxis("Left Stick Y", i);
            if (axisDelay <= 0f && Mathf.Abs(y) >= 0.75f)
            {
                selected = selected == 0 ? 1 : 0;
                axisDelay = 0.2f;
            }
            if (ControllerInput.instance.GetButtonDown("A", i))
            {
                if (selected == 0)
                {
                    Close();
                }
                else
                {
                    Quit();
                }
                return;
            }
        }

        for (int i = 0; i < items.Count; i++)
        {
            items[i].color = i == selected ? selectedColor : unselectedColor;
        }
    }

    private void Open()
    {
        on = true;
        selected = 0;
        if (panel != null)
        {
            panel.SetActive(true);
        }
        if (NetworkManager.instance.isSinglePlayer)
        {
            GameTimeManager.instance.paused = true;
        }
    }

    private void Close()
    {
        on = false;
        delay = closeDelayFrames;
        if (panel != null)
        {
            panel.SetActive(false);
        }
        if (GameTimeManager.instance != null)
        {
            GameTimeManager.instance.paused = false;
        }
    }

    private void Quit()
    {
        Close();
        if (NetworkManager.instance.isSinglePlayer)
        {
            GamesManager.instance.LoadMenuScreen();
        }
        else if (BoltNetwork.isServer)
        {
            GamesManager.instance.LoadOnlineCharacterSetup();
        }
        else
        {
            // The shutdown callback loads the "ShutdownNetwork" scene, which leads back to the menu.
            NetworkCallbacks.loadSetupOnShutdown = true;
            BoltLauncher.Shutdown();
        }
    }
}
