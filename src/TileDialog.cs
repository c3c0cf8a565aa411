/*
 * Runs one board-tile dialog. Init rolls seeded random values when a player lands and shows the
 * matching text panel, and DoUpdate highlights the current selection. Process then refuses, or
 * validates and either confirms by sending network events or shows a failure panel. Validate
 * returns -1 for success or a code that Fail maps to a text panel, so the two switches must stay
 * in step. In SHOP, names, costs, descriptions and the bought id all come from randomValues
 * through GetItemIndex, so they agree for a given roll.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using TMPro;
using UnityEngine.UI;
using System.Linq;

public class TileDialog : MonoBehaviour {
    /// <summary>
    /// When false, choice texts stay hidden whatever panel is shown.
    /// </summary>
    public bool hasChoices = false;
    /// <summary>
    /// Index into choices; SHOP also uses it as the item slot, so it must stay below both
    /// choices.Count and the ten entries of randomValues.
    /// </summary>
    public int selectionIndex;
    /// <summary>
    /// Selecting this index makes Process call Refuse instead of validating.
    /// </summary>
    public int refuseIndex;
    public DialogType dType;

    /// <summary>
    /// When true, Process validates and confirms or fails without checking the refuse choice.
    /// </summary>
    public bool autoProcess = false;

    /// <summary>
    /// First roll from rnd in Init; it picks the battle game cost.
    /// </summary>
    public float randomValue;

    public List<TextMeshProUGUI> text = new List<TextMeshProUGUI>();
    public List<TileDialogSelection> choices = new List<TileDialogSelection>();

    public System.Random rnd;

    public TextMeshProUGUI extraText;
    /// <summary>
    /// Ten rolls, one per item slot, drawn after randomValue in Init.
    /// </summary>
    public List<float> randomValues;

    /// <summary>
    /// Used as the price for both pizza and trophy purchases.
    /// </summary>
    private int pizzaCost = 3000;
    /// <summary>
    /// Static, so the latest battle game cost is shared by every dialog.
    /// </summary>
    public static int battleGamePot = 0;

    public float setDoneTime = 1f;
    public string s_battleGame = "Battle game time!  Everyone pays <color #7777FF>{0}</color> Gooberbucks for a minigame with HUGE stakes";
    /// <summary>
    /// Set by DoUpdate for SHOP: true only when the selected item is affordable or the refuse
    /// choice is selected.
    /// </summary>
    public bool canProcess = true;

    public void Start() {
        s_battleGame = OptionsManager.instance.GetLocalizedString("BOR7");
    }
    public void Reset() {
        DisplayDialog(0);
    }

    /// <summary>
    /// Four bands of randomValue: below 0.3 gives 2000, below 0.6 gives 3000, below 0.9 gives 4000,
    /// otherwise 5000; e.g. 0.45 gives 3000. It reads only randomValue, so repeated calls return
    /// the same cost.
    /// </summary>
    private int GetBattleGameCost() {
        float r = randomValue;
        int cost = 1500;
        if(r < 0.3) {
            cost = 2000;
        } else if(r >= 0.3 && r < 0.6) {
            cost = 3000;
        } else if(r >= 0.6 && r < 0.9) {
            cost = 4000;
        } else {
            cost = 5000;
        }

        return cost;
    }

    private string GetItemName(int itemIndex) {
        return OptionsManager.instance.GetLocalizedString(GameManagerBase.instance.itemDatabase[GetItemIndex(itemIndex)].itemName);
    }

    private int GetItemCost(int itemIndex) {
        return GameManagerBase.instance.itemDatabase[GetItemIndex(itemIndex)].cost;
    }

    private string GetItemDesc(int itemIndex) {
        return OptionsManager.instance.GetLocalizedString(GameManagerBase.instance.itemDatabase[GetItemIndex(itemIndex)].itemDesc);
    }

    private int GetItemID(int itemIndex) {
        return GetItemIndex(itemIndex);
    }

    /// <summary>
    /// Splits the slot's roll into five bands of 0.2 giving item ids 0 to 4; e.g. a roll of 0.55
    /// gives 2. Name, cost, description and purchase all go through here, so they describe the same
    /// item.
    /// </summary>
    private int GetItemIndex(int itemIndex) {
        float r = randomValues[itemIndex];
        if(r < 0.2) {
            return 0;
        }else if(r >= 0.2 && r < 0.4) {
            return 1;
        }else if(r >= 0.4 && r < 0.6) {
            return 2;
        }else if(r >= 0.6 && r < 0.8) {
            return 3;
        } else {
            return 4;
        }
    }

    int tileIndex;
    /// <summary>
    /// Must run before the dialog is used: it fills the values the cost and item lookups read, then
    /// shows panel 0 and the panel for the current validation.
    /// </summary>
    public void Init(int onlineIndex, int movesLeft, int tileIndex) {
        // Includes the player index, so every player gets different rolls. Each index is offset
        // by one so that a zero turn, tile or player index does not give seed 0.
        rnd = new System.Random((GamesManager.instance.boardGameTurn + 1) * (tileIndex + 1) * (onlineIndex + 1));

        if(dType == DialogType.SHOP) {
            // The shop seed leaves out the player index, so every player landing on the same tile
            // in the same turn sees the same items.
            rnd = new System.Random(GamesManager.instance.boardGameTurn * tileIndex);
        }

        // Draw order matters: randomValue is drawn first and the ten item rolls after, so
        // reordering changes every result for a seed.
        randomValue = (float)rnd.NextDouble();
        DLog.Log("TileDialog::Init random value: " + randomValue );

        this.tileIndex = tileIndex;
        randomValues = new List<float>();
        for(int i = 0; i < 10; i++) {
            randomValues.Add((float)rnd.NextDouble());
        }

        Reset();

        int validation = Validate(onlineIndex);
        DLog.Log("TileDialog::Init - validation: " + validation);
        UpdateDialog(onlineIndex, validation);
    }

    /// <summary>
    /// dialogIndex must be a valid index into text; panel 0 is the only one that shows the choices.
    /// </summary>
    public void DisplayDialog(int dialogIndex) {
        DLog.Log("TileDialog::DisplayDialogText - changing to " + dialogIndex);
        for(int i = 0; i < text.Count; i++) {
            text[i].gameObject.SetActive(false);
        }

        text[dialogIndex].gameObject.SetActive(true);

        if(hasChoices) {
            if(dialogIndex == 0) {
                for(int i = 0; i < choices.Count; i++) {
                    choices[i].selectionText.gameObject.SetActive(true);
                }
            } else {
                for(int i = 0; i < choices.Count; i++) {
                    choices[i].selectionText.gameObject.SetActive(false);
                }
            }
        }else {
            for(int i= 0; i < choices.Count; i++) {
                choices[i].selectionText.gameObject.SetActive(false);
            }
        }
    }

    // Update is called once per frame
    public void Update() {
                            
    }

    /// <summary>
    /// Recolors the choices to show the current selection; call it after selectionIndex changes.
    /// </summary>
    public void DoUpdate(int onlineIndex) {
        if(hasChoices) {
            for(int i = 0; i < choices.Count; i++) {
                choices[i].selectionText.color = choices[i].unselectedColor;
            }

            choices[selectionIndex].selectionText.color = choices[selectionIndex].selectedColor;
        }

        if(dType == DialogType.SHOP) {
            canProcess = false; 
            extraText.text = GetItemDesc(selectionIndex);
            // The last entry of choices gets no item affordability colour here.
            for(int i = 0; i < (choices.Count - 1); i++) {
                if(selectionIndex == i) {
                    if(!PlayerCanAffordItem(onlineIndex, i)) {
                        // Unaffordable items are drawn 80% of the way toward black.
                        choices[selectionIndex].selectionText.color = Color.Lerp(choices[selectionIndex].selectedColor, Color.black, 0.8f);
                    } else {
                        canProcess = true;
                        choices[selectionIndex].selectionText.color = choices[selectionIndex].selectedColor;
                    }
                }else {
                    if(!PlayerCanAffordItem(onlineIndex, i)) {
                        choices[i].selectionText.color = Color.Lerp(choices[i].unselectedColor, Color.black, 0.8f);
                    } else {
                        choices[i].selectionText.color = choices[i].unselectedColor;
                    }
                }
            }

            if(selectionIndex == refuseIndex) {
                extraText.text = string.Empty;
                canProcess = true;
            }
        }
    }

    private bool PlayerCanAffordItem(int onlineIndex, int itemIndex) {
        int playerScore = GameManagerBase.instance.GetPlayerBGScore(onlineIndex);
        int requiredScore = GetItemCost(itemIndex);

        return playerScore >= requiredScore;
    }

    /// <summary>
    /// Fills the panel shown on landing; for WILLY_PIZZA a validation of -1 (player holds an
    /// object) shows panel 0, otherwise panel 1.
    /// </summary>
    public void UpdateDialog(int onlineIndex, int validation) {
        DLog.Log("TileDialog::UpdateDialog - validation: " + validation);
        switch(dType) {
            case DialogType.BUY_TROPHY:
                DisplayDialog(0);
                break;
            case DialogType.BUY_PIZZA:
                DisplayDialog(0);
                break;
            case DialogType.WILLY_PIZZA:
                if(validation == -1) {
                    DisplayDialog(0);
                } else {
                    DisplayDialog(1);
                }
                break;
            case DialogType.BATTLE_GAME:
                DisplayDialog(0);
                text[0].text = String.Format(s_battleGame, GetBattleGameCost());
                // Both calls return the same cost, so the pot matches the displayed price.
                battleGamePot = GetBattleGameCost();
                break;
            case DialogType.SHOP:
                DisplayDialog(0);
                for(int i = 0; i < (choices.Count - 1); i++) {
                    choices[i].selectionText.text = GetItemName(i) + " - " + GetItemCost(i);
                }
                extraText.text = GetItemDesc(selectionIndex);
                break;
        }
    }

    /// <summary>
    /// Returns -1 when the action may go ahead, otherwise a code for Fail: 0 already holds an
    /// object (or, for SHOP, an item), 1 cannot afford it, 2 the tile has no pizza left.
    /// </summary>
    public int Validate(int onlineIndex) {
        switch(dType) {
            case DialogType.BUY_TROPHY:
                int playerScore = GameManagerBase.instance.GetPlayerBGScore(onlineIndex);
                if(playerScore < pizzaCost) {
                    return 1; //fail code 1, couldn't afford it
                }
                return -1;
            case DialogType.BUY_PIZZA:
                // A tile missing from boardGameTileItems passes this check.
                if(GamesManager.instance.boardGameTileItems.ContainsKey(tileIndex) && GamesManager.instance.boardGameTileItems[tileIndex] <= 0) {
                    return 2; //tile already been used
                }

                int score = GameManagerBase.instance.GetPlayerBGScore(onlineIndex);

                if(GamesManager.instance.boardGameHasObject[onlineIndex]) {
                    return 0; //already has object
                }

                if(score < pizzaCost) {
                    return 1; //couldn't afford pizzza
                }
                return -1;
            case DialogType.WILLY_PIZZA:
                if(GamesManager.instance.boardGameHasObject[onlineIndex]) {
                    return -1;
                }else {
                    return 0;
                }
            case DialogType.BATTLE_GAME:
                return -1;
            case DialogType.SHOP:
                if(GamesManager.instance.boardGameHasItem[onlineIndex] == -1) {
                    return -1;
                } else {
                    return 0;
                }
            default:
                return -1;
        }
    }

    public void Confirm(int onlineIndex) {
        DLog.Log("TileDialog::Confirm(" + onlineIndex + ") type: " + this.dType + ")");

        // Only the machine whose player is local acts, so the events are sent from that machine
        // alone.
        if(!PlayerManager.instance.players[onlineIndex].isLocal) {
            return;
        }
        switch(dType) {
            case DialogType.BUY_TROPHY:
                DisplayDialog(1);
                BG_ScoreChange scoreEvent = BG_ScoreChange.Create();
                scoreEvent.scoreDelta = -pizzaCost;
                scoreEvent.onlineIndex = onlineIndex;
                scoreEvent.isGameScore = true;
                if(PlayerManager.instance.players[onlineIndex].isLocal) {
                    scoreEvent.Send();
                }

                BG_BuyTrophy buyTrophyEvent = BG_BuyTrophy.Create();
                buyTrophyEvent.onlineIndex = onlineIndex;
                buyTrophyEvent.tileIndex = tileIndex;
                if(PlayerManager.instance.players[onlineIndex].isLocal) {
                    buyTrophyEvent.Send();
                }
                break;
            case DialogType.BUY_PIZZA:    
                DisplayDialog(1);             
                BG_ScoreChange scoreEvent2 = BG_ScoreChange.Create();
                scoreEvent2.scoreDelta = -pizzaCost;
                scoreEvent2.onlineIndex = onlineIndex;
                scoreEvent2.isGameScore = true;
                if(PlayerManager.instance.players[onlineIndex].isLocal) {
                    scoreEvent2.Send();
                }

                BG_BuyPizza buyPizzaEvent = BG_BuyPizza.Create();
                buyPizzaEvent.onlineIndex = onlineIndex;
                buyPizzaEvent.tileIndex = tileIndex;

                // Picks the next pizza tile from every tile key except the current one, unless it
                // is the only key, then shuffles and takes the first; e.g. keys 3, 8 and 12 from
                // tile 8 leave 3 and 12.
                List<int> tileIndices = new List<int>(GamesManager.instance.boardGameTileItems.Keys);

                for(int i = 0; i < tileIndices.Count; i++) {
                    if(tileIndices[i] == tileIndex && tileIndices.Count > 1) {
                        tileIndices.RemoveAt(i);
                    }
                }

                // Seeded from the clock, so the pick is not reproducible; other machines get it
                // through the event.
                tileIndices.Shuffle(new System.Random(DateTime.Now.Millisecond));
                int count = GamesManager.instance.boardGameTileItems.Keys.Count;
                int nextIndex = tileIndices[0];

                buyPizzaEvent.nextTileIndex = nextIndex;
                if(PlayerManager.instance.players[onlineIndex].isLocal) {
                    buyPizzaEvent.Send();
                }
                break;
            case DialogType.WILLY_PIZZA:
                DisplayDialog(0);
                BG_GetTrophy buyTrophyEvent2 = BG_GetTrophy.Create();
                buyTrophyEvent2.onlineIndex = onlineIndex;
                if(PlayerManager.instance.players[onlineIndex].isLocal) {
                    buyTrophyEvent2.Send();
                }
                break;
            case DialogType.BATTLE_GAME:
                GamesManager.instance.boardGamePlayingBattleGame = true;
                break;
            case DialogType.SHOP:
                if(selectionIndex != refuseIndex) {                    
                    BG_BuyItem bgBuyItem = BG_BuyItem.Create();
                    bgBuyItem.onlineIndex = onlineIndex;
                    bgBuyItem.itemCost = GetItemCost(selectionIndex);
                    bgBuyItem.itemId = GetItemIndex(selectionIndex);
                    bgBuyItem.Send();
                }
                break;
        }
    }

    /// <summary>
    /// Maps Validate codes to panels: for BUY_PIZZA and BUY_TROPHY code 0 shows panel 3, code 1
    /// panel 2 and code 2 panel 5; for WILLY_PIZZA code 0 shows panel 1.
    /// </summary>
    public void Fail(int onlineIndex, int failureCode) {
        switch(dType) {
            case DialogType.BUY_PIZZA:
                if(failureCode == 0) {
                    DisplayDialog(3);
                } else if(failureCode == 1) {
                    DisplayDialog(2);
                }else if(failureCode == 2) {
                    DisplayDialog(5);
                }
                break;
            case DialogType.BUY_TROPHY:
                if(failureCode == 0) {
                    DisplayDialog(3);
                } else if(failureCode == 1) {
                    DisplayDialog(2);
                } else if(failureCode == 2) {
                    DisplayDialog(5);
                }
                break;
            case DialogType.WILLY_PIZZA:
                if(failureCode == 0) {
                    DisplayDialog(1);
                }        
                break;
            case DialogType.SHOP:
                break;
        }
    }

    public void Refuse(int onlineIndex) {
        switch(dType) {
            case DialogType.BUY_PIZZA:
                DisplayDialog(4);
                break;
            case DialogType.WILLY_PIZZA:                
                break;
            case DialogType.BATTLE_GAME:
                break;
            case DialogType.SHOP:
                break;
            case DialogType.BUY_TROPHY:
                DisplayDialog(4);
                break;
        }
    }

    /// <summary>
    /// Picks a selection for a computer-controlled player before Process runs.
    /// </summary>
    public void RunAI(int onlineIndex) {
        switch(dType) {
            case DialogType.BUY_PIZZA:
                selectionIndex = 1;
                break;
            case DialogType.WILLY_PIZZA:

                break;
            case DialogType.BATTLE_GAME:

                break;
            case DialogType.SHOP:
                // Starts at choice 4 and switches to the first slot whose rolled item is id 0 and
                // affordable.
                selectionIndex = 4;
                for(int i = 0; i < (choices.Count - 1); i++) {
                    if(GetItemID(i) == 0 && PlayerCanAffordItem(onlineIndex, i)) {
                        selectionIndex = i;
                        break;
                    }
                }
                break;
            case DialogType.BUY_TROPHY:
                selectionIndex = 1;
                break;
        }
    }

    /// <summary>
    /// Entry point once a choice is made: refuse, or validate, then Confirm on -1 and Fail with the
    /// code otherwise.
    /// </summary>
    public void Process(int onlineIndex) {
        DLog.Log("TileDialog::Process(" + onlineIndex + ") - type: " + dType);
        if(autoProcess) {
            int result = Validate(onlineIndex);
            DLog.Log("result: " + result);
            if(result == -1) {
                Confirm(onlineIndex);
            } else {
                Fail(onlineIndex, result);
            }
        }else {
            if(selectionIndex == refuseIndex) {
                Refuse(onlineIndex);
            }else {
                int result = Validate(onlineIndex);
                if(result == -1) {
                    Confirm(onlineIndex);
                } else {
                    Fail(onlineIndex, result);
                }
            }
        }
    }
}
