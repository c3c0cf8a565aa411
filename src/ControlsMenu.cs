/*
 * Runs a controller-remapping menu on top of Rewired. Update gathers navigation from four
 * ControllerInput slots, the Rewired system player and the arrow keys, moves the highlighted row,
 * and runs that row's action. Rows 0 and 1 choose which of four Rewired players is edited and
 * which device it uses. The device is kept in playerInputs as 0 for the keyboard or as a 1-based
 * index into the connected joysticks, and UpdateInput applies it. Rows 2 to 10 wait for the next
 * key or joystick element and pass it to ReassignKey or ReassignJoystickButton, which rewrite the
 * player's first keyboard or joystick map; UpdateMappingDisplay reads those maps back into the
 * value labels, and the back row saves through Rewired's user data store.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

using System.Collections.Generic;
using System.Linq;

using Chronos;
using Rewired;

public class ControlsMenu : MonoBehaviour
{
	/// <summary>
	/// When false, Update still refreshes colours, value labels and the waiting overlay, but it
	/// reads no navigation and runs no row actions.
	/// </summary>
	public bool active;

	/// <summary>
	/// Index of the highlighted row in items, wrapped into 0..items.Count-1 on each active frame.
	/// The last three rows are clear-all, load-defaults and back, in that order.
	/// </summary>
	public int menuItem;
	public int menuSubitem;
	public int indexToAddAfter;
	/// <summary>
	/// Row labels and their value labels, paired by index. itemsVal needs an entry for every row
	/// except the last, because only the back row is skipped when values are recoloured or
	/// re-rendered.
	/// </summary>
	public List<TextMeshProUGUI> items = new List<TextMeshProUGUI>();
	public List<TextMeshProUGUI> itemsVal = new List<TextMeshProUGUI>();

	public OptionsMenu options;

	public int currentMenu;
	public Color unselectedColor = new Color(0.2f, 0.2f, 0.2f);

	/// <summary>
	/// Cooldown in seconds that is reloaded into both axisDelay and xAxisDelay after any navigation
	/// step, so a held stick repeats at this interval instead of every frame.
	/// </summary>
	public float axisDelayTimer = 0.5f;
	/// <summary>
	/// Counts down on the global clock; vertical navigation is accepted only once it is at or below
	/// zero.
	/// </summary>
	public float axisDelay = 0.03f;

	/// <summary>
	/// Horizontal counterpart of axisDelay; gates left/right steps that change the player, device
	/// or invert option.
	/// </summary>
	public float xAxisDelay = 0.3f;
	public float xAxisDelayTimer = 0.5f;

	/// <summary>
	/// Counts down while active. A confirm press can start waiting only after it reaches zero, and
	/// each capture resets it to 0.5 so the capturing press cannot start another wait.
	/// </summary>
	public float waitingDelay = 0.5f;

	public List<GameObject> buttons = new List<GameObject>();

	public GameObject waitingForInput;
    public bool waiting;

	/// <summary>
	/// Device choice for each of the four players: 0 is the keyboard and k is
	/// ReInput.controllers.Joysticks[k - 1]. For example, with two joysticks the valid values are
	/// 0, 1 and 2.
	/// </summary>
	public List<int> playerInputs = new List<int>() {1, 1, 1, 1};

	public TextMeshProUGUI detected;
	public GameObject excludeHint;

	/// <summary>
	/// Index of the Rewired player being edited, kept within 0 to 3.
	/// </summary>
	public int player;

	/// <summary>
	/// Cooldown between invert changes on row 11, so one push cannot step through several options.
	/// </summary>
	public float invertDelay = 0.4f;

	/// <summary>
	/// Seconds R has been held without release; it resets on release and after each trigger.
	/// </summary>
	public float keyboardClearTime;

	private void Start()
	{
        for (int i = 0; i < ReInput.controllers.joystickCount; i++)
        {
        	Debug.Log(string.Format("Joystick {0} is {1}", i, ReInput.controllers.Joysticks[i].name));
        }

        // Logs each player's map count and then brings the saved device choice back into range.
        for (int i = 0; i < 4; i++)
        {
        	Player p = ReInput.players.GetPlayer(i);

        	int mapCount = 0;
        	foreach(ControllerMap map in p.controllers.maps.GetAllMaps())
        	{
            	mapCount++;
        	}
        	DLog.Log(string.Format("Player {0} has {1} maps", i, mapCount));

        	DLog.Log(p.name);

        	// A device past the connected joysticks is the keyboard.
        	if (playerInputs[i] > ReInput.controllers.joystickCount) playerInputs[i] = 0;
        }

		// Hides the overlay and clears the detection label before the first display is filled from
		// the current player's maps.
		waitingForInput.SetActive(false);
		detected.text = string.Empty;
		UpdateMappingDisplay();
	}

	/// <summary>
	/// Makes the chosen joystick the player's only joystick. The keyboard choice (0) leaves the
	/// joystick assignment alone. The selected index must fall within the connected joysticks,
	/// because pin - 1 indexes ReInput.controllers.Joysticks directly.
	/// </summary>
	public void UpdateInput(int player)
	{
		Player p = ReInput.players.GetPlayer(player);

    		int pin = playerInputs[player];

    		DLog.Log("Updating input: " + player + " : " + pin);

    		if (pin != 0)
    		{
    			int joystickMaps = p.controllers.joystickCount;
    			int count = 0;
    			// The loop only counts the player's joysticks; the maps it fetches are discarded.
    			for (int i = 0; i < joystickMaps; i++)
    			{
    					p.controllers.maps.GetMaps(ControllerType.Joystick, p.controllers.Joysticks[i].id);
    					count++;
    			}

    			DLog.Log("Player has joysticks maps: " + count);

    			// Example: with pin 2, a player holding one joystick whose id matches Joysticks[1]
    			// is left as is. A player holding a different one, or two or more, has joysticks
    			// cleared before Joysticks[1] is added.
    			if (count == 1)
    			{
    					if (p.controllers.Joysticks[0].id == ReInput.controllers.Joysticks[pin - 1].id)
    					{
    							DLog.Log("we are already assigned this controller");
    							//no need to do anything
    					}
    					else
    					{
    							DLog.Log("We are NOT assigned this controller");
    							p.controllers.ClearControllersOfType(ControllerType.Joystick);
                	p.controllers.AddController(ReInput.controllers.Joysticks[pin - 1], false);
    					}
    			}
    			else if (count == 0)
    			{
    					DLog.Log("Added joystick to player");
    					p.controllers.AddController(ReInput.controllers.Joysticks[pin - 1], false);
    			}
    			else
    			{
    					DLog.Log("removed all old joysticks, and added new joystick to player");
    					p.controllers.ClearControllersOfType(ControllerType.Joystick);
    					p.controllers.AddController(ReInput.controllers.Joysticks[pin - 1], false);
    			}
    		}

    		DLog.Log("We should be assigned the correct controller now?");

    		LogPlayerMaps(player);
	}

	/// <summary>
	/// Fills value rows 2 to 11 from the edited player's maps. The keyboard branch reads the first
	/// keyboard map, with the first mouse map as a fallback for buttons. The joystick branch reads
	/// the first joystick map. When no Left Stick X binding exists, all rows are set to NONE.
	/// </summary>
	public void UpdateMappingDisplay()
	{
		LogPlayerMaps(player);

		int pin = playerInputs[player];

		if (pin == 0)
		{
				// The map from GetMap is replaced by the first keyboard map in the list, so the
				// player needs at least one keyboard map and one mouse map here.
				Rewired.ControllerMap keyboardMap = ReInput.players.GetPlayer(player).controllers.maps.GetMap(ControllerType.Keyboard, 0, 0);

				List<ControllerMap> keyboardMaps = ReInput.players.GetPlayer(player).controllers.maps.GetAllMaps(ControllerType.Keyboard).ToList();
				List<ControllerMap> mouseMaps = ReInput.players.GetPlayer(player).controllers.maps.GetAllMaps(ControllerType.Mouse).ToList();
				keyboardMap = keyboardMaps[0];

				bool invertX = false;
				bool invertY = false;

				var maps = keyboardMap.GetElementMapsWithAction("Left Stick X");

				// With no Left Stick X binding, all rows show NONE and the method returns before
				// the button rows or the invert selector are touched.
				if (maps.Length == 0)
				{
						EmptyMappingDisplay();
						return;
				}

				if (maps != null)
				{
            // The negative half of X fills row 2 and the positive half fills row 3. These are the
            // same poles ReassignKey writes for those rows.
            for (int i = 0; i < maps.Length; i++)
            {
            	if (maps[i].axisContribution == Pole.Negative)
                {
                	itemsVal[2].text = maps[i].keyCode.ToString();
                }
                if (maps[i].axisContribution == Pole.Positive)
                {
                	itemsVal[3].text = maps[i].keyCode.ToString();
                }
            }
				}

				maps = keyboardMap.GetElementMapsWithAction("Left Stick Y");
				if (maps != null)
				{
            // For Y the order is reversed: the positive half fills row 4 and the negative half
            // fills row 5, matching the poles ReassignKey uses for rows 4 and 5.
            for (int i = 0; i < maps.Length; i++)
            {
            	if (maps[i].axisContribution == Pole.Positive)
                {
                	itemsVal[4].text = maps[i].keyCode.ToString();
                }
                if (maps[i].axisContribution == Pole.Negative)
                {
                	itemsVal[5].text = maps[i].keyCode.ToString();
                }
            }
				}

				// A keyboard binding wins. When there is none, or its name is empty, the first
				// mouse map is checked, so an action bound to a mouse button still shows a name.
				// When neither has a binding, the row keeps its earlier text.
				ActionElementMap map = keyboardMap.GetFirstButtonMapWithAction("A");
				if (map != null && !string.IsNullOrEmpty(map.elementIdentifierName.ToString()))
				{
						itemsVal[6].text = map.elementIdentifierName.ToString();
				}
				else
				{
						map = mouseMaps[0].GetFirstButtonMapWithAction("A");
						if (map != null)
						{
								itemsVal[6].text = map.elementIdentifierName.ToString();
						}
				}

				map = keyboardMap.GetFirstButtonMapWithAction("B");
				if (map != null && !string.IsNullOrEmpty(map.elementIdentifierName.ToString()))
				{
						itemsVal[7].text = map.elementIdentifierName.ToString();
				}
				else
				{
						map = mouseMaps[0].GetFirstButtonMapWithAction("B");
						if (map != null)
						{
								itemsVal[7].text = map.elementIdentifierName.ToString();
						}
				}

				map = keyboardMap.GetFirstButtonMapWithAction("X");
				if (map != null && !string.IsNullOrEmpty(map.elementIdentifierName.ToString()))
				{
						itemsVal[8].text = map.elementIdentifierName.ToString();
				}
				else
				{
						map = mouseMaps[0].GetFirstButtonMapWithAction("X");
						if (map != null)
						{
								itemsVal[8].text = map.elementIdentifierName.ToString();
						}
				}

				map = keyboardMap.GetFirstButtonMapWithAction("Y");
				if (map != null && !string.IsNullOrEmpty(map.elementIdentifierName.ToString()))
				{
						itemsVal[9].text = map.elementIdentifierName.ToString();
				}
				else
				{
						map = mouseMaps[0].GetFirstButtonMapWithAction("Y");
						if (map != null)
						{
								itemsVal[9].text = map.elementIdentifierName.ToString();
						}
				}

				map = keyboardMap.GetFirstButtonMapWithAction("Start");
				if (map != null)
				{
						itemsVal[10].text = map.elementIdentifierName.ToString();
				}

				// The invert selector uses 0 for none, 1 for X, 2 for Y and 4 for both. In this
				// branch both flags stay false, so keyboard players always get 0.
				if (invertX && invertY)
				{
						itemsVal[11].GetComponent<IndexProperty>().index = 4;
				}
				else if (invertX)
				{
						itemsVal[11].GetComponent<IndexProperty>().index = 1;
				}
				else if (invertY)
				{
						itemsVal[11].GetComponent<IndexProperty>().index = 2;
				}
				else
				{
						itemsVal[11].GetComponent<IndexProperty>().index = 0;
				}

				// The selector text is re-rendered from the new index straight away rather than
				// waiting for the next Update.
				itemsVal[11].GetComponent<DynamicText>().ForceUpdate(string.Empty, string.Empty);

		}
		else
		{
				// Requires at least one joystick map for the player; only the first one is shown.
				List<ControllerMap> maps = ReInput.players.GetPlayer(player).controllers.maps.GetAllMaps(ControllerType.Joystick).ToList();

				ControllerMap joystickMap = maps[0];

				ActionElementMap[] map = joystickMap.GetElementMapsWithAction("Left Stick X");
				DLog.Log(string.Format("We have {0} actions with name {1}", map.Length, "Left Stick X"));

				bool invertX = false;

				if (map.Length == 0)
				{
						EmptyMappingDisplay();
						return;
				}

				if (map != null)
				{
						// One element map means a single axis element drives the action, so both
						// direction rows show it and its invert flag feeds the selector. Two maps
						// are shown in order, with invert left false. Any other count leaves these
						// rows unchanged.
						if (map.Length == 1)
						{
								itemsVal[2].text = map[0].elementIdentifierName.ToString();
								itemsVal[3].text = map[0].elementIdentifierName.ToString();

								invertX = map[0].invert;
						}
						else if (map.Length == 2)
						{
								itemsVal[2].text = map[0].elementIdentifierName.ToString();
								itemsVal[3].text = map[1].elementIdentifierName.ToString();
						}
				}

				bool invertY = false;

				map = joystickMap.GetElementMapsWithAction("Left Stick Y");
				DLog.Log(string.Format("We have {0} actions with name {1}", map.Length, "Left Stick Y"));
				if (map != null)
				{
						if (map.Length == 1)
						{
								itemsVal[4].text = map[0].elementIdentifierName.ToString();
								itemsVal[5].text = map[0].elementIdentifierName.ToString();

								invertY = map[0].invert;
						}
						else if (map.Length == 2)
						{
								itemsVal[4].text = map[0].elementIdentifierName.ToString();
								itemsVal[5].text = map[1].elementIdentifierName.ToString();
						}
				}

				ActionElementMap tempMap = joystickMap.GetFirstButtonMapWithAction("A");
				if (tempMap != null)
				{
						itemsVal[6].text = tempMap.elementIdentifierName.ToString();
				}

				tempMap = joystickMap.GetFirstButtonMapWithAction("B");
				if (tempMap != null)
				{
						itemsVal[7].text = tempMap.elementIdentifierName.ToString();
				}

				tempMap = joystickMap.GetFirstButtonMapWithAction("X");
				if (tempMap != null)
				{
						itemsVal[8].text = tempMap.elementIdentifierName.ToString();
				}

				tempMap = joystickMap.GetFirstButtonMapWithAction("Y");
				if (tempMap != null)
				{
						itemsVal[9].text = tempMap.elementIdentifierName.ToString();
				}

				tempMap = joystickMap.GetFirstButtonMapWithAction("Start");
				if (tempMap != null)
				{
						itemsVal[10].text = tempMap.elementIdentifierName.ToString();
				}

				if (invertX && invertY)
				{
						itemsVal[11].GetComponent<IndexProperty>().index = 4;
				}
				else if (invertX)
				{
						itemsVal[11].GetComponent<IndexProperty>().index = 1;
				}
				else if (invertY)
				{
						itemsVal[11].GetComponent<IndexProperty>().index = 2;
				}
				else
				{
						itemsVal[11].GetComponent<IndexProperty>().index = 0;
				}

				itemsVal[11].GetComponent<DynamicText>().ForceUpdate(string.Empty, string.Empty);
		}
	}

	/// <summary>
	/// Sets only the bindable rows 2 to 10; the invert selector on row 11 keeps its value.
	/// </summary>
	public void EmptyMappingDisplay()
	{
				itemsVal[2].text = "NONE";
				itemsVal[3].text = "NONE";
				itemsVal[4].text = "NONE";
				itemsVal[5].text = "NONE";
				itemsVal[6].text = "NONE";
				itemsVal[7].text = "NONE";
				itemsVal[8].text = "NONE";
				itemsVal[9].text = "NONE";
				itemsVal[10].text = "NONE";
	}

	/// <summary>
	/// Writes the invert flag onto every element bound to Left Stick X or Left Stick Y in every
	/// joystick map of the edited player. Keyboard and mouse maps are untouched.
	/// </summary>
	public void SetInverts(bool x, bool y)
	{
		Player p = ReInput.players.GetPlayer(player);

		List<ControllerMap> maps = p.controllers.maps.GetAllMaps(ControllerType.Joystick).ToList();


		for (int i = 0; i < maps.Count; i++)
		{
			Rewired.ActionElementMap[] elements =  maps[i].GetElementMapsWithAction("Left Stick X");

			for (int a = 0; a < elements.Length; a++)
			{
			    elements[a].invert = x;
			}

			elements =  maps[i].GetElementMapsWithAction("Left Stick Y");
			for (int a = 0; a < elements.Length; a++)
			{
			    elements[a].invert = y;
			}
		}
	}

	private void Update()
	{
		// Runs every frame, even when inactive, so the detection label always reflects live input.
		ShowDetectedInput();

		int numPlayers = ReInput.controllers.joystickCount;
		// Number of device choices: the keyboard plus one per connected joystick.
		int max = 1 + numPlayers;

		if (waiting)
		{
				waitingForInput.SetActive(true);
		}
		else
		{
				waitingForInput.SetActive(false);
		}

		// Every item is reset to the unselected colour each frame before the current one is
		// highlighted. Values are re-rendered for every item except the back item.
		for (int i = 0; i < items.Count; i++)
		{
				SetColor(i, unselectedColor);

				if (i != items.Count - 1) //skip back
				{
						DynamicText dynamicText = itemsVal[i].GetComponent<DynamicText>();
						if (dynamicText != null)
						{
								dynamicText.ForceUpdate(string.Empty, string.Empty);
						}
				}
		}

		if (!active)
		{
				return;
		}

		// All countdowns here use the Chronos "Global Time" clock. They only advance while the
		// menu is active.
		float dt = Timekeeper.instance.Clock("Global Time").deltaTime;
		invertDelay -= dt;
		waitingDelay -= dt;

		int input = 0;
		int inputX = 0;

		float yAxis = 0;
		float xAxis = 0;

		axisDelay -= dt;
		xAxisDelay -= dt;

		bool raw = Input.GetKeyDown(KeyCode.UpArrow);
		bool rawDown = Input.GetKeyDown(KeyCode.DownArrow);
		bool rawRLeft = Input.GetKeyDown(KeyCode.LeftArrow);
		bool rawRight = Input.GetKeyDown(KeyCode.RightArrow);
		bool submit = Input.GetKeyDown(KeyCode.Space);

		bool clear = Input.GetKey(KeyCode.R);

		// Holding R for one second sets the IgnoreLoadControls preference and plays a sound.
		// Resetting the timer after it fires makes this repeat once per second for as long as R is
		// held.
		if (clear)
		{
				keyboardClearTime += dt;
				if (keyboardClearTime >= 1f)
				{
						PlayerPrefs.SetInt("IgnoreLoadControls", 1);

						AudioManager.instance.PlayFWAPAPAPAPOW(this.transform);
						keyboardClearTime = 0;
				}
		}
		else
		{
				keyboardClearTime = 0;
		}

		// Checks each of the four ControllerInput slots. The first stick past ±0.75 sets the step
		// and reloads the cooldown, and the input == 0 guard makes later slots ignored. A vertical
		// step in the same pass also blocks horizontal input. Pushing down (y <= -0.75) gives +1,
		// which moves down the list.
		for (int l = 0; l < 4; l++)
		{
				yAxis = ControllerInput.instance.GetAxis("Left Stick Y", l);
				xAxis = ControllerInput.instance.GetAxis("Left Stick X", l);

				if (axisDelay <= 0 && input == 0)
				{
						if (yAxis <= -0.75f)
						{
								input = 1;
								axisDelay = axisDelayTimer;
						}
						else if (yAxis >= 0.75f)
						{
								input = -1;
								axisDelay = axisDelayTimer;
						}
				}

				if (xAxisDelay <= 0 && input == 0)
				{
						if (xAxis <= -0.75f)
						{
								inputX = 1;
								xAxisDelay = axisDelayTimer;
						}
						else if (xAxis >= 0.75f)
						{
								inputX = -1;
								xAxisDelay = axisDelayTimer;
						}
				}
		}

    // The Rewired system player is then checked the same way, but only if no slot has already
    // produced a step.
    yAxis = ReInput.players.SystemPlayer.GetAxis("Left Stick Y");
    xAxis = ReInput.players.SystemPlayer.GetAxis("Left Stick X");

		if (axisDelay <= 0 && input == 0)
		{
				if (yAxis <= -0.75f)
				{
						input = 1;
						axisDelay = axisDelayTimer;
				}
				else if (yAxis >= 0.75f)
				{
						input = -1;
						axisDelay = axisDelayTimer;
				}
		}

		if (xAxisDelay <= 0 && input == 0)
		{
				if (xAxis <= -0.75f)
				{
						inputX = 1;
						xAxisDelay = axisDelayTimer;
				}
				else if (xAxis >= 0.75f)
				{
						inputX = -1;
						xAxisDelay = axisDelayTimer;
				}
		}

		// Arrow keys come last and use the same cooldowns, so a key press inside the cooldown
		// window after a stick step is dropped.
		if (axisDelay <= 0 && input == 0)
		{
				if (rawDown)
				{
						input = 1;
						axisDelay = axisDelayTimer;
				}
				else if (raw)
				{
						input = -1;
						axisDelay = axisDelayTimer;
				}
		}

		if (xAxisDelay <= 0 && input == 0)
		{
				if (rawRLeft)
				{
						inputX = 1;
						xAxisDelay = axisDelayTimer;
				}
				else if (rawRight)
				{
						inputX = -1;
						xAxisDelay = axisDelayTimer;
				}
		}

		// While waiting, vertical movement is cancelled so the highlighted row stays on the
		// binding being captured. Horizontal input still passes through.
		if (waiting)
		{
				input = 0;
		}

		if (input != 0 || inputX != 0)
		{
				AudioManager.instance.PlayUIRollover(Camera.main.transform, 0.5f);
		}

		menuItem += input;
		// Mathf.Repeat wraps both ways: with 14 rows, moving up from 0 gives -1, which becomes 13.
		menuItem = (int)Mathf.Repeat(menuItem, items.Count);

		// The back row gets a dimmed white every frame. The current row is then set to full white,
		// so the back row shows full white only when it is selected.
		SetColor(items.Count-1, Color.Lerp(Color.white, unselectedColor, 0.6f));
		SetColor(menuItem, Color.white);

		// Row 0 changes the edited player. Left gives inputX 1, so player 0 becomes -1 and wraps
		// to 3; right from 3 wraps to 0. The display is refreshed only when the player actually
		// changes.
		if (menuItem == 0)
		{
				player -= inputX;
				if (player < 0)
				{
						player = 3;
				}
				if (player > 3)
				{
						player = 0;
				}

        items[menuItem].text = " < " + ReInput.players.GetPlayer(player).descriptiveName + " > ";

				if (inputX != 0)
				{
    				UpdateMappingDisplay();
				}
		}
		else
		{
    		items[0].text = ReInput.players.GetPlayer(player).descriptiveName;
		}

		// Row 1 cycles the device for the edited player. With two joysticks max is 3, so left from
		// 0 wraps to 2 and right from 2 wraps to 0.
		if (menuItem == 1)
		{
        playerInputs[player] -= inputX;
        if (playerInputs[player] < 0)
        {
            playerInputs[player] = max - 1;
        }
        if (playerInputs[player] >= max)
        {
            playerInputs[player] = 0;
        }

        if (playerInputs[player] == 0)
        {
            items[menuItem].text = " < Keyboard > ";
        }
        else
        {
            Joystick j = ReInput.controllers.Joysticks[playerInputs[player] - 1];
            items[menuItem].text = " < " + j.name + " (" + j.id + ") > ";
        }

				// A change is applied to Rewired at once and the mapping rows are refreshed to
				// show the new device's bindings.
				if (inputX != 0)
				{
						UpdateInput(player);
						UpdateMappingDisplay();
				}
		}
		else
		{
        if (playerInputs[player] == 0)
        {
            items[1].text = "Keyboard";
        }
        else
        {
            Joystick j = ReInput.controllers.Joysticks[playerInputs[player] - 1];
            items[1].text = string.Empty + j.name + " (" + j.id + ")";
        }
		}

		// Rows 2 to 10 are binding rows. SetButton shows the hint object at index menuItem - 2. A
		// confirm press from any source starts waiting once waitingDelay has run out.
		if (menuItem >= 2 && menuItem <= 10)
		{
				SetButton(menuItem - 2);

				if (!waiting)
				{
						if (waitingDelay <= 0)
						{
								for (int l = 0; l < 4; l++)
								{
										if (ControllerInput.instance.GetButtonDown("A", l))
										{
												waiting = true;
										}
								}

								if (ReInput.players.SystemPlayer.GetButtonDown("A"))
								{
		              waiting = true;
								}

								if (submit)
								{
										waiting = true;
								}
						}
				}
				else
				{
						if (playerInputs[player] == 0)
						{

								//ASSIGN KEY
								KeyCode? keyCode = FetchKey();
								// The press that started waiting came in an earlier frame, so
								// FetchKey only sees later presses. The captured key is written
								// straight into this row's label.
								if (keyCode.HasValue)
								{
										ReassignKey(menuItem, (KeyCode)keyCode);

										itemsVal[menuItem].text = keyCode.ToString();

										waiting = false;
										waitingDelay = 0.5f;
								}
						}
						else
						{
								Player p = ReInput.players.GetPlayer(player);
								// Requires the player to have at least one joystick; captures are
								// read from the first one only.
								int id = p.controllers.Joysticks.First().id;
								// Direction rows accept any element, axis or button. The button
								// rows 6 to 10 accept only buttons.
								if (menuItem == 2 || menuItem == 3 || menuItem == 4 || menuItem == 5)
								{
        						ControllerPollingInfo info = p.controllers.polling.PollControllerForFirstElementDown(ControllerType.Joystick, id);
        						if (info.success)
        						{
        								DLog.Log(string.Format("Successfully polled controller {0} for input {1}", id, (int)info.elementIndex));
        								ReassignJoystickButton(menuItem, info);
												// An axis capture can change both rows of a
												// direction pair, so the whole display is rebuilt
												// instead of one label.
												UpdateMappingDisplay();

												waiting = false;
												waitingDelay = 0.5f;
        						}
								}
								else //buttons
								{
										ControllerPollingInfo info = p.controllers.polling.PollControllerForFirstButtonDown(ControllerType.Joystick, id);
										if (info.success)
										{
												DLog.Log(string.Format("Successfully polled controller {0} for input {1}", id, (int)info.elementIndex));
												ReassignJoystickButton(menuItem, info);

												itemsVal[menuItem].text = info.elementIdentifierName;

												waiting = false;
												waitingDelay = 0.5f;
										}
								}
						}
				}
		}

		// Left/right on row 11 steps the selector index. The index changes for every device, but
		// maps are rewritten only when the player uses a joystick.
		if (menuItem == 11 && invertDelay <= 0)
		{
				if (itemsVal[menuItem].GetComponent<IndexProperty>() != null)
				{
  					if (inputX != 0)
  					{
  							itemsVal[menuItem].GetComponent<IndexProperty>().index -= inputX;

  							int index = itemsVal[menuItem].GetComponent<IndexProperty>().index;

                if (playerInputs[player] != 0)
                {
  								// Index 0 clears both inverts, 1 inverts X only and 2 inverts Y
  								// only. Any other value inverts both. The cooldown restarts only
  								// when maps are rewritten.
  								if (index == 0)
  								{
  									//non invert
  									SetInverts(false, false);

  									invertDelay = 0.4f;
  									if (itemsVal[menuItem].GetComponent<DynamicText>() != null)
  									{
  											itemsVal[menuItem].GetComponent<DynamicText>().ForceUpdate(string.Empty, string.Empty);
  									}
  								}
  								else if (index == 1)
  								{
  									//X invert
  									SetInverts(true, false);

  									invertDelay = 0.4f;
  										if (itemsVal[menuItem].GetComponent<DynamicText>() != null)
  										{
  												itemsVal[menuItem].GetComponent<DynamicText>().ForceUpdate(string.Empty, string.Empty);
  										}
  								}
  								else if (index == 2)
  								{
  									//Y invert
  									SetInverts(false, true);

  									invertDelay = 0.4f;
  										if (itemsVal[menuItem].GetComponent<DynamicText>() != null)
  										{
  												itemsVal[menuItem].GetComponent<DynamicText>().ForceUpdate(string.Empty, string.Empty);
  										}
  								}
  								else
  								{
  									//XY invert
  									invertDelay = 0.4f;

  									SetInverts(true, true);

  										if (itemsVal[menuItem].GetComponent<DynamicText>() != null)
  										{
  												itemsVal[menuItem].GetComponent<DynamicText>().ForceUpdate(string.Empty, string.Empty);
  										}
  								}
  							}
  					}
				}
		}

		// Confirming this row reloads Rewired's default keyboard, joystick and mouse maps for the
		// edited player, then refreshes the display.
		if (menuItem == items.Count - 2)
		{
				bool keyboardSubmit = false;

				for (int l = 0; l < 4; l++)
				{
						if (ControllerInput.instance.GetButtonDown("A", l))
						{
								keyboardSubmit = true;
						}
				}

				if (ReInput.players.SystemPlayer.GetButtonDown("A"))
				{
						keyboardSubmit = true;
				}

				if (submit)
				{
						keyboardSubmit = true;
				}

				if (keyboardSubmit)
				{
						Player p = ReInput.players.GetPlayer(player);
						p.controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
						p.controllers.maps.LoadDefaultMaps(ControllerType.Joystick);
						p.controllers.maps.LoadDefaultMaps(ControllerType.Mouse);
            

						DLog.Log("Loading defaults for this player");

						UpdateMappingDisplay();

						LogPlayerMaps(player);
				}
		}

		// Confirming this row empties every map of the edited player except keyboard and mouse
		// maps. Keyboard bindings therefore survive a clear-all.
		if (menuItem == items.Count - 3)
		{
				bool keyboardSubmit = false;

				for (int l = 0; l < 4; l++)
				{
						if (ControllerInput.instance.GetButtonDown("A", l))
						{
								keyboardSubmit = true;
						}
				}

				if (ReInput.players.SystemPlayer.GetButtonDown("A"))
				{
						keyboardSubmit = true;
				}

				if (submit)
				{
						keyboardSubmit = true;
				}

				if (keyboardSubmit)
				{
						List<ControllerMap> maps = ReInput.players.GetPlayer(player).controllers.maps.GetAllMaps().ToList();

						for (int i = 0; i < maps.Count; i++)
						{
								if (maps[i].controllerType == ControllerType.Keyboard || maps[i].controllerType == ControllerType.Mouse)
								{
										continue;
								}

								maps[i].ClearElementMaps();
						}

						DLog.Log("Clearing all inputs for this player");

						UpdateMappingDisplay();

						LogPlayerMaps(player);
				}
		}

		// Confirming back returns the options menu to its first page and saves all mappings
		// through Rewired's user data store.
		if (menuItem == items.Count - 1)
		{
				for (int i = 0; i < 4; i++)
				{
						if (ControllerInput.instance.GetButtonDown("A", i))
						{
								options.currentMenu = 0;
								ReInput.userDataStore.Save();
						}
				}

				if (ReInput.players.SystemPlayer.GetButtonDown("A"))
				{
						options.currentMenu = 0;
						ReInput.userDataStore.Save();
				}

				if (submit)
				{
						options.currentMenu = 0;
						ReInput.userDataStore.Save();
				}
		}
	}

	/// <summary>
	/// Polls every controller for the first active element each call. The label shows the
	/// controller name and id and the element name, or stays blank when nothing is pressed.
	/// </summary>
	public void ShowDetectedInput()
	{
      ControllerPollingInfo pollInfo = ReInput.controllers.polling.PollAllControllersForFirstElement();
      if (pollInfo.success)
      {
      		detected.text = "Input detected";

          string info = string.Empty;
          info += pollInfo.controllerName + " (" + pollInfo.controllerId + ")";
          info += "\n";
          info += pollInfo.elementIdentifierName;

          detected.text += "\n" + info;
      }
      else
      {
      		detected.text = string.Empty;
      }
  }

	/// <summary>
	/// Removes every controller from every player, then hands out joysticks in order. Each joystick
	/// goes to the first player that has no joystick yet and is not excluded from auto-assignment.
	/// </summary>
	public void ReconnectControllers()
	{
			Debug.Log("Reconnect Controllers");

   		foreach (Player p in ReInput.players.Players)
	    {
        p.controllers.ClearAllControllers();
      }

      // Add joysticks to players who don't already have one assigned
      foreach (Joystick j in ReInput.controllers.Joysticks)
      {
          foreach (Player p in ReInput.players.Players)
          {
              if (p.controllers.joystickCount > 0) continue; // this player already has a joystick assigned automatically
              if (p.controllers.excludeFromControllerAutoAssignment) continue; // this player is excluded from auto assignment
              p.controllers.AddController(ControllerType.Joystick, j.id, false);
              // The break stops one joystick from going to several players. For example, three
              // joysticks and four eligible players give players 0 to 2 one joystick each, and
              // player 3 gets none.
              break;
          }
      }
	}

	/// <summary>
	/// Binds key k to the action for the given row in the edited player's first keyboard map. Rows
	/// 2 and 3 map to Left Stick X, rows 4 and 5 to Left Stick Y, and rows 6 to 10 to A, B, X, Y
	/// and Start. Any other row falls back to A.
	/// </summary>
	public void ReassignKey(int menuItem, KeyCode k)
	{
			DLog.Log("Reassigning keyboard map key");

			string actionName = "A";

			switch(menuItem)
			{
					case 2:
							actionName = "Left Stick X";
							break;

					case 3:
							actionName = "Left Stick X";
							break;

					case 4:
							actionName = "Left Stick Y";
							break;

					case 5:
							actionName = "Left Stick Y";
							break;

					case 6:
							actionName = "A";
							break;

					case 7:
							actionName = "B";
							break;

					case 8:
							actionName = "X";
							break;

					case 9:
							actionName = "Y";
							break;

					case 10:
							actionName = "Start";
							break;
			}

			Player p = ReInput.players.GetPlayer(player);

			Rewired.ControllerMap keyboardMap = null;

			List<ControllerMap> keyboardMaps = p.controllers.maps.GetAllMaps(ControllerType.Keyboard).ToList();
			DLog.Log(string.Format("Player has {0} maps", keyboardMaps.Count));

			keyboardMap = keyboardMaps[0];

      // Rows 2 and 5 bind the negative half of their axis and every other row binds positive. This
      // matches the way UpdateMappingDisplay lays out the direction rows.
      Pole pole = Pole.Positive;
      if (menuItem == 5 || menuItem == 2)
      {
      		pole = Pole.Negative;
    		}

			// For an axis action, the old element maps are captured before all of them are
			// deleted. The new key is added on the chosen pole, then the first old map on the
			// opposite pole is recreated, so the other direction is kept.
			if (actionName == "Left Stick Y" || actionName == "Left Stick X")
			{
					int actionId = ReInput.mapping.GetAction(actionName).id;
					var action = keyboardMap.GetElementMapsWithAction(actionId);
					DLog.Log(string.Format("We have {0} actions with name {1}", action.Length, actionName));
					if (action.Length > 0)
					{
							keyboardMap.DeleteElementMapsWithAction(actionName);
					}

					// Example: X is bound to A (negative) and D (positive), and row 2 receives J.
					// Both maps are deleted, J is created as negative, and the loop finds D as
					// positive and recreates it.
					keyboardMap.CreateElementMap(actionId, pole, k, ModifierKeyFlags.None);

					for (int i = 0; i < action.Length; i++)
					{
							if (action[i].axisContribution != pole)
							{
        					keyboardMap.CreateElementMap(actionId, action[i].axisContribution, action[i].keyCode, ModifierKeyFlags.None);
        					break;
    					}
					}
			}
			else
			{
					int actionId = ReInput.mapping.GetAction(actionName).id;
					var action = keyboardMap.GetElementMapsWithAction(actionId);
					DLog.Log(string.Format("We have {0} actions with name {1}", action.Length, actionName));
					if (action.Length > 0)
					{
							keyboardMap.DeleteElementMapsWithAction(actionName);
					}

        	// Button rows always reach here with a positive pole, so the action gets a single
        	// positive key binding in place of any old ones.
        	keyboardMap.CreateElementMap(actionId, pole, k, ModifierKeyFlags.None);
			}

			LogPlayerMaps(player);
	}

	/// <summary>
	/// Binds a polled joystick element to the row's action in the edited player's first joystick
	/// map. It uses the same row-to-action mapping and pole choice as ReassignKey.
	/// </summary>
	public void ReassignJoystickButton(int menuItem, ControllerPollingInfo info)
	{
			DLog.Log("Reassigning joystick map button");
			DLog.Log(string.Format("info: {0} - {1} - {2} - {3}", info.elementIdentifierName, info.axisPole, info.elementType, info.elementIndex));

			string actionName = "A";

			switch(menuItem)
			{
					case 2:
							actionName = "Left Stick X";
							break;

					case 3:
							actionName = "Left Stick X";
							break;

					case 4:
							actionName = "Left Stick Y";
							break;

					case 5:
							actionName = "Left Stick Y";
							break;

					case 6:
							actionName = "A";
							break;

					case 7:
							actionName = "B";
							break;

					case 8:
							actionName = "X";
							break;

					case 9:
							actionName = "Y";
							break;

					case 10:
							actionName = "Start";
							break;
			}

			Player p = ReInput.players.GetPlayer(player);

			Rewired.ControllerMap joystickMap = null;

			List<ControllerMap> joystickMaps = p.controllers.maps.GetAllMaps(ControllerType.Joystick).ToList();
			DLog.Log(string.Format("Player has {0} maps", joystickMaps.Count));

			joystickMap = joystickMaps[0];

      Pole pole = Pole.Positive;
      if (menuItem == 5 || menuItem == 2)
      {
      		pole = Pole.Negative;
    		}

			if ((actionName == "Left Stick Y" || actionName == "Left Stick X"))
			{
					int actionId = ReInput.mapping.GetAction(actionName).id;
					var action = joystickMap.GetElementMapsWithAction(actionId);
					DLog.Log(string.Format("We have {0} actions with name {1}", action.Length, actionName));
					// A polled axis replaces every existing binding of the action with that one
					// axis element, so both direction rows then show the same element.
					if (info.elementType == ControllerElementType.Axis)
					{
							DLog.Log("Axis");

							joystickMap.DeleteElementMapsWithAction(actionName);

							ElementAssignment e = new ElementAssignment(info.elementIdentifierId, actionId, false);
							joystickMap.ReplaceOrCreateElementMap(e);
					}
					else //is button
					{
							DLog.Log("Button");

							// A polled button on the first row of a pair (2 for X, 4 for Y) clears
							// the action first. On the second row (3 or 5) it is only added.
							// Binding the first row and then the second leaves two button maps
							// with opposite poles.
							if (menuItem == 2 || menuItem == 4)
							{
									var lstick = joystickMap.GetElementMapsWithAction(actionId);
									DLog.Log(string.Format("We have {0} actions with name {1}", lstick.Length, actionName));

									joystickMap.DeleteElementMapsWithAction(actionName);

									lstick = joystickMap.GetElementMapsWithAction(actionId);
									DLog.Log(string.Format("We have {0} actions with name {1}", lstick.Length, actionName));
							}

							ElementAssignment e = new ElementAssignment(info.elementIdentifierId, actionId, pole);
							joystickMap.CreateElementMap(e);
					}
			}
			else
			{
					int actionId = ReInput.mapping.GetAction(actionName).id;
					var action = joystickMap.GetElementMapsWithAction(actionId);
					DLog.Log(string.Format("We have {0} actions with name {1}", action.Length, actionName));
					if (action.Length > 0)
					{
							joystickMap.DeleteElementMapsWithAction(actionName);
					}

					// Any existing binding is deleted first, so the action ends up with only this
					// button on its positive range.
					joystickMap.CreateElementMap(actionId, pole, info.elementIdentifierId, ControllerElementType.Button, AxisRange.Positive, false);
			}
	}

	/// <summary>
	/// Writes the player's joystick ids and every element of every map to DLog. It only reads
	/// state.
	/// </summary>
	public void LogPlayerMaps(int player)
	{
			DLog.Log("--------- Logging player maps --------");
			Player p = ReInput.players.GetPlayer(player);

			DLog.Log(string.Format("Player {0} has {1} controllers", player, p.controllers.joystickCount));
			for (int i = 0; i < p.controllers.Joysticks.Count; i++)
			{
					DLog.Log(string.Format("Player {0} joystick {1}  has an id {2}", player, i, p.controllers.Joysticks[i].id));
			}

			List<ControllerMap> maps = p.controllers.maps.GetAllMaps().ToList();

			DLog.Log(string.Format("Player {0} has {1} maps", player, maps.Count));

			for (int i = 0; i < maps.Count; i++)
			{
					DLog.Log(string.Format("Map {0} : {1}", i, maps[i].controllerType));

					var maplist = maps[i].GetElementMaps();
					DLog.Log(string.Format("Map has {0} action elements", maplist.Length));

					for (int j = 0; j < maplist.Length; j++)
					{
							DLog.Log(string.Format("Element {0} - Name: {1} - Mapped(EIN): {2} - AxisContrib: {3} - AxisType: {4} - ElementType: {5} - AxisRange: {6}, - ElementIndex: {7}", j, ReInput.mapping.GetAction(maplist[j].actionId).name, maplist[j].elementIdentifierName, maplist[j].axisContribution, maplist[j].axisType, maplist[j].elementType, maplist[j].axisRange.ToString(), (int)maplist[j].elementIndex));
					}
			}
	}

	/// <summary>
	/// Returns the first KeyCode, in enum order, that went down this frame, or null. Unity's
	/// KeyCode enum also holds mouse and joystick buttons, so those can be captured as well.
	/// </summary>
	public KeyCode? FetchKey ()
	{
	  foreach (KeyCode kcode in System.Enum.GetValues(typeof(KeyCode)))
	  {
	    if (Input.GetKeyDown(kcode))
	    {
	      return kcode;
	    }
	  }
	  return null;
	}

	/// <summary>
	/// Shows only the hint object at the given index. Rows 2 to 10 map to indices 0 to 8, so
	/// buttons needs at least nine entries.
	/// </summary>
	public void SetButton(int index)
	{
			for (int i = 0; i < buttons.Count; i++)
			{
					buttons[i].gameObject.SetActive(false);
			}

			buttons[index].SetActive(true);
	}

	/// <summary>
	/// Colours every TextMeshPro text under the row label and, for every row except the last, under
	/// its value label as well.
	/// </summary>
	public void SetColor(int index, Color c)
    {
        TextMeshProUGUI[] texts = items[index].GetComponentsInChildren<TextMeshProUGUI>();
        for (int i = 0; i < texts.Length; i++)
        {
            texts[i].color = c;
        }

        if (index == items.Count - 1)
        {
        		return;
        }

        texts = itemsVal[index].GetComponentsInChildren<TextMeshProUGUI>();
        for (int i = 0; i < texts.Length; i++)
        {
            texts[i].color = c;
        }
    }
}
