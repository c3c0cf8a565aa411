/*
 * Runs a game-setup popup in the main menu that any of four controllers can open, navigate and
 * confirm. Update fades the panel toward the visible state each frame. Once the popup is open, it
 * reads the left stick with a repeat delay and moves the highlighted row among five rows. On the
 * rows it cycles the mode, the round count or map, the bots and the drinking or turns value,
 * wrapping each at its range, and rewrites the row labels. Pressing A on the last row hides the
 * popup, calls ApplySettings to write the choices into the networked player state, and then
 * invokes onAccept. Start must run first, since it assigns the static instance that the open check
 * relies on.
 */
using System;
using System.Collections.Generic;
using Chronos;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameSetupPopupMainMenu : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it stays null until this component has started.
    /// </summary>
    public static GameSetupPopupMainMenu instance;
    /// <summary>
    /// Countdowns for vertical and horizontal stick repeat. Update lowers them every frame and
    /// reads the stick only once they reach zero. A move resets a countdown to 0.2 seconds. A held
    /// stick therefore steps about five times per second.
    /// </summary>
    private float axisDelay = 0.2f;
    private float xAxisDelay = 0.2f;

    /// <summary>
    /// Seconds that X has been held on each of controllers 0 to 3. A value past 0.5 opens the
    /// popup, and that controller's entry is then reset to zero.
    /// </summary>
    public List<float> holdTimers = new List<float> { 0, 0, 0, 0 };
    
    /// <summary>
    /// Sets which way the panel alpha fades in Update, and blocks all navigation while false.
    /// </summary>
    public bool visible = true;

    /// <summary>
    /// Alpha change per second of the "Global Time" clock. With fadeSpeed 1 and fadeMax 1, a full
    /// fade from 0 to 1 takes one second.
    /// </summary>
    public float fadeSpeed = 1;
    public float fadeMax = 1;

    public bool showAtStart = true;

    /// <summary>
    /// Timeline-driven animators for the panel and for the button. Show, Hide, HideButton and
    /// ShowButton seek into these timelines.
    /// </summary>
    public MovementSequencer sequencer;
    public MovementSequencer button;

    public TextMeshProUGUI readyText;

    public Image panel;

    /// <summary>
    /// Label and value texts, one pair per row, where the row number matches selectedIndex (0 to
    /// 4). Update indexes left directly with selectedIndex and fixed rows 0 to 3, so left needs at
    /// least five entries. Entries of right are range-checked only in the colouring loop.
    /// </summary>
    public List<TextMeshProUGUI> left;
    public List<TextMeshProUGUI> right;

    /// <summary>
    /// Row 0 is the mode, row 1 the score, round count, island or board, row 2 the bots, row 3
    /// drinking or turns, and row 4 ready.
    /// </summary>
    public int selectedIndex = 0;

    public Color selectedColor;
    public Color unselectedColor;

    public bool disabled = false;

    public int gameMode = 0;
    /// <summary>
    /// For arcade and adventure this is an index from 0 to 14 that is shown as the score 3000 + 500
    /// * n. For party it is a round count from 5 to 25. Island cruise sets it to 0 on a mode
    /// change.
    /// </summary>
    public int numGames = 4;
    /// <summary>
    /// Cycles from 0 to 3 on row 2. Party and island cruise force it to 0 every frame.
    /// </summary>
    public int bots = 2;
    /// <summary>
    /// Holds two kinds of value. For board game it is a turn count from 10 to 50, which
    /// ApplySettings also writes as boardNumTurns. For every other mode it is a two-state option, 0
    /// or 1.
    /// </summary>
    public int drinkingGame = 0;

    /// <summary>
    /// Copy of gameMode taken before row 0 can change it. A mismatch afterwards triggers the
    /// per-mode default reset.
    /// </summary>
    public int lastGameMode = 0;

    /// <summary>
    /// Index into GamesManager islands or boards, depending on the mode. ApplySettings passes it on
    /// as minigameToPlay and, for board game, as mapNum and numRounds.
    /// </summary>
    public int gameToPlay = 1;

    /// <summary>
    /// Invoked only after ApplySettings, when a controller presses A on the ready row.
    /// </summary>
    public Action onAccept;
    public bool buttonVisible = false;

    /// <summary>
    /// While true, Update returns before doing anything, so both the fade and the input are frozen.
    /// </summary>
    public bool showingGameSelection = false;

    public void Start()
    {
        instance = this;
        // Both timelines start from 0 when the popup should show straight away.
        if (showAtStart)
        {
            sequencer.GotoAndPlay(0);
            button.GotoAndPlay(0);
        }
        else
        {
            // SetVisible seeks the sequencer to a mirrored time, but the lines that follow
            // immediately overwrite that seek with fixed positions.
            SetVisible(false, false);
            sequencer.GotoAndPlay(1.9f); //not visible at start
            button.GotoAndPlay(0.9f);  //not visible at start
            // Alpha is forced to 0 so the panel does not visibly fade out from its editor value on
            // the first frames.
            Color c = panel.color;
            c.a = 0;
            panel.color = c;
        }

        // Applies the localized font to every label and value text before Update first writes into
        // them.
        for (int i = 0; i < left.Count; i++)
        {
            OptionsManager.instance.SetLocalizedFont(left[i].gameObject);
        }
        for (int i = 0; i < right.Count; i++)
        {
            OptionsManager.instance.SetLocalizedFont(right[i].gameObject);
        }


    }

    /// <summary>
    /// Pushes the chosen settings into the shared game state and the setup game manager. Update
    /// calls it when A is pressed on the ready row, just before onAccept.
    /// </summary>
    public void ApplySettings()
    {
        Debug.Log("Applying settings: "+numGames);
        //Apply to player data. only entity owner
        if (PlayerManager.instance.networkData.entity.isOwner)
        {
            // Only the owner of the network entity writes the state, so on other machines this
            // block is skipped and the later branch reads whatever mode the owner set.
            PlayerManager.instance.networkData.state.gameMode = gameMode;
            PlayerManager.instance.networkData.state.numRounds = numGames;
            PlayerManager.instance.networkData.state.bots = bots;
            PlayerManager.instance.networkData.state.drinkingGame = drinkingGame;
            // In board game mode the fields are repurposed. drinkingGame carries the turn count,
            // and gameToPlay overwrites the numRounds value written just above.
            if (gameMode == GamesManager.GAMEMODE_BOARDGAME)
            {
                PlayerManager.instance.networkData.state.boardNumTurns = drinkingGame;
                PlayerManager.instance.networkData.state.mapNum = gameToPlay;
                PlayerManager.instance.networkData.state.numRounds = gameToPlay;
                
            }

            // Single player always reports four players, presumably so SetupAI can fill the seats
            // the humans leave.
            if (NetworkManager.instance.isSinglePlayer)
            {
                PlayerManager.instance.networkData.state.totalPlayers = 4;
            }
            // Runs after the bots and player count have been written, so it sees the new values.
            PlayerManager.instance.SetupAI();
            
        }

        // Checks the networked mode rather than the local field, so non-owners follow the owner's
        // choice.
        if (PlayerManager.instance.networkData.state.gameMode == GamesManager.GAMEMODE_ADVENTURE)
        {
            DLog.Log("Applying settings, need to show games selection popup");
        }
        else
        {
            // Uses an exact type comparison, so a subclass of either setup manager matches neither
            // branch.
            if (GameManagerBase.instance.GetType() == typeof(CharacterSetupGame))
            {
                ((CharacterSetupGame)GameManagerBase.instance).minigameToPlay = gameToPlay;
                ((CharacterSetupGame)GameManagerBase.instance).UpdateGameRules();
                if (gameMode == GamesManager.GAMEMODE_BOARDGAME)
                {
                    GameRulesController.instance.ChangeRulesUIBoardGame(gameToPlay);
                }
            }

            if (GameManagerBase.instance.GetType() == typeof(OnlineCharacterSetup))
            {
                ((OnlineCharacterSetup)GameManagerBase.instance).minigameToPlay = gameToPlay;
                ((OnlineCharacterSetup)GameManagerBase.instance).UpdateGameRules();
                if (gameMode == GamesManager.GAMEMODE_BOARDGAME)
                {
                    GameRulesController.instance.ChangeRulesUIBoardGame(gameToPlay);
                }
            }
        }
    }

    // Update is called once per frame
    public void Update()
    {
        // Returns before the fade, so the panel alpha holds its current value while game selection
        // is shown.
        if (showingGameSelection)
        {
            return;
        }
        // Uses the named Chronos clock rather than Unity's frame time, so the fade and the hold
        // timers follow that clock's time scale.
        float deltaTime = Timekeeper.instance.Clock("Global Time").deltaTime;
        // Clamping keeps the alpha between 0 and fadeMax. With deltaTime 0.02 and fadeSpeed 1, the
        // alpha moves 0.02 per frame.
        if (visible)
        {
            Color c = panel.color;
            c.a += deltaTime * fadeSpeed;
            c.a = Mathf.Clamp(c.a, 0, fadeMax);
            panel.color = c;
        } else
        {
            Color c = panel.color;
            c.a -= deltaTime * fadeSpeed;
            c.a = Mathf.Clamp(c.a, 0, fadeMax);
            panel.color = c;
        }
        
        // These guards sit after the fade, so the panel still fades while input is ignored. Input
        // is handled only on main menu 2 and before everyone is ready.
        if (disabled) return;
        if (MainMenuUI.instance.currentMenu != 2) return;
        if ((GameManagerBase.instance as CharacterSetupGame).everyoneReady) return;
        //Detect menu open
        bool open = false;
        if (instance!=null)
        {
            // Each controller keeps its own hold timer, so a hold is counted separately for each
            // controller and holds on different controllers do not add together.
            for (int i = 0; i < 4; i++)
            {
                open = ControllerInput.instance.GetButton("X",i);
                if (open)
                {
                    holdTimers[i] += deltaTime;
                }
                else
                {
                    holdTimers[i] = 0;
                }
                
                // The timer resets after passing 0.5 seconds even when the popup is already
                // visible. A long hold therefore re-triggers every half second but does nothing
                // while the popup is shown.
                if (holdTimers[i]>0.5f)
                {
                    if (!visible)
                    {
                        SetVisible(true);
                        HideButton(true);
                    }

                    holdTimers[i] = 0;
                }
            }
        }


        // When hidden, the popup ignores all input except the X hold.
        if (!visible) return;
        
        
        
        int y = 0;
        int x = 0;

        float yAxis = 0;
        float xAxis = 0;

        // The countdowns keep falling below zero while the stick is idle, so the next deflection
        // registers at once.
        axisDelay -= deltaTime;
        xAxisDelay -= deltaTime;

            // The first controller in index order that passes ±0.75 sets the step and resets the
            // delay. That stops later controllers from acting in the same frame.
            for (int i = 0; i < 4; i++)
            {
                if (axisDelay<=0) {
            yAxis = ControllerInput.instance.GetAxis("Left Stick Y",i);
                    // A negative stick Y moves the highlight down one row by raising
                    // selectedIndex.
                    if (yAxis<=-0.75f)
                    {
                        y = 1;
                        axisDelay = 0.2f;
                    }
                    if (yAxis >=0.75f)
                    {
                        y = -1;
                        axisDelay = 0.2f;
                    }
                }
                if (xAxisDelay<=0) {
            xAxis = ControllerInput.instance.GetAxis("Left Stick X", i);

                    if (xAxis <= -0.75f)
                    {
                        x = -1;
                        xAxisDelay = 0.2f;
                    }
                    if (xAxis >= 0.75f)
                    {
                        x = 1;
                        xAxisDelay = 0.2f;
                    }
                }
            }

        selectedIndex = selectedIndex + y;

        // Wraps across the five rows. Moving up from row 0 goes to row 4, and moving down from row
        // 4 goes back to row 0.
        if (selectedIndex >= 5)
        {
            selectedIndex = 0;
        }
        if (selectedIndex<0)
        {
            selectedIndex = 4;
        }

        // Every row is first reset to the unselected colour, so only the current row ends up
        // highlighted.
        for (int i = 0; i < left.Count; i++)
        {
            if (left[i] != null)
            {
                left[i].color = unselectedColor;
            }

            if (right.WithinRange(i))
            {
                right[i].color = unselectedColor;
            }
        }

        if (left[selectedIndex] != null)
        {
            left[selectedIndex].color = selectedColor;
        }
        if (right.WithinRange(selectedIndex))
        {
            right[selectedIndex].color = selectedColor;
        }

        

        // Snapshot taken every frame, so the defaults reset only in the frame where row 0 actually
        // changes the mode.
        lastGameMode = gameMode;
        if (selectedIndex == 0) //Game Mode selection
        {
            // Three modes are always available, a fourth when adventure is enabled, and board game
            // (mode 4) when it is enabled, skipping adventure's slot 3 when that is off.
            int max = 4;

            if (GamesManager.instance.adventureEnabled ==true)
            {
                max = 4;
            }
            else
            {
                max = 3;
            }

            if (GamesManager.instance.boardGameEnabled)
            {
                max = 5;
            }

            // Wraps across the mode range. With max 3, stepping right from mode 2 gives 0, and
            // stepping left from 0 gives 2.
            gameMode = gameMode + x;
            if (gameMode >= max)
            {
                gameMode = 0;
            }
            if (gameMode < 0)
            {
                gameMode = max - 1;
            }
            // Skips island cruise when adventure is disabled, moving one step further in the
            // direction of travel, or forward when there is no horizontal input. No wrap is
            // applied after this skip.
            if (gameMode == GamesManager.GAMEMODE_ISLANDCRUISE && !GamesManager.instance.adventureEnabled)
            {
                gameMode += x < 0 ? -1 : 1;
            }

            string s = GamesManager.instance.GetGameModeString(gameMode);

            string ss = OptionsManager.instance.GetLocalizedString("TIT14");

            // Arrows are drawn only around the selected row. The unselected branch writes the same
            // text without them.
            left[0].text = "< "+ss+" :";
            right[0].text = s + " >";
        } else
        {
            string s = GamesManager.instance.GetGameModeString(gameMode);
            string ss = OptionsManager.instance.GetLocalizedString("TIT14");
            left[0].text = ss + ":";
            right[0].text = s;
        }

        // Each mode change loads that mode's defaults. For example, switching to board game sets 2
        // bots, 20 turns and board index 1.
        if (lastGameMode!=gameMode)
        {
            
            //Reset all settings per mode
            
            if (gameMode == GamesManager.GAMEMODE_ARCADE)
            {
                bots = 2;
                numGames = 4;
            } else if (gameMode == GamesManager.GAMEMODE_PARTY)
            {
                numGames = 5;
            } else if (gameMode == GamesManager.GAMEMODE_ADVENTURE)
            {
                bots = 2;
            } else if (gameMode == GamesManager.GAMEMODE_ISLANDCRUISE)
            {
                //num games=0(all)
                numGames = 0;
            }
            else if (gameMode == GamesManager.GAMEMODE_BOARDGAME)
            {
                bots = 2;
                drinkingGame = 20;
                gameToPlay = 1;
            }


        }

        
        if (selectedIndex == 1)
        {
            if (gameMode == GamesManager.GAMEMODE_ARCADE)
            {
                numGames = numGames + x;

                int max = 15;

                if (numGames >= max)
                {
                    numGames = 0;
                }
                if (numGames < 0)
                {
                    numGames = max - 1;
                }

                // Example: numGames 4 gives 3000 + 4 * 500 = 5000. The highest index, 14, gives
                // 10000.
                int s = 3000 + numGames * 500;
                string t = String.Format(OptionsManager.instance.GetLocalizedString("TIT5"), "+"+s.ToString());
                // The localized format receives "+5000", and splitting on '+' separates the label
                // before the marker from the number after it. A '+' elsewhere in the localized
                // text would shift these pieces.
                string[] splits = t.Split('+');
                left[1].text = "< "+splits[0] + ":";
                right[1].text = splits[1] + " >";
            } else if (gameMode == GamesManager.GAMEMODE_PARTY)
            {

                numGames = numGames + x;

                int max = 26;
                int min = 5;

                // Party wraps within 5 to 25. Stepping up from 25 gives 5, and stepping down from
                // 5 gives 25.
                if (numGames >= max)
                {
                    numGames = min;
                }
                if (numGames < min)
                {
                    numGames = max-1;
                }

                int s = numGames;
                string t = String.Format(OptionsManager.instance.GetLocalizedString("TIT12"), "");
                left[1].text = "<"+t + " :";
                right[1].text = s+ " >";
            } else if (gameMode == GamesManager.GAMEMODE_ADVENTURE)
            {
                numGames = numGames + x;

                int max = 15;

                if (numGames >= max)
                {
                    numGames = 0;
                }
                if (numGames < 0)
                {
                    numGames = max - 1;
                }

                int s = 3000 + numGames * 500;
                string t = String.Format(OptionsManager.instance.GetLocalizedString("TIT5"), "+"+s.ToString());
                string[] splits = t.Split('+');
                left[1].text = "< "+splits[0] + ":";
                right[1].text = splits[1] + " >";
            }
            else if (gameMode == GamesManager.GAMEMODE_ISLANDCRUISE)
            {

                gameToPlay = gameToPlay + x;

                int max = GamesManager.instance.islands.Count; 
                int min = 0;

                // Wraps over the island list. With an empty list, gameToPlay becomes -1 and the
                // lookup just below throws.
                if (gameToPlay >= max)
                {
                    gameToPlay = 0;
                }
                if (gameToPlay < min)
                {
                    gameToPlay = max - 1;
                }

                string gg = OptionsManager.instance.GetLocalizedString("TIT17");

                left[1].text = "< "+gg + " :";
                right[1].text = OptionsManager.instance.GetLocalizedString(GamesManager.instance.islands[gameToPlay].localizedName) + " >";
            }
            else if (gameMode == GamesManager.GAMEMODE_BOARDGAME)
            {
                // Works the same way as the island row, but over the boards list.
                gameToPlay = gameToPlay + x;

                int max = GamesManager.instance.boards.Count;
                int min = 0;

                if (gameToPlay >= max)
                {
                    gameToPlay = 0;
                }
                if (gameToPlay < min)
                {
                    gameToPlay = max - 1;
                }

                string gg = OptionsManager.instance.GetLocalizedString("TIT27");

                left[1].text = "< " + gg + " :";
                right[1].text = OptionsManager.instance.GetLocalizedString(GamesManager.instance.boards[gameToPlay].localizedName) + " >";
            }
        }
        else //Show this if not selected
        {
            // Without the highlight, the row still re-clamps its value and rewrites its text
            // without arrows. This applies when a mode change has left a value outside the new
            // mode's range.
            if (gameMode == GamesManager.GAMEMODE_ARCADE)
            {
                int max = 15;

                if (numGames >= max)
                {
                    numGames = 0;
                }
                if (numGames < 0)
                {
                    numGames = max - 1;
                }



                int s = 3000 + numGames * 500;
                string t = String.Format(OptionsManager.instance.GetLocalizedString("TIT5"), "+"+s.ToString());
                string[] splits = t.Split('+');
                left[1].text = splits[0] + ":";
                right[1].text = splits[1] + "";
            }
            else if (gameMode == GamesManager.GAMEMODE_PARTY) //Party
            {
                // s is taken before the clamp, so in the frame a clamp happens the displayed count
                // can differ from the stored one.
                int s = numGames;
                int max = 26;
                int min = 5;

                if (numGames >= max)
                {
                    numGames = min;
                }
                if (numGames < min)
                {
                    numGames = max - 1;
                }

                string t = String.Format(OptionsManager.instance.GetLocalizedString("TIT12"), "");
                left[1].text =  t+":";
                right[1].text = s+"";
            }
            else if (gameMode == GamesManager.GAMEMODE_ADVENTURE) //Advs
            {
                int max = 15;

                if (numGames >= max)
                {
                    numGames = 0;
                }
                if (numGames < 0)
                {
                    numGames = max - 1;
                }



                int s = 3000 + numGames * 500;
                string t = String.Format(OptionsManager.instance.GetLocalizedString("TIT5"), "+"+s.ToString());
                string[] splits = t.Split('+');
                left[1].text = splits[0] + ":";
                right[1].text = splits[1] + "";
            }
            else if (gameMode == GamesManager.GAMEMODE_ISLANDCRUISE)
            {

                int max = GamesManager.instance.islands.Count;
                int min = 0;

                if (gameToPlay >= max)
                {
                    gameToPlay = 0;
                }
                if (gameToPlay < min)
                {
                    gameToPlay = max - 1;
                }

                string gg = OptionsManager.instance.GetLocalizedString("TIT17");

                left[1].text = gg + " :";
                right[1].text = OptionsManager.instance.GetLocalizedString(GamesManager.instance.islands[gameToPlay].localizedName); 
            }
            else if (gameMode == GamesManager.GAMEMODE_BOARDGAME)
            {
                int max = GamesManager.instance.boards.Count;
                int min = 0;

                if (gameToPlay >= max)
                {
                    gameToPlay = 0;
                }
                if (gameToPlay < min)
                {
                    gameToPlay = max - 1;
                }

                string gg = OptionsManager.instance.GetLocalizedString("TIT27");

                left[1].text = gg + " :";
                right[1].text = OptionsManager.instance.GetLocalizedString(GamesManager.instance.boards[gameToPlay].localizedName);
            }
        }
        

        // Runs every frame before the bots row. Any change made on the bots or drinking rows in
        // these modes is back to 0 on the next frame, and the rows show the "all team" text
        // instead.
        if (gameMode==GamesManager.GAMEMODE_PARTY || gameMode==GamesManager.GAMEMODE_ISLANDCRUISE ) //Party / island cruise
        {
            bots = 0;
            drinkingGame = 0;
        }

        //BOTS
        if (selectedIndex == 2)
        {
            DLog.Log("Bots");
            // Cycles bots over 0 to 3 with wrap.
            bots = bots + x;
            int max = 4;

            if (bots >= max)
            {
                bots = 0;
            }
            if (bots < 0)
            {
                bots = max-1;
            }

            string s = GamesManager.instance.GetBotsString(bots);

            string ss = OptionsManager.instance.GetLocalizedString("TIT15");
            left[2].text = "< "+ ss + ":";
            right[2].text = s + " >";

            //when in party or islandcruise, doesnt matter so show "all team"
            string all = OptionsManager.instance.GetLocalizedString("TIT18");

            if (gameMode== GamesManager.GAMEMODE_PARTY || gameMode==GamesManager.GAMEMODE_ISLANDCRUISE)
            {
                right[2].text = all +" >";
            }
        } else
        {
            string s = GamesManager.instance.GetBotsString(bots);
            string ss = OptionsManager.instance.GetLocalizedString("TIT15");
            left[2].text = ss + ":";
            right[2].text = s + "";

            //when in party or islandcruise, doesnt matter so show "all team"
            string all = OptionsManager.instance.GetLocalizedString("TIT18");
            if (gameMode == GamesManager.GAMEMODE_PARTY || gameMode == GamesManager.GAMEMODE_ISLANDCRUISE)
            {
                right[2].text = all;
            }
        }



        //DRINKING
        if (selectedIndex == 3)
        {
            // The non-board option is a two-state toggle. Stepping either way from 0 or 1 lands on
            // the other value.
            if (gameMode != GamesManager.GAMEMODE_BOARDGAME)
            {
                drinkingGame = drinkingGame + x;
                int max = 2;

                if (drinkingGame >= max)
                {
                    drinkingGame = 0;
                }
                if (drinkingGame < 0)
                {
                    drinkingGame = max - 1;
                }

                string s = GamesManager.instance.GetDrinkingModeString(drinkingGame);
                string ss = OptionsManager.instance.GetLocalizedString("OPT10");

                string all = OptionsManager.instance.GetLocalizedString("TIT18");
                left[3].text = "< "+ ss + ":";
                right[3].text = s + " >";

                if (gameMode == GamesManager.GAMEMODE_PARTY || gameMode == GamesManager.GAMEMODE_ISLANDCRUISE || gameMode==GamesManager.GAMEMODE_BOARDGAME)
                {
                    right[3].text = all + " >";
                }
            } else
            {
                drinkingGame = drinkingGame + x;
                int max = 50;
                int min = 10;

                // Unlike the other rows, this range is inclusive: 50 is allowed. Stepping up from
                // 50 gives 10, and stepping down from 10 gives 50.
                if (drinkingGame > max)
                {
                    drinkingGame = min;
                }
                if (drinkingGame <min)
                {
                    drinkingGame = max;
                }

                // This label is a fixed English string rather than a localized key.
                string s = "Turns";
                left[3].text = "< " + s + ":";
                right[3].text = drinkingGame + " >";
            }
            
        } else
        {
            if (gameMode != GamesManager.GAMEMODE_BOARDGAME)
            {
                string s = GamesManager.instance.GetDrinkingModeString(drinkingGame);
                string ss = OptionsManager.instance.GetLocalizedString("OPT10");

                string all = OptionsManager.instance.GetLocalizedString("TIT18");

                // Catches a turn count left over from board game. For example, 20 becomes 0 here.
                int max = 2;

                if (drinkingGame >= max)
                {
                    drinkingGame = 0;
                }
                if (drinkingGame < 0)
                {
                    drinkingGame = max - 1;
                }

                left[3].text = ss + ":";
                right[3].text = s + "";

                if (gameMode == GamesManager.GAMEMODE_PARTY || gameMode == GamesManager.GAMEMODE_ISLANDCRUISE || gameMode==GamesManager.GAMEMODE_BOARDGAME)
                {
                    right[3].text = all;
                }
            } else
            {
                int max = 50;
                int min = 10;
                if (drinkingGame > max)
                {
                    drinkingGame = min;
                }
                if (drinkingGame < min)
                {
                    drinkingGame = max;
                }

                string p = "Turns";
                left[3].text = "" + p + ":";
                right[3].text = "" + drinkingGame;
            }
        }


        //LAST ROW READY

        if (selectedIndex == 4)
        {
            
            // Any of the four controllers can confirm. After the popup is hidden, the early return
            // on !visible stops a held A from confirming again.
            for (int i = 0; i < 4; i++)
            {
                if (ControllerInput.instance.GetButton("A", i))
                {
                    // Hides first, then applies, then notifies. onAccept therefore sees the
                    // settings already written.
                    SetVisible(false);
                    ApplySettings();
                    if (onAccept != null)
                    {
                        onAccept();
                    }
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Fade in or out
    /// </summary>
    public void SetVisible(bool visible, bool transitionShowButtonIn=true)
    {
        // Show and Hide compute the same mirrored target, so the direction of the animation
        // depends on where the sequencer currently is, not on this flag.
        this.visible = visible;
        if (visible)
        {
            Show();
        } else
        {
            Hide();
        }
    }

    public void HideButton(bool smooth = false)
    {
        
        // Mirrors the current time around the two-second timeline. At time 0.3 the target is
        // 1.701, and at time 1.4 it is 0.601. The 0.001 offset keeps the target just past the
        // reflection point.
        float toTime = 2 - button.time + 0.001f;
        if (smooth==false)
        {
            // Without smooth, the button jumps to the fixed 0.9 position, which Start also uses
            // for its hidden state.
            toTime = 0.9f;
        }
        button.GotoAndPlay(toTime);
        buttonVisible = false;
    }
    public void ShowButton()
    {
        buttonVisible = true;
        // Plays the button from just past the one-second mark and marks it visible.
        button.GotoAndPlay(1.001f);
    }

    public void Show(bool overrideTime=false,float timeOverride=1)
    {
        // Same mirroring as HideButton. A show interrupted at 0.5 continues from 1.501.
        float toTime = 2 - sequencer.time + 0.001f;
        if (overrideTime)
        {
            // timeOverride is an absolute timeline position, not an offset.
            toTime = timeOverride;
        }
        sequencer.GotoAndPlay(toTime);
    }
    public void Hide(bool overrideTime=false, float timeOverride=1)
    {
        
        // Computes the same target as Show when not overridden.
        float toTime = 2 - sequencer.time + 0.001f;
        if (overrideTime)
        {
            toTime = timeOverride;
        }
        sequencer.GotoAndPlay(toTime);
    }

    public void ToggleVisible(bool overrided=false,bool _visible=false, bool showButton=true)
    {
        
    }
}
