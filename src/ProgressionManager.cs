using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Experience, levels and loot boxes of the local profile, all kept in SaveManager's data. Every
/// expPerLevel experience is a level, and each level reached gives one unopened box; opening a box
/// spends it and unlocks a random hat that is still locked. Nothing else grants boxes or hats.
/// </summary>
public class ProgressionManager : MonoBehaviour
{
    public static ProgressionManager instance;

    public int expPerLevel = 5000;
    public bool openingLootBox;
    // Frames during which setup panels ignore buttons after a box closes, so the closing press does
    // not act on the panel too.
    public int closeLootBoxInputDelay;
    public int closeInputDelayFrames = 10;
    // A box can be closed once it has been open this long.
    public float minimumOpenTime = 1.5f;
    public TextMeshProUGUI text;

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

    private void Update()
    {
        if (closeLootBoxInputDelay > 0)
        {
            closeLootBoxInputDelay--;
        }
    }

    public int GetCurrentLootboxes()
    {
        return SaveManager.instance.data.unopenedBoxes;
    }

    /// <summary>
    /// Adds experience to the profile; each full level reached gives one loot box. Saved at once.
    /// </summary>
    public void AddExp(int exp)
    {
        if (exp <= 0)
        {
            return;
        }
        SaveData data = SaveManager.instance.data;
        data.playerExp += exp;
        while (data.playerExp >= expPerLevel)
        {
            data.playerExp -= expPerLevel;
            data.playerLevel++;
            data.unopenedBoxes++;
            DLog.Log("ProgressionManager::Level up to " + data.playerLevel + ", boxes: " + data.unopenedBoxes);
        }
        SaveManager.instance.Save();
        UpdateText();
    }

    /// <summary>
    /// Spends one box and unlocks a random locked hat (none when all are unlocked), saves, and has
    /// the setup scene spawn the box that shows it.
    /// </summary>
    public void OpenLootBox()
    {
        if (openingLootBox || GetCurrentLootboxes() <= 0)
        {
            return;
        }

        SaveManager.instance.data.unopenedBoxes--;
        List<int> locked = new List<int>();
        for (int i = 0; i < SaveManager.instance.unlockedHats.Count; i++)
        {
            if (!SaveManager.instance.unlockedHats[i])
            {
                locked.Add(i);
            }
        }
        int hat = -1;
        if (locked.Count > 0)
        {
            hat = locked[Random.Range(0, locked.Count)];
            SaveManager.instance.unlockedHats[hat] = true;
        }
        SaveManager.instance.Save();
        DLog.Log("ProgressionManager::OpenLootBox hat: " + hat + ", boxes left: " + GetCurrentLootboxes());

        openingLootBox = true;
        GameObject box = null;
        if (GameManagerBase.instance is CharacterSetupGame)
        {
            CharacterSetupGame setup = (CharacterSetupGame)GameManagerBase.instance;
            setup.OpenLootBox();
            box = setup.lootBoxSpawned;
        }
        else if (GameManagerBase.instance is OnlineCharacterSetup)
        {
            OnlineCharacterSetup setup = (OnlineCharacterSetup)GameManagerBase.instance;
            setup.OpenLootBox();
            box = setup.lootBoxSpawned;
        }
        if (box != null && box.GetComponent<LootBox>() != null)
        {
            box.GetComponent<LootBox>().Setup(hat);
        }
    }

    /// <summary>
    /// True when the box has been open long enough to close; the caller then destroys it.
    /// </summary>
    public bool CloseLootBox(LootBox box)
    {
        if (!openingLootBox)
        {
            return false;
        }
        if (box != null && box.openTime < minimumOpenTime)
        {
            return false;
        }
        openingLootBox = false;
        closeLootBoxInputDelay = closeInputDelayFrames;
        return true;
    }

    public void ShowText()
    {
        if (text != null)
        {
            text.gameObject.SetActive(true);
        }
        UpdateText();
    }

    public void HideText()
    {
        if (text != null)
        {
            text.gameObject.SetActive(false);
        }
    }

    private void UpdateText()
    {
        if (text == null)
        {
            return;
        }
        SaveData data = SaveManager.instance.data;
        text.text = "Level " + data.playerLevel + "  " + data.playerExp + "/" + expPerLevel + " XP";
    }
}
