/*
 * Runs one player's customization panel on the character setup screen. Each frame it reads that
 * player's input through throttled helpers and moves a cursor over seven rows: name, color, three
 * hats, ready and loot box. Edits go into the PlayerManager player record and the spawned
 * character model, and the row labels are redrawn. Every change is reported to the active setup
 * manager, CharacterSetupGame or OnlineCharacterSetup, matched by exact runtime type. Joined and
 * Unjoin switch between the join prompt and editing, and color pickers skip indices other players
 * hold.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Bolt;
using Random = UnityEngine.Random;

public class PlayerSetupUI : MonoBehaviour
{
    /// <summary>
    /// Name entry widget; while its isActive is true, name editing captures input and cursor
    /// navigation is suspended.
    /// </summary>
    public TextInput playerName;

    public TextMeshProUGUI color;
    public TextMeshProUGUI head0;
    public TextMeshProUGUI head1;
    public TextMeshProUGUI head2;
    
    public TextMeshProUGUI join;
    public ReadyText ready;
    /// <summary>
    /// Slot index into PlayerManager.instance.players; every record read or written by this panel
    /// uses it.
    /// </summary>
    public int onlineIndex;
    /// <summary>
    /// Index passed to ControllerInput and the name widget to pick which local device drives this
    /// panel; Joined treats -1 as no local device when online.
    /// </summary>
    public int localIndex;
    /// <summary>
    /// Index into PlayerManager.instance.colors; every picker wraps it with Mathf.Repeat so it
    /// stays within 0..colors.Count-1.
    /// </summary>
    public int playerColor;
    public bool joined;
    /// <summary>
    /// Three costume indices, one per hat row, kept in step with the player record's playerCostume
    /// by ChangeHead, UpdateHead and Joined.
    /// </summary>
    public List<int> playerHat = new List<int> {0, 0, 0};

    /// <summary>
    /// Cursor row: 0 name, 1 color, 2 to 4 hats, 5 ready, 6 loot box; HandleIndexChange wraps it
    /// and Joined may start it at 2.
    /// </summary>
    private int menuItem;
    /// <summary>
    /// Countdown in seconds, lowered in Update and reset by any accepted button or stick input, so
    /// at most one input is taken per delay window.
    /// </summary>
    public float inputDelay;
    /// <summary>
    /// Value inputDelay is reset to after an accepted input; Update also sets it to 0.2 each frame.
    /// </summary>
    private float inputDelayTime = 0.2f;
    /// <summary>
    /// When true, Update stops after ticking inputDelay, so the panel neither reads input nor
    /// refreshes its labels; Setup sets it for panels this client does not own.
    /// </summary>
    public bool disabled;
    public TextMeshProUGUI loot;
    public Color lootColor;
    public Color lootUnselectedColor;
    public bool isOwner = true;
    public Color unselectedColor = new Color(0.2f, 0.2f, 0.2f);
    public float hueSpeed = 1.0f;
    /// <summary>
    /// Running hue for the loot label; only its fractional part is used, so it can grow without
    /// bound.
    /// </summary>
    private float hue;

    public int changeHatIndex;

    /// <summary>
    /// Copies the panel's name, chosen color and join state into the player record; a slot nobody
    /// joined is flagged as AI.
    /// </summary>
    public void Apply()
    {
        PlayerManager.instance.players[onlineIndex].playerName = playerName.GetRawString();
        PlayerManager.instance.players[onlineIndex].playerColor = PlayerManager.instance.colors[playerColor].color;
        PlayerManager.instance.players[onlineIndex].isAI = !joined;

    }

    /// <summary>
    /// Runs the panel's state machine once per frame. The loot label colors, the popup check and
    /// the input timer come first. The menu row then handles input, and the labels are repainted
    /// last. Because GetAxis and GetButton reset inputDelay when they accept input, only the first
    /// accepted input in a frame counts. Example: a left flick on the color row sets inputDelay to
    /// 0.2, so HandleIndexChange and the B check in the same frame read nothing.
    /// </summary>
    public void Update()
    {
        // Lootbox Text
        hue += Time.deltaTime * hueSpeed;
        // Computed before any early return, so the loot text keeps cycling colors even while a
        // popup is open or the panel is disabled.
        lootUnselectedColor = Color.HSVToRGB(hue % 1, 1, 1);
        loot.text = "Open Loot Box (" + ProgressionManager.instance.GetCurrentLootboxes() + ")";

        // Returns before inputDelay is lowered, so the input timer is frozen while the game select
        // popup is shown.
        if (GameSelectPopup.instance != null && GameSelectPopup.instance.gameObject.activeSelf)
        {
            return;
        }

        inputDelayTime = 0.2f;

        inputDelay -= Time.deltaTime;

        // Remote-owned panels stop here each frame, so their labels are only changed by the
        // methods below, not by this refresh.
        if (disabled)
        {
            return;
        }


        // Before joining, A joins and B asks the setup game to go back; the return skips all label
        // refresh for an unjoined panel.
        if (!joined)
        {
            if (GetButton("A"))
            {
                Joined();
            }

            if (GetButton("B"))
            {
                BackMenu();
            }

            return;
        }

        // Name row: while the name field is being edited, only the close keys are read; otherwise
        // the stick moves the cursor and B leaves. B leaves only offline, since Unjoin is not
        // offered online on any row that checks it.
        if (menuItem == 0)
        {
            // Player name
            if (ControllerInput.HasKeyboard(localIndex))
            {
                // Keyboard
                if (playerName.isActive)
                {
                    // With a keyboard, only Return closes the field, so typed letters such as
                    // those bound to A or B are not taken as menu input.
                    if (Input.GetKeyDown(KeyCode.Return))
                    {
                        playerName.isActive = false;
                    }
                }
                else
                {
                    HandleIndexChange();
                    if (GetButton("B") && !GamesManager.instance.online)
                    {
                        Unjoin();
                    }
                }
            }
            else
            {
                // On a pad, A or B closes editing. GetButton resets inputDelay to 0.2, which is
                // above the 0.18 A threshold, so the Activate check further down cannot reopen the
                // field in the same frame.
                if (playerName.isActive)
                {
                    if (GetButton("B") || GetButton("A"))
                    {
                        playerName.isActive = false;
                    }
                }
                else
                {
                    HandleIndexChange();
                    if (GetButton("B") && !GamesManager.instance.online)
                    {
                        Unjoin();
                    }
                }
            }
        }
        else if (menuItem == 1)
        {
            // Color
            float axis = GetAxis("Left Stick X");
            // Stick left (-0.75 or less) steps the color index down and stick right steps it up;
            // ChangeColor skips colors taken by other humans.
            if (axis <= -0.75f)
            {
                ChangeColor(true);
                UpdateColor();
                AudioManager.instance.PlayUIRollover(Camera.main.transform, 0.5f);
            }
            else if (axis >= 0.75f)
            {
                AudioManager.instance.PlayUIRollover(Camera.main.transform, 0.5f);
                ChangeColor(false);
                UpdateColor();
            }

            HandleIndexChange();
            if (GetButton("B") && !GamesManager.instance.online)
            {
                Unjoin();
            }
        }
        else if (menuItem == 2)
        {
            // Head 0
            float axis = GetAxis("Left Stick X");
            if (axis <= -0.75f)
            {
                ChangeHead(true, 0);
                AudioManager.instance.PlayUIRollover(Camera.main.transform, 0.5f);
                UpdateColor();
            }
            else if (axis >= 0.75f)
            {
                ChangeHead(false, 0);
                AudioManager.instance.PlayUIRollover(Camera.main.transform, 0.5f);
                UpdateColor();
            }

            // Vertical navigation is allowed only when all three hats are unlocked. A player on a
            // locked hat must scroll that row to an unlocked one before moving, while B still
            // works.
            if (PlayerManager.instance.isHatUnlocked(playerHat[0]) &&
                PlayerManager.instance.isHatUnlocked(playerHat[1]) &&
                PlayerManager.instance.isHatUnlocked(playerHat[2]))
            {
                HandleIndexChange();
            }
            if (GetButton("B") && !GamesManager.instance.online)
            {
                Unjoin();
            }
        }
        else if (menuItem == 3)
        {
            // Head 1
            float axis = GetAxis("Left Stick X");
            if (axis <= -0.75f)
            {
                ChangeHead(true, 1);
                AudioManager.instance.PlayUIRollover(Camera.main.transform, 0.5f);
                UpdateColor();
            }
            else if (axis >= 0.75f)
            {
                ChangeHead(false, 1);
                AudioManager.instance.PlayUIRollover(Camera.main.transform, 0.5f);
                UpdateColor();
            }

            if (PlayerManager.instance.isHatUnlocked(playerHat[0]) &&
                PlayerManager.instance.isHatUnlocked(playerHat[1]) &&
                PlayerManager.instance.isHatUnlocked(playerHat[2]))
            {
                HandleIndexChange();
            }
            if (GetButton("B") && !GamesManager.instance.online)
            {
                Unjoin();
            }
        }
        else if (menuItem == 4)
        {
            // Head 2
            float axis = GetAxis("Left Stick X");
            if (axis <= -0.75f)
            {
                ChangeHead(true, 2);
                AudioManager.instance.PlayUIRollover(Camera.main.transform, 0.5f);
                UpdateColor();
            }
            else if (axis >= 0.75f)
            {
                ChangeHead(false, 2);
                AudioManager.instance.PlayUIRollover(Camera.main.transform, 0.5f);
                UpdateColor();
            }

            if (PlayerManager.instance.isHatUnlocked(playerHat[0]) &&
                PlayerManager.instance.isHatUnlocked(playerHat[1]) &&
                PlayerManager.instance.isHatUnlocked(playerHat[2]))
            {
                HandleIndexChange();
            }

            if (GetButton("B") && !GamesManager.instance.online)
            {
                Unjoin();
            }
        }
        else if (menuItem == 5)
        {
            // Ready
            if (!ProgressionManager.instance.openingLootBox)
                GameRulesController.instance.ShowRules();
            // Ready row: while not ready, A readies only if every hat is unlocked. It then saves
            // this slot's name through SaveManager and tells the active setup game. Exact type
            // comparison means a subclass of either manager type is not notified.
            if (!ready.isReady)
            {
                HandleIndexChange();
                if (GetButton("B") && !GamesManager.instance.online)
                {
                    Unjoin();
                }

                if (GetButton("A"))
                {
                    if (PlayerManager.instance.isHatUnlocked(playerHat[0]) &&
                        PlayerManager.instance.isHatUnlocked(playerHat[1]) &&
                        PlayerManager.instance.isHatUnlocked(playerHat[2]))
                    {
                        ready.isReady = true;
                        string name = playerName.GetRawString();
                        SaveManager.instance.SavePlayer(onlineIndex, localIndex, name);
                        SaveManager.instance.Save();
                        if (GameManagerBase.instance.GetType() == typeof(OnlineCharacterSetup))
                        {
                            ((OnlineCharacterSetup)GameManagerBase.instance).Ready(onlineIndex);
                        }
                        else if (GameManagerBase.instance.GetType() == typeof(CharacterSetupGame))
                        {
                            // In the local setup game the name is also written into the networked
                            // state's playerData for this slot before Ready is called.
                            PlayerManager.instance.networkData.state.playerData[onlineIndex].playerName = name;
                            ((CharacterSetupGame)GameManagerBase.instance).Ready(onlineIndex);
                        }
                    }
                }
            }
            else
            {
                // Once ready, only B is read. It clears the ready flag and tells the setup game,
                // and this works online too, unlike Unjoin.
                if (GetButton("B"))
                {
                    ready.isReady = false;
                    if (GameManagerBase.instance.GetType() == typeof(OnlineCharacterSetup))
                    {
                        ((OnlineCharacterSetup)GameManagerBase.instance).Unready(onlineIndex);
                    }
                    else if (GameManagerBase.instance.GetType() == typeof(CharacterSetupGame))
                    {
                        ((CharacterSetupGame)GameManagerBase.instance).Unready(onlineIndex);
                    }
                    DLog.Log("UnReady");
                }
            }
        }
        else if (menuItem == 6)
        {
            // Lootbox
            if (!TransitionManager.instance.isLoadingLevel)
            {
                HandleIndexChange();
                if (GetButton("A"))
                {
                    // The cursor moves to the ready row before the box opens. If this was the last
                    // box, the loot row is hidden, which matches HandleIndexChange's wrap falling
                    // back to six rows.
                    menuItem = 5;
                    ProgressionManager.instance.OpenLootBox();
                    if (ProgressionManager.instance.GetCurrentLootboxes() == 0)
                    {
                        loot.gameObject.SetActive(false);
                    }
                }
            }
        }

        // Colors
        if (menuItem == 1)
        {
            // The selected color row is drawn white with arrows around the color name; otherwise
            // it is dimmed with no arrows.
            color.GetComponent<TextMeshProUGUI>().color = Color.white;
            color.GetComponent<TextMeshProUGUI>().text = "< " + PlayerManager.instance.colors[playerColor].name + " >";
        }
        else
        {
            color.GetComponent<TextMeshProUGUI>().color = unselectedColor;
            color.GetComponent<TextMeshProUGUI>().text = string.Empty + PlayerManager.instance.colors[playerColor].name + string.Empty;
        }

        // Ready
        if (menuItem == 5)
        {
            // The ready widget is told whether the cursor is on it, every frame, so its highlight
            // follows the cursor.
            ready.isActive = true;
        }
        else
        {
            ready.isActive = false;
        }

        // Heads
        head0.text = PlayerManager.instance.costumes[PlayerManager.instance.players[onlineIndex].playerCostume[0]].name
                     + " <sprite=11>";
        head1.text = PlayerManager.instance.costumes[PlayerManager.instance.players[onlineIndex].playerCostume[1]].name
                     + " <sprite=11>";
        head2.text = PlayerManager.instance.costumes[PlayerManager.instance.players[onlineIndex].playerCostume[2]].name
            + " <sprite=11>";

        // Head 0
        if (menuItem == 2)
        {
            // Selected hat row: the label is white with outer arrows, but the hat name inside
            // takes a TextMeshPro color tag built from col. For an unlocked hat that tag is white.
            // For a locked hat it is the dimmed color, and the sprite tag is appended, so a locked
            // choice looks greyed even when selected.
            head0.GetComponent<TextMeshProUGUI>().color = Color.white;
            string col = "#FFFFFF";
            string locked = string.Empty;
            if (!PlayerManager.instance.isHatUnlocked(playerHat[0]))
            {
                col = ColorTypeConverter.ToRGBHex(unselectedColor);
                locked = "<sprite=11>";
            }
            head0.GetComponent<TextMeshProUGUI>().text = "< <" + col + ">" + PlayerManager.instance.costumes[playerHat[0]].name + "</color> " + locked + ">";
        }
        else
        {
            // Unselected hat row: the whole label and the hat name are dimmed; a locked hat still
            // gets the sprite tag.
            head0.GetComponent<TextMeshProUGUI>().color = unselectedColor;
            string col = ColorTypeConverter.ToRGBHex(unselectedColor);
            string locked = string.Empty;
            if (!PlayerManager.instance.isHatUnlocked(playerHat[0]))
            {
                locked = "<sprite=11>";
            }
            head0.GetComponent<TextMeshProUGUI>().text = "<" + col + ">" + PlayerManager.instance.costumes[playerHat[0]].name + "</color> " + locked + string.Empty;
        }

        // Head 1
        if (menuItem == 3)
        {
            head1.GetComponent<TextMeshProUGUI>().color = Color.white;
            string col = "#FFFFFF";
            string locked = string.Empty;
            if (!PlayerManager.instance.isHatUnlocked(playerHat[1]))
            {
                col = ColorTypeConverter.ToRGBHex(unselectedColor);
                locked = "<sprite=11>";
            }
            head1.GetComponent<TextMeshProUGUI>().text = "< <" + col + ">" + PlayerManager.instance.costumes[playerHat[1]].name + "</color> " + locked + ">";
        }
        else
        {
            head1.GetComponent<TextMeshProUGUI>().color = unselectedColor;
            string col = ColorTypeConverter.ToRGBHex(unselectedColor);
            string locked = string.Empty;
            if (!PlayerManager.instance.isHatUnlocked(playerHat[1]))
            {
                locked = "<sprite=11>";
            }
            head1.GetComponent<TextMeshProUGUI>().text = "<" + col + ">" + PlayerManager.instance.costumes[playerHat[1]].name + "</color> " + locked + string.Empty;
        }

        // Head 2
        if (menuItem == 4)
        {
            head2.GetComponent<TextMeshProUGUI>().color = Color.white;
            string col = "#FFFFFF";
            string locked = string.Empty;
            if (!PlayerManager.instance.isHatUnlocked(playerHat[2]))
            {
                col = ColorTypeConverter.ToRGBHex(unselectedColor);
                locked = "<sprite=11>";
            }
            head2.GetComponent<TextMeshProUGUI>().text = "< <" + col + ">" + PlayerManager.instance.costumes[playerHat[2]].name + "</color> " + locked + ">";
            
        }
        else
        {
            head2.GetComponent<TextMeshProUGUI>().color = unselectedColor;
            string col = ColorTypeConverter.ToRGBHex(unselectedColor);
            string locked = string.Empty;
            if (!PlayerManager.instance.isHatUnlocked(playerHat[2]))
            {
                locked = "<sprite=11>";
            }
            head2.GetComponent<TextMeshProUGUI>().text = "<" + col + ">" + PlayerManager.instance.costumes[playerHat[2]].name + "</color> " + locked + string.Empty;
        }

        // Loot box
        if (menuItem == 6)
        {
            // Selected loot row uses the fixed lootColor; otherwise it shows the hue-cycling color
            // computed at the top of Update.
            loot.GetComponent<TextMeshProUGUI>().color = lootColor;
        }
        else
        {
            loot.GetComponent<TextMeshProUGUI>().color = lootUnselectedColor;
        }

        // Name
        if (menuItem == 0)
        {
            // isOver marks the name field as hovered. On this row, A starts editing only when the
            // field is not already active and no other input was accepted this frame.
            playerName.isOver = true;

            if (!playerName.isActive)
            {
                if (GetButton("A"))
                {
                    playerName.Activate();
                }
            }
        }
        else
        {
            playerName.isOver = false;
        }

        // A ready player's editing widgets are hidden and shown again when they unready. The loot
        // row appears only for the first local slot while loot boxes remain. In single player that
        // is online slot 0; online it is the slot that maps to local index 0. A count of zero
        // leaves the loot row's state as it is.
        if (joined)
        {
            if (ready.isReady)
            {
                playerName.gameObject.SetActive(false);
                color.gameObject.SetActive(false);
                head0.gameObject.SetActive(false);
                head1.gameObject.SetActive(false);
                head2.gameObject.SetActive(false);
                loot.gameObject.SetActive(false);
            }
            else
            {
                playerName.gameObject.SetActive(true);
                color.gameObject.SetActive(true);
                head0.gameObject.SetActive(true);
                head1.gameObject.SetActive(true);
                head2.gameObject.SetActive(true);

                if (NetworkManager.instance.isSinglePlayer)
                {
                    if (onlineIndex == 0)
                    {
                        if (ProgressionManager.instance.GetCurrentLootboxes() > 0)
                        {
                            loot.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        loot.gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (PlayerManager.instance.GetLocalFromOnline(onlineIndex) == 0)
                    {
                        if (ProgressionManager.instance.GetCurrentLootboxes() > 0)
                        {
                            loot.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        loot.gameObject.SetActive(false);
                    }
        }
            }
        }
    }

    /// <summary>
    /// Passes the back request to the local setup game; under any other game manager, B on the join
    /// prompt does nothing.
    /// </summary>
    public void BackMenu()
    {
        if (GameManagerBase.instance.GetType() == typeof(CharacterSetupGame))
        {
            ((CharacterSetupGame)GameManagerBase.instance).BackMenu();
        }
    }

    /// <summary>
    /// Moves the cursor one row per accepted stick tilt: up (0.75 or more) goes to the previous row
    /// and down goes to the next. The result wraps with Mathf.Repeat over 7 rows when local index 0
    /// has loot boxes, else over 6. Example: row 0 plus up gives -1, and Repeat(-1, 6) = 5, the
    /// ready row. Row 5 plus down with no boxes gives 6, which wraps to 0.
    /// </summary>
    private void HandleIndexChange()
    {
        float axis = GetAxis("Left Stick Y");
        if (axis >= 0.75f)
        {
            menuItem--;
            AudioManager.instance.PlayUIRollover(Camera.main.transform, 0.5f);
        }
        else if (axis <= -0.75f)
        {
            menuItem++;
            AudioManager.instance.PlayUIRollover(Camera.main.transform, 0.5f);
        }

        if (ProgressionManager.instance.GetCurrentLootboxes() > 0 && localIndex == 0)
        {
            // Applied every call, even with no stick input. If the last loot box is used while the
            // cursor sits on row 6, the cursor folds back to row 0.
            menuItem = (int)Mathf.Repeat(menuItem, 7);
        }
        else
        {
            menuItem = (int)Mathf.Repeat(menuItem, 6);
        }
    }


    [ContextMenu("Next Hat")]
    public void NextHeadEditor()
    {
        ChangeHead(true, 0);

    }

    [ContextMenu("Next Color")]
    public void NextColorEditor()
    {
        ChangeColor(true);
    }

    /// <summary>
    /// Steps one hat slot through the costume list: up means -1, otherwise +1, wrapping over
    /// costumes.Count. Example with N costumes: index 0 stepped up gives -1, which wraps to N-1.
    /// Locked hats can still be chosen here; the unlock check only gates navigation and readying.
    /// </summary>
    private void ChangeHead(bool up, int hatIndex = 0)
    {
        int mod = (up) ? -1 : 1;
        playerHat[hatIndex] += mod;
        playerHat[hatIndex] = (int)Mathf.Repeat(playerHat[hatIndex], PlayerManager.instance.costumes.Count);

        DLog.Log("Changing head for onlineIndex: " + PlayerManager.instance.localToOnline[localIndex] + " :Hat index: " + hatIndex);
        // Writes the costume into the player record, then onto the character model. The model's
        // characterColor is reapplied from the panel's color, and the setup game is notified.
        PlayerManager.instance.players[onlineIndex].playerCostume[hatIndex] = playerHat[hatIndex];
        PlayerManager.instance.players[onlineIndex].player.GetComponent<NetworkedGooberController>().model
            .ChangeCostume(onlineIndex, playerHat[hatIndex], false, hatIndex);
        PlayerManager.instance.players[onlineIndex].player.GetComponent<NetworkedGooberController>().model
            .characterColor = PlayerManager.instance.colors[playerColor].color;

        if (GameManagerBase.instance.GetType() == typeof(OnlineCharacterSetup))
        {
            ((OnlineCharacterSetup)GameManagerBase.instance).CharacterChanged(onlineIndex);
        }
        else if (GameManagerBase.instance.GetType() == typeof(CharacterSetupGame))
        {
            ((CharacterSetupGame)GameManagerBase.instance).CharacterChanged(onlineIndex);
        }
    }

    /// <summary>
    /// Pushes all three hat choices into the player record and onto the character model in one go,
    /// then notifies the setup game. Joined and ChangeColorIfNotValidAgainstEveryone use it to
    /// resync the model with playerHat.
    /// </summary>
    public void UpdateHead()
    {
        Debug.Log("Changing head for onlineIndex: " + PlayerManager.instance.localToOnline[localIndex]);
        PlayerManager.instance.players[onlineIndex].playerCostume[0] = playerHat[0];
        PlayerManager.instance.players[onlineIndex].playerCostume[1] = playerHat[1];
        PlayerManager.instance.players[onlineIndex].playerCostume[2] = playerHat[2];
        PlayerManager.instance.players[onlineIndex].player.GetComponent<NetworkedGooberController>().model
            .ChangeCostume(onlineIndex, playerHat[0], false, 0);
        PlayerManager.instance.players[onlineIndex].player.GetComponent<NetworkedGooberController>().model
            .ChangeCostume(onlineIndex, playerHat[1], false, 1);
        PlayerManager.instance.players[onlineIndex].player.GetComponent<NetworkedGooberController>().model
            .ChangeCostume(onlineIndex, playerHat[2], false, 2);

        if (GameManagerBase.instance.GetType() == typeof(OnlineCharacterSetup))
        {
            ((OnlineCharacterSetup)GameManagerBase.instance).CharacterChanged(onlineIndex);
        }
        else if (GameManagerBase.instance.GetType() == typeof(CharacterSetupGame))
        {
            ((CharacterSetupGame)GameManagerBase.instance).CharacterChanged(onlineIndex);
        }
    }

    /// <summary>
    /// Takes one step in the requested direction. It keeps stepping the same way while any other
    /// slot that is enabled, human and spawned holds the candidate index. Example with 8 colors:
    /// index 7 stepped right wraps to 0. If slot 1 holds 0 the search moves to 1, and if that is
    /// free it stops there. AI, disabled and unspawned slots never block a color.
    /// </summary>
    private void ChangeColor(bool up)
    {
        int mod = (up) ? -1 : 1;
        playerColor += mod;
        playerColor = (int) Mathf.Repeat(playerColor, PlayerManager.instance.colors.Count);
        bool valid = true;
        do
        {
            valid = true;
            for (int i = 0; i < PlayerManager.instance.totalPlayers; i++)
            {
                if (i != onlineIndex)
                {
                    if (PlayerManager.instance.players[i].isEnabled &&
                        !PlayerManager.instance.players[i].isAI &&
                        PlayerManager.instance.players[i].player != null)
                    {
                        if (playerColor == PlayerManager.instance.players[i].PlayerColorIndex)
                        {
                            valid = false;
                        }
                    }
                }

            }

            if (!valid)
            {
                playerColor += mod;
                playerColor = (int)Mathf.Repeat(playerColor, PlayerManager.instance.colors.Count);
            }
            
        } while (!valid);

        // Writes both the index and the actual Color from PlayerManager.colors, then notifies the
        // setup game of the change.
        PlayerManager.instance.players[onlineIndex].PlayerColorIndex = playerColor;
        PlayerManager.instance.players[onlineIndex].playerColor = PlayerManager.instance.colors[playerColor].color;
        if (GameManagerBase.instance.GetType() == typeof(OnlineCharacterSetup))
        {
            ((OnlineCharacterSetup)GameManagerBase.instance).CharacterChanged(onlineIndex);
        }
        else if (GameManagerBase.instance.GetType() == typeof(CharacterSetupGame))
        {
            ((CharacterSetupGame)GameManagerBase.instance).CharacterChanged(onlineIndex);
        }
    }

    /// <summary>
    /// Rewrites the player record from the panel's current playerColor, both index and Color, and
    /// notifies the setup game. Callers use it after any step that changed only the index.
    /// </summary>
    public void UpdateColor()
    {
        PlayerManager.instance.players[onlineIndex].PlayerColorIndex = playerColor;
        PlayerManager.instance.players[onlineIndex].playerColor = PlayerManager.instance.colors[playerColor].color;
        if (GameManagerBase.instance.GetType() == typeof(OnlineCharacterSetup))
        {
            ((OnlineCharacterSetup)GameManagerBase.instance).CharacterChanged(onlineIndex);
        }
        else if (GameManagerBase.instance.GetType() == typeof(CharacterSetupGame))
        {
            ((CharacterSetupGame)GameManagerBase.instance).CharacterChanged(onlineIndex);
        }
    }


    /// <summary>
    /// Keeps the current color if no other enabled, human, spawned slot holds it; otherwise it
    /// steps forward by one until a free index is found. The parameter hides the onlineIndex field,
    /// so the slot skipped and the record written are the argument's, while the candidate is this
    /// panel's playerColor. It stores only PlayerColorIndex, not the Color value, which is why
    /// callers follow it with UpdateColor.
    /// </summary>
    public void ChangeColorIfNotValid(int onlineIndex)
    {
        bool up = false;
        // up is fixed at false, so mod is +1 and the search always moves to higher indices,
        // wrapping at colors.Count.
        int mod = (up) ? -1 : 1;

        playerColor = (int) Mathf.Repeat(playerColor, PlayerManager.instance.colors.Count);
        bool valid = true;
        do
        {
            valid = true;
            for (int i = 0; i < PlayerManager.instance.totalPlayers; i++)
            {
                if (i != onlineIndex)
                {
                    if (PlayerManager.instance.players[i].isEnabled &&
                        !PlayerManager.instance.players[i].isAI &&
                        PlayerManager.instance.players[i].player != null)
                    {
                        if (playerColor == PlayerManager.instance.players[i].PlayerColorIndex)
                        {
                            valid = false;
                        }
                    }
                }

            }

            if (!valid)
            {
                playerColor += mod;
                playerColor = (int)Mathf.Repeat(playerColor, PlayerManager.instance.colors.Count);
            }
            
        } while (!valid);

        PlayerManager.instance.players[onlineIndex].PlayerColorIndex = playerColor;
        if (GameManagerBase.instance.GetType() == typeof(OnlineCharacterSetup))
        {
            ((OnlineCharacterSetup)GameManagerBase.instance).CharacterChanged(onlineIndex);
        }
        else if (GameManagerBase.instance.GetType() == typeof(CharacterSetupGame))
        {
            ((CharacterSetupGame)GameManagerBase.instance).CharacterChanged(onlineIndex);
        }

    }

    /// <summary>
    /// After a human settles on a color, each of the slots 0 to 3 that is AI or disabled and shares
    /// that color index has its own panel re-pick, found through the CharacterSetupGame panel list.
    /// The human keeps the color and the AI moves. Under any other manager type nothing happens.
    /// </summary>
    public void ChangeColorForDisabledOrAI(int onlineIndex)
    {
        for (int i = 0; i < 4; i++)
        {
            if (PlayerManager.instance.players[i].isAI || !PlayerManager.instance.players[i].isEnabled)
            {
                if (PlayerManager.instance.players[i].PlayerColorIndex == PlayerManager.instance.players[onlineIndex].PlayerColorIndex)
                {
                    if (GameManagerBase.instance.GetType() == typeof(CharacterSetupGame))
                    {
                        ((CharacterSetupGame) GameManagerBase.instance).uis[i].ChangeColorIfNotValidAgainstEveryone();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same as the method above, but a slot also counts when it has no spawned player. Locally,
    /// each such slot with the same color re-picks. Online, only the server re-picks, and only for
    /// slots whose player object exists.
    /// </summary>
    public void ChangeColorForDisabledOrAIOrMissingPlayer(int onlineIndex)
    {
        for (int i = 0; i < 4; i++)
        {
            DLog.Log($"i: {i} isEnabled: {PlayerManager.instance.players[i].isEnabled} isAI: {PlayerManager.instance.players[i].isAI} player: {PlayerManager.instance.players[i].player == null}");
            if (PlayerManager.instance.players[i].isAI || !PlayerManager.instance.players[i].isEnabled || PlayerManager.instance.players[i].player == null)
            {
                // Player is AI, disabled or gone
                if (PlayerManager.instance.players[i].PlayerColorIndex == PlayerManager.instance.players[onlineIndex].PlayerColorIndex)
                {
                    if (GameManagerBase.instance.GetType() == typeof(CharacterSetupGame))
                    {
                        ((CharacterSetupGame) GameManagerBase.instance).uis[i].ChangeColorIfNotValidAgainstEveryone();
                    }

                    if (BoltNetwork.isServer && GameManagerBase.instance.GetType() == typeof(OnlineCharacterSetup))
                    {
                        if (PlayerManager.instance.players[i].player != null)
                        {
                            ((OnlineCharacterSetup) GameManagerBase.instance).uis[i]
                                .ChangeColorIfNotValidAgainstEveryone();
                        }
                    }
                }
            }
        }
    }
        

    /// <summary>
    /// Re-picks this panel's color against all four slots except its own, whatever their enabled,
    /// AI or spawn state. It starts at the current index and steps +1 until no other slot holds it.
    /// Unlike ChangeColorIfNotValid, even an AI color blocks here.
    /// </summary>
    public void ChangeColorIfNotValidAgainstEveryone()
    {
        bool up = false;
        int mod = (up) ? -1 : 1;

        playerColor = (int) Mathf.Repeat(playerColor, PlayerManager.instance.colors.Count);
        bool valid = true;
        do
        {
            valid = true;
            for (int i = 0; i < 4; i++)
            {
                if (i != onlineIndex)
                {
                    if (playerColor == PlayerManager.instance.players[i].PlayerColorIndex)
                    {
                        valid = false;
                    }
                }

            }

            if (!valid)
            {
                playerColor += mod;
                playerColor = (int)Mathf.Repeat(playerColor, PlayerManager.instance.colors.Count);
            }
            
        } while (!valid);

        PlayerManager.instance.players[onlineIndex].PlayerColorIndex = playerColor;
        if (GameManagerBase.instance.GetType() == typeof(OnlineCharacterSetup))
        {
            ((OnlineCharacterSetup)GameManagerBase.instance).CharacterChanged(onlineIndex);
        }
        else if (GameManagerBase.instance.GetType() == typeof(CharacterSetupGame))
        {
            ((CharacterSetupGame)GameManagerBase.instance).CharacterChanged(onlineIndex);
        }

        // After the index is fixed, the hats and color are pushed onto this slot's model. The
        // player record then holds the Color value as well as the index.
        UpdateHead();
        UpdateColor();

    }



    /// <summary>
    /// Reports a press of the button on this panel's local device, or false while a loot box is
    /// opening or its close delay is running. Any accepted press resets inputDelay to 0.2. A is
    /// accepted once inputDelay drops to 0.18 or less, so about 0.02 s after another input, and
    /// plays the click sound. Other buttons wait until the delay reaches zero.
    /// </summary>
    private bool GetButton(string buttonName)
    {
        if (ProgressionManager.instance.openingLootBox ||
            ProgressionManager.instance.closeLootBoxInputDelay > 0)
        {
            return false;
        }

        if (buttonName == "A")
        {
            if (inputDelay > 0.18f)
            {
                return false;
            }
            if (ControllerInput.instance.GetButtonDown(buttonName, localIndex))
            {
                inputDelay = inputDelayTime;
                AudioManager.instance.PlayUIClick(Camera.main.transform);
                return true;
            }
            return false;
        }
        else
        {
            if (inputDelay > 0)
            {
                return false;
            }

            if (ControllerInput.instance.GetButtonDown(buttonName, localIndex))
            {
                inputDelay = inputDelayTime;
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Returns the axis value only when its size is at least 0.75, no quit menu is showing and
    /// inputDelay has run out. An accepted value restarts inputDelay, so holding the stick repeats
    /// one step every 0.2 s. Smaller tilts return 0 and do not touch the timer.
    /// </summary>
    private float GetAxis(string axisName)
    {
        if (QuitGameMenu.instance != null)
        {
            if (QuitGameMenu.on)
            {
                return 0;
            }
        }

        if (inputDelay > 0)
        {
            return 0;
        }

        if (Mathf.Abs(ControllerInput.instance.GetAxis(axisName, localIndex)) >= 0.75f)
        {
            inputDelay = inputDelayTime;
            return ControllerInput.instance.GetAxis(axisName, localIndex);
        }
        return 0;
    }

    /// <summary>
    /// Binds the panel to a slot and a local device and must run before Update or Joined, which
    /// index PlayerManager with these values. A non-owned panel is disabled and its join text stops
    /// cycling through input prompts. Only an owned panel sets up the name widget.
    /// </summary>
    public void Setup(int online, int local, bool isOwner = true)
    {
        this.isOwner = isOwner;
        if (!isOwner)
        {
            disabled = true;
        }
        onlineIndex = online;
        localIndex = local;
        if (isOwner)
        {
            playerName.Setup(online, local);
        }
        else
        {
            join.GetComponent<SetLocalizedText>().cycleInputs = false;
        }
        Debug.Log("PlayerSetupUI Done: " + online + " : " + local + " : " + isOwner);
    }

    /// <summary>
    /// Moves the panel into editing, loading this player's customization from save data or
    /// defaults. In single player the save is keyed by onlineIndex. Online it is keyed by the local
    /// index mapped from onlineIndex, and -1 skips loading altogether. The slot is then marked
    /// human, colors are deconflicted and, when online, the choice is sent out over Bolt.
    /// </summary>
    public void Joined(bool doSound = true)
    {
        joined = true;
        join.gameObject.SetActive(false);
        playerName.gameObject.SetActive(true);
        DLog.Log("Joined [" + onlineIndex + "] : isLocal: " + localIndex + " isOwner: " + isOwner);
        if (NetworkManager.instance.isSinglePlayer)
        {
            // With no saved name, all three hats reset to costume 0 in both the record and
            // playerHat. A random name is given only under CharacterSetupGame, and the color index
            // is left as it was.
            if (PlayerManager.instance.GetSavedCustomizationNameIsNull(onlineIndex))
            {
                DLog.Log("Player [" + onlineIndex + "] joined and has no customization savedata, loading defaults");

                if (GameManagerBase.instance != null)
                {
                    if (GameManagerBase.instance.GetType() == typeof(CharacterSetupGame))
                    {
                        playerName.text = playerName.ConvertString(PlayerManager.instance.GetRandomName());
                    }
                }
                PlayerManager.instance.players[onlineIndex].playerCostume[0] = 0;
                PlayerManager.instance.players[onlineIndex].playerCostume[1] = 0;
                PlayerManager.instance.players[onlineIndex].playerCostume[2] = 0;

                playerHat[0] = 0;
                playerHat[1] = 0;
                playerHat[2] = 0;
            }
            else
            {
                DLog.Log("Player [" + onlineIndex + "] joined and has customization savedata, loading it now");
                PlayerManager.instance.players[onlineIndex].playerName =
                    PlayerManager.instance.GetSavedCustomizationName(onlineIndex);
                playerName.text =
                    playerName.ConvertString(PlayerManager.instance.players[onlineIndex].playerName);
                PlayerManager.instance.players[onlineIndex].PlayerColorIndex =
                    PlayerManager.instance.GetSavedCustomizationColor(onlineIndex);
                PlayerManager.instance.players[onlineIndex].playerCostume[0] =
                    PlayerManager.instance.GetSavedCustomizationHat(onlineIndex, 0);
                PlayerManager.instance.players[onlineIndex].playerCostume[1] =
                    PlayerManager.instance.GetSavedCustomizationHat(onlineIndex, 1);
                PlayerManager.instance.players[onlineIndex].playerCostume[2] =
                    PlayerManager.instance.GetSavedCustomizationHat(onlineIndex, 2);

                playerHat[0] = PlayerManager.instance.players[onlineIndex].playerCostume[0];
                playerHat[1] = PlayerManager.instance.players[onlineIndex].playerCostume[1];
                playerHat[2] = PlayerManager.instance.players[onlineIndex].playerCostume[2];
                playerColor = PlayerManager.instance.players[onlineIndex].PlayerColorIndex;
            }
        }
        else
        {
            // -1 means this online slot has no local player, so neither saved nor default
            // customization is applied and the current panel values stay.
            int PlayerIndex = PlayerManager.instance.GetLocalFromOnline(onlineIndex);
            // A locally owned slot turns off replicateCustomizations on its player record before
            // its own choices are loaded.
            if (PlayerManager.instance.players[onlineIndex].isLocal)
            {
                PlayerManager.instance.players[onlineIndex].replicateCustomizations = false;
            }

            if (PlayerIndex != -1)
            {
                if (PlayerManager.instance.GetSavedCustomizationNameIsNull(PlayerIndex))
                {
                    DLog.Log("Player [" + PlayerIndex + ":" + onlineIndex +
                             "] joined and has no customization savedata, loading defaults for online");
                    if (GameManagerBase.instance != null)
                    {
                        if (GameManagerBase.instance.GetType() == typeof(CharacterSetupGame))
                        {
                            playerName.text = playerName.ConvertString(PlayerManager.instance.GetRandomName());
                        }
                    }
                    PlayerManager.instance.players[onlineIndex].playerCostume[0] = 0;
                    PlayerManager.instance.players[onlineIndex].playerCostume[1] = 0;
                    PlayerManager.instance.players[onlineIndex].playerCostume[2] = 0;

                    playerHat[0] = 0;
                    playerHat[1] = 0;
                    playerHat[2] = 0;
                }
                else
                {
                    DLog.Log("Player [" + PlayerIndex + ":" + onlineIndex +
                             "] joined and has customization savedata, loading it now for online");
                    if (PlayerIndex != -1)
                    {
                        PlayerManager.instance.players[onlineIndex].playerName =
                            PlayerManager.instance.GetSavedCustomizationName(PlayerIndex);
                        playerName.text =
                            playerName.ConvertString(PlayerManager.instance.players[onlineIndex].playerName);
                        PlayerManager.instance.players[onlineIndex].PlayerColorIndex =
                            PlayerManager.instance.GetSavedCustomizationColor(PlayerIndex);
                        PlayerManager.instance.players[onlineIndex].playerCostume[0] =
                            PlayerManager.instance.GetSavedCustomizationHat(PlayerIndex, 0);
                        PlayerManager.instance.players[onlineIndex].playerCostume[1] =
                            PlayerManager.instance.GetSavedCustomizationHat(PlayerIndex, 1);
                        PlayerManager.instance.players[onlineIndex].playerCostume[2] =
                            PlayerManager.instance.GetSavedCustomizationHat(PlayerIndex, 2);
                        playerHat[0] = PlayerManager.instance.players[onlineIndex].playerCostume[0];
                        playerHat[1] = PlayerManager.instance.players[onlineIndex].playerCostume[1];
                        playerHat[2] = PlayerManager.instance.players[onlineIndex].playerCostume[2];
                        playerColor = PlayerManager.instance.players[onlineIndex].PlayerColorIndex;

                        // Touch the player
                        UpdateHead();
                        // Online saved data is applied to the model at once: hats first, then the
                        // color is moved off any index another human holds, then UpdateColor
                        // writes the Color value.
                        ChangeColorIfNotValid(onlineIndex);
                        UpdateColor();
                    }
                }
            }
        }
        
        // Refreshes the name widget from whatever name was set above.
        playerName.UpdateText();

        color.gameObject.SetActive(true);
        head0.gameObject.SetActive(true);
        head1.gameObject.SetActive(true);
        head2.gameObject.SetActive(true);
        ready.gameObject.SetActive(true);
        // Every editing widget is shown. The loot row shown here is hidden again at the end of
        // this method, and Update's visibility pass brings it back only for the slot that owns
        // loot boxes.
        if (ProgressionManager.instance.GetCurrentLootboxes() > 0)
        {
            loot.gameObject.SetActive(true);
        }

        if (doSound)
        {
            AudioManager.instance.PlayUIGetPoints(Camera.main.transform);
        }

        // If we join, we are no longer AI
        PlayerManager.instance.players[onlineIndex].isEnabled = true;
        PlayerManager.instance.players[onlineIndex].isAI = false;

        // Edit their hat only
        if (!PlayerManager.instance.isHatUnlocked(playerHat[0]) ||
            !PlayerManager.instance.isHatUnlocked(playerHat[1]) ||
            !PlayerManager.instance.isHatUnlocked(playerHat[2]))
        {
            // If any loaded hat is locked, the cursor starts on the first hat row. Navigation
            // stays blocked there until every hat is unlocked.
            menuItem = 2;
        }
        
        if (NetworkManager.instance.isSinglePlayer)
        {
            // Single player: the joining human keeps a free color first, then its hats are pushed
            // to the model. Any AI or disabled slot on the same color is then moved. This depends
            // on isEnabled and isAI being set just above.
            ChangeColorIfNotValid(onlineIndex);
            // Touch the player
            UpdateHead();
            ChangeColorForDisabledOrAI(onlineIndex);
        }
        else
        {
            
            if (localIndex != -1)
            {
                // Touch the player
                UpdateHead();
                ChangeColorIfNotValid(onlineIndex);
                // Online with a local device, PlayerManager.SolveColorConflicts supplies the final
                // color index for this slot, replacing the one just picked. UpdateColor then
                // writes it into the record.
                playerColor = PlayerManager.instance.SolveColorConflicts(onlineIndex);
                UpdateColor();
            }

            // Only the locally owned slot sends its slot, color, three hats and name as an
            // InitializePlayerDataCustomization event.
            if (PlayerManager.instance.players[onlineIndex].isLocal)
            {
                InitializePlayerDataCustomization evnt = InitializePlayerDataCustomization.Create();
                evnt.onlineIndex = onlineIndex;
                evnt.playerColor = playerColor;
                evnt.playerCostume0 = playerHat[0];
                evnt.playerCostume1 = playerHat[1];
                evnt.playerCostume2 = playerHat[2];
                evnt.playerName = playerName.GetRawString();
                evnt.Send();
            }

            // On a client, the color is written to the record and reported again after the event
            // is sent.
            if (BoltNetwork.isClient)
            {
                UpdateColor();
            }
        }
        

        loot.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns the panel to the join prompt, resetting the cursor to the name row and clearing
    /// ready. The slot is marked disabled and AI in the player record, so it stops blocking other
    /// players' colors in ChangeColor.
    /// </summary>
    public void Unjoin()
    {
        DLog.Log("Unjoin");
        joined = false;
        menuItem = 0;
        join.gameObject.SetActive(true);
        playerName.gameObject.SetActive(false);
        color.gameObject.SetActive(false);
        head0.gameObject.SetActive(false);
        head1.gameObject.SetActive(false);
        head2.gameObject.SetActive(false);
        ready.gameObject.SetActive(false);
        loot.gameObject.SetActive(false);
        ready.isReady = false;
        AudioManager.instance.PlayUILosePoints(Camera.main.transform);
        PlayerManager.instance.players[onlineIndex].isEnabled = false;
        PlayerManager.instance.players[onlineIndex].isAI = true;


        
    }

}
