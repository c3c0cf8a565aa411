using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Online text chat. Return opens the input (isSelected, which mutes game input), typed text is
/// sent with Return and dropped with Escape. Messages are masked by ChatFilter before they are
/// sent to everyone as a Game_ChatMessage; each peer appends received lines to the log. Offline
/// scenes deactivate it.
/// </summary>
public class ChatManager : MonoBehaviour
{
    public static ChatManager instance;

    public bool isSelected;
    // Lines a bot that won a round may post in the score scene.
    public List<string> aiWords = new List<string>() { "gg", "Too easy!", "Beep boop. I win.", "Better luck next time!", "Is that all you've got?" };
    public float randomChanceAiSpeak = 0.3f;

    public GameObject chatPanel;
    public TextMeshProUGUI chatLog;
    public TextMeshProUGUI inputText;
    public int maxMessages = 8;
    public int maxMessageLength = 100;

    private bool active;
    private string typed = string.Empty;
    private readonly List<string> messages = new List<string>();

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void Activate()
    {
        active = true;
        if (chatPanel != null)
        {
            chatPanel.SetActive(true);
        }
        UpdateTexts();
    }

    public void Deactivate()
    {
        active = false;
        isSelected = false;
        typed = string.Empty;
        if (chatPanel != null)
        {
            chatPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Switches the chat off and on again: a new scene starts with it shown and not typing.
    /// </summary>
    public void ToggleOffOn()
    {
        Deactivate();
        Activate();
    }

    /// <summary>
    /// Sends a line in the name of seat sender to every peer, after masking dirty words.
    /// </summary>
    public void SendChatMessage(int sender, string msg)
    {
        string filtered = ChatFilter.Filter(msg);
        Game_ChatMessage evnt = Game_ChatMessage.Create();
        evnt.sender = sender;
        evnt.msg = filtered;
        evnt.Send();
    }

    /// <summary>
    /// Appends a received line, shown as the sender's name in their colour, to the log.
    /// </summary>
    public void ProcessChatMessage(int sender, string msg)
    {
        string name = "?";
        if (sender >= 0 && sender < PlayerManager.instance.players.Count)
        {
            PlayerData player = PlayerManager.instance.players[sender];
            name = "<color=#" + ColorToHex(player.playerColor) + ">" + player.playerName + "</color>";
        }
        messages.Add(name + ": " + msg);
        while (messages.Count > maxMessages)
        {
            messages.RemoveAt(0);
        }
        UpdateTexts();
    }

    private void Update()
    {
        if (!active)
        {
            return;
        }

        if (!isSelected)
        {
            if (Input.GetKeyDown(KeyCode.Return))
            {
                isSelected = true;
                typed = string.Empty;
            }
        }
        else if (Input.GetKeyDown(KeyCode.Escape))
        {
            isSelected = false;
            typed = string.Empty;
        }
        else
        {
            foreach (char c in Input.inputString)
            {
                if (c == '\b')
                {
                    if (typed.Length > 0) typed = typed.Substring(0, typed.Length - 1);
                }
                else if (c == '\n' || c == '\r')
                {
                    if (typed.Trim().Length > 0)
                    {
                        SendChatMessage(GetLocalSeat(), typed.Trim());
                    }
                    typed = string.Empty;
                    isSelected = false;
                    break;
                }
                else if (typed.Length < maxMessageLength && c != '<' && c != '>')
                {
                    typed += c;
                }
            }
        }
        UpdateTexts();
    }

    /// <summary>
    /// The seat this machine's first local player has online.
    /// </summary>
    private int GetLocalSeat()
    {
        int seat = PlayerManager.instance.localToOnline[0];
        return seat != -1 ? seat : 0;
    }

    private void UpdateTexts()
    {
        if (chatLog != null)
        {
            chatLog.text = string.Join("\n", messages);
        }
        if (inputText != null)
        {
            inputText.text = isSelected ? "> " + typed + "_" : string.Empty;
        }
    }

    private static string ColorToHex(Color c)
    {
        return ((int)(Mathf.Clamp01(c.r) * 255)).ToString("X2") + ((int)(Mathf.Clamp01(c.g) * 255)).ToString("X2") + ((int)(Mathf.Clamp01(c.b) * 255)).ToString("X2");
    }
}
