/*
 * Keeps the game's persistent progress in one SaveData object, which is read from and written to a
 * SaveGameFree file under the data path. Awake publishes the singleton, and Start initializes the
 * saver and loads. Loading creates defaults when nothing is found, grants any pending free boxes,
 * expands the stored hat string into a per-costume flag list, and saves straight away. Every save
 * packs that flag list into the string before writing and unpacks it afterwards, so the list and
 * the string agree after each call. SavePlayer copies one player's name, colour and three costume
 * slots into a save slot without writing to disk.
 */
using System;
using SaveGameFree;
using SaveGameFree.Extras;
using UnityEngine;


public class SaveManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so if several SaveManagers exist, the last one to wake is the one kept here.
    /// </summary>
    public static SaveManager instance;
    /// <summary>
    /// LoadData replaces this object wholesale, so a reference kept elsewhere stops tracking after
    /// the next load; read it through instance.data instead.
    /// </summary>
    public SaveData             data;
    /// <summary>
    /// Load and Save both use this name unchanged, so changing it between calls switches which file
    /// is read and written.
    /// </summary>
    public string               saveFileName = string.Empty;

    /// <summary>
    /// Holds one flag per costume in PlayerManager and is rebuilt as a new list on every parse, so
    /// a reference held elsewhere stops tracking after the next load or save.
    /// </summary>
    public System.Collections.Generic.List<bool> unlockedHats = new System.Collections.Generic.List<bool>();

    private void Awake()
    {
        instance = this;
    }
    
    // Use this for initialization
    public void Start ()
    {
        // Must run before LoadData, which calls Load and Save on the saver.
        SaveGameFree.Saver.InitializeDefault();
        LoadData();
    }

    public void LoadData()
    {
        // A null result means no usable save, and the block below replaces it with defaults.
        data = SaveGameFree.Saver.Load<SaveData>(saveFileName, SaveGameFree.PathType.DataPath);

        if( data == null )
        {
            data = new SaveData();
            DLog.Log("SaveManager::LoadData() was null, creating defaults");
        }
        DLog.Log("SaveManager::LoadData() success");


        // Pending free boxes move into unopenedBoxes once, the counter is zeroed, and the save at
        // the end of this method stores that. A new SaveData starts with 10, so a fresh save ends
        // with unopenedBoxes 0 + 10 = 10 and the counter at 0.
        if( data.progressionSystemFreeBoxes != 0 )
        {
            DLog.Log("SavaManager::Awarding Free boxes: " + data.progressionSystemFreeBoxes );
            
            data.unopenedBoxes += data.progressionSystemFreeBoxes;
            data.progressionSystemFreeBoxes = 0;
        }

        // PlayerManager.instance and its costume list must already be set up, because the flag
        // list is sized from it.
        ParseHatsString();

        // Writing right after loading stores the defaults or the granted boxes at once. It also
        // sets firstTimeLoad to false in memory, so data.firstTimeLoad is already false when
        // LoadData returns.
        Save();
    }

    public void SaveData()
    {
        // Packs the flags into data.unlockedHats before the write, so the file holds the current
        // unlock state.
        UnparseHatsString();
        data.firstTimeLoad = false;
        SaveGameFree.Saver.Save(data , saveFileName, SaveGameFree.PathType.DataPath );
        DLog.Log("SaveManager::SaveData() success");

        // Re-parses after the write, so the list in memory matches what was stored, including the
        // forced first flag.
        ParseHatsString();
    }

    void ParseHatsString()
    {
        DLog.Log("SaveManager::ParseHatsString()...");
        // Every costume starts locked; the saved string can only turn flags on.
        unlockedHats = new System.Collections.Generic.List<bool>();
        for(int i = 0; i < PlayerManager.instance.costumes.Count; i++)
        {
            unlockedHats.Add(false);
        }

        // Character i of the string maps to costume i. Only '1' unlocks; any other character
        // leaves the costume locked. With four costumes and the default string "10", the list
        // becomes true, false, false, false.
        for( int i = 0; i < data.unlockedHats.Length; i++ )
        {
            string n = data.unlockedHats.Substring(i, 1);
            if( n == "1" )
            {
                unlockedHats[i] = true;
            }
        }

        DLog.Log("SaveManager::ParseHatsString() success.  Length: " + unlockedHats.Count);
    }

    void UnparseHatsString()
    {
        DLog.Log("SaveManager::UnparsingHatsString()...");
        string hatString = string.Empty;
        for(int i = 0; i < unlockedHats.Count; i++)
        {
            // Costume 0 is always written as unlocked, whatever its flag. For the flags false,
            // true, false this produces "110".
            if( i == 0) hatString += "1";
            else
            {
                if( unlockedHats[i] == true )
                {
                    hatString += "1";
                }
                else
                {
                    hatString += "0";
                }
            }
        }
        // The string length equals the costume count, so a string saved when there were fewer
        // costumes grows to the new count on the next save.
        data.unlockedHats = hatString;

        DLog.Log("SaveManager::UnparsingHatsString() success.  Length: " + hatString.Length);
    }

    // Update is called once per frame
    public void Update ()
    {
		
	}

    /// <summary>
    /// Adds Save to this component's context menu in the editor.
    /// </summary>
    [ContextMenu("Save")]
    public void Save()
    {
        SaveData();
    }

    /// <summary>
    /// Copies player index's current name, colour index and costume slots 0, 1 and 2 into save slot
    /// localIndex (P1 to P4). A non-empty nameOverride replaces the name. Nothing is written to
    /// disk here, and a slot number outside 0 to 3 writes nothing.
    /// </summary>
    public void SavePlayer(int index, int localIndex, string nameOverride = "")
    {
        DLog.Log("SaveManager::SavePlayer(" + index + ")");
        // When the two numbers match, slot and source are the same. The else branch stores a
        // player in a different slot: index 2 with localIndex 0 fills P1 from players[2].
        if (index == localIndex)
        {
            switch(index)
            {
                case 0:
                    // override first time and don't set it back
                    data.P1_Name = PlayerManager.instance.players[0].playerName;
                    if (nameOverride != String.Empty)
                    {
                        data.P1_Name = nameOverride;
                    }
                    data.P1_Color = PlayerManager.instance.players[0].PlayerColorIndex;
                    data.P1_Hat = PlayerManager.instance.players[0].playerCostume[0];
                    data.P1_Hat1 = PlayerManager.instance.players[0].playerCostume[1];
                    data.P1_Hat2 = PlayerManager.instance.players[0].playerCostume[2];
                    
                    DLog.Log(string.Format("{0} : {1} : {2}", data.P1_Name, data.P1_Color, data.P1_Hat));
                    break;
                case 1:
                    // override first time and don't set it back
                    data.P2_Name = PlayerManager.instance.players[1].playerName;
                    if (nameOverride != String.Empty)
                    {
                        data.P2_Name = nameOverride;
                    }
                    data.P2_Color = PlayerManager.instance.players[1].PlayerColorIndex;
                    data.P2_Hat = PlayerManager.instance.players[1].playerCostume[0];
                    data.P2_Hat1 = PlayerManager.instance.players[1].playerCostume[1];
                    data.P2_Hat2 = PlayerManager.instance.players[1].playerCostume[2];
                    break;
                case 2:
                    // override first time and don't set it back
                    data.P3_Name = PlayerManager.instance.players[2].playerName;
                    if (nameOverride != String.Empty)
                    {
                        data.P3_Name = nameOverride;
                    }
                    data.P3_Color = PlayerManager.instance.players[2].PlayerColorIndex;
                    data.P3_Hat = PlayerManager.instance.players[2].playerCostume[0];
                    data.P3_Hat1 = PlayerManager.instance.players[2].playerCostume[1];
                    data.P3_Hat2 = PlayerManager.instance.players[2].playerCostume[2];
                    break;
                case 3:
                    // override first time and don't set it back
                    data.P4_Name = PlayerManager.instance.players[3].playerName;
                    if (nameOverride != String.Empty)
                    {
                        data.P4_Name = nameOverride;
                    }
                    data.P4_Color = PlayerManager.instance.players[3].PlayerColorIndex;
                    data.P4_Hat = PlayerManager.instance.players[3].playerCostume[0];
                    data.P4_Hat1 = PlayerManager.instance.players[3].playerCostume[1];
                    data.P4_Hat2 = PlayerManager.instance.players[3].playerCostume[2];
                    break;
            }
        }
        else
        {
            switch(localIndex)
            {
                case 0:
                    // override first time and don't set it back
                    data.P1_Name = PlayerManager.instance.players[index].playerName;
                    if (nameOverride != String.Empty)
                    {
                        data.P1_Name = nameOverride;
                    }
                    data.P1_Color = PlayerManager.instance.players[index].PlayerColorIndex;
                    data.P1_Hat = PlayerManager.instance.players[index].playerCostume[0];
                    data.P1_Hat1 = PlayerManager.instance.players[index].playerCostume[1];
                    data.P1_Hat2 = PlayerManager.instance.players[index].playerCostume[2];
                    
                    DLog.Log(string.Format("{0} : {1} : {2}", data.P1_Name, data.P1_Color, data.P1_Hat));
                    break;
                case 1:
                    // override first time and don't set it back
                    data.P2_Name = PlayerManager.instance.players[index].playerName;
                    if (nameOverride != String.Empty)
                    {
                        data.P2_Name = nameOverride;
                    }
                    data.P2_Color = PlayerManager.instance.players[index].PlayerColorIndex;
                    data.P2_Hat = PlayerManager.instance.players[index].playerCostume[0];
                    data.P2_Hat1 = PlayerManager.instance.players[index].playerCostume[1];
                    data.P2_Hat2 = PlayerManager.instance.players[index].playerCostume[2];
                    break;
                case 2:
                    // override first time and don't set it back
                    data.P3_Name = PlayerManager.instance.players[index].playerName;
                    if (nameOverride != String.Empty)
                    {
                        data.P3_Name = nameOverride;
                    }
                    data.P3_Color = PlayerManager.instance.players[index].PlayerColorIndex;
                    data.P3_Hat = PlayerManager.instance.players[index].playerCostume[0];
                    data.P3_Hat1 = PlayerManager.instance.players[index].playerCostume[1];
                    data.P3_Hat2 = PlayerManager.instance.players[index].playerCostume[2];
                    break;
                case 3:
                    // override first time and don't set it back
                    data.P4_Name = PlayerManager.instance.players[index].playerName;
                    if (nameOverride != String.Empty)
                    {
                        data.P4_Name = nameOverride;
                    }
                    data.P4_Color = PlayerManager.instance.players[index].PlayerColorIndex;
                    data.P4_Hat = PlayerManager.instance.players[index].playerCostume[0];
                    data.P4_Hat1 = PlayerManager.instance.players[index].playerCostume[1];
                    data.P4_Hat2 = PlayerManager.instance.players[index].playerCostume[2];
                    break;
            }
        }
    }
}

/// <summary>
/// SaveGameFree stores this as one object. Each of the four fixed player slots holds a name, a
/// colour index and three hat indices.
/// </summary>
[System.Serializable]
public class SaveData
{
    // player data
    public int   version;
    /// <summary>
    /// Starts true, and SaveManager sets it to false on every save.
    /// </summary>
    public bool  firstTimeLoad = true;
    public int   playerLevel;
    public int   playerExp;
    public int   unopenedBoxes;

    /// <summary>
    /// LoadData adds this to unopenedBoxes once and then zeroes it.
    /// </summary>
    public int   progressionSystemFreeBoxes = 10;
   
    /// <summary>
    /// Defaults to the text "null", not a null reference, and the same holds for the other three
    /// names.
    /// </summary>
    public string P1_Name = "null";
    public int    P1_Color;
    public int    P1_Hat;
    public int    P1_Hat1;
    public int    P1_Hat2;
    public string P2_Name = "null";
    public int    P2_Color;
    public int    P2_Hat;
    public int    P2_Hat1;
    public int    P2_Hat2;
    public string P3_Name = "null";
    public int    P3_Color;
    public int    P3_Hat;
    public int    P3_Hat1;
    public int    P3_Hat2;
    public string P4_Name = "null";
    public int    P4_Color;
    public int    P4_Hat;
    public int    P4_Hat1;
    public int    P4_Hat2;

    /// <summary>
    /// One character per costume, with '1' meaning unlocked; the default unlocks costume 0 only.
    /// </summary>
    public string unlockedHats = "10";
}
