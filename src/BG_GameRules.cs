using TMPro;
using UnityEngine;

/// <summary>
/// The board scene's minigame panel: shown (Enable, active) when a round's minigame is chosen, it
/// holds the next minigame's rules panel and, for a battle minigame, the pot at stake.
/// </summary>
public class BG_GameRules : MonoBehaviour
{
    public static BG_GameRules instance;

    public bool active;
    public GameObject panel;
    public GameObject container;
    public GameObject battleInfo;
    public TextMeshProUGUI battleText;
    public string battleFormat = "Battle! Pot: {0}";

    private int loadedRules = -1;

    private void Awake()
    {
        instance = this;
        if (panel != null)
        {
            panel.SetActive(false);
        }
        if (battleInfo != null)
        {
            battleInfo.SetActive(false);
        }
    }

    public void Enable()
    {
        active = true;
        if (panel != null)
        {
            panel.SetActive(true);
        }
    }

    public void SetBattle(int pot)
    {
        if (battleInfo != null)
        {
            battleInfo.SetActive(true);
        }
        if (battleText != null)
        {
            battleText.text = string.Format(battleFormat, pot);
        }
    }

    /// <summary>
    /// Puts the rules panel of games[gameIndex] in the container, replacing the previous one.
    /// </summary>
    public void ChangeRulesUI(int gameIndex)
    {
        if (gameIndex == loadedRules || !GamesManager.instance.games.WithinRange(gameIndex))
        {
            return;
        }
        loadedRules = gameIndex;
        for (int i = container.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(container.transform.GetChild(i).gameObject);
        }
        GameObject rules = GamesManager.instance.games[gameIndex].gameRulesUI;
        if (rules != null)
        {
            Instantiate(rules, container.transform, false);
        }
    }
}
