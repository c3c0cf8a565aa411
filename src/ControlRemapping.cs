/*
 * Drives a Unity controls-remapping menu on top of Rewired player maps. Each frame Update does one
 * of two things: it steps through a guided setup state machine, or it moves a cursor with sticks,
 * arrow keys, the A button or space over two menus. Those menus are a main list (currentMenu 0)
 * and a per-action table (currentMenu 1). Picking a table row opens a popup, after which
 * HandleRemappingInput polls the current player's devices and passes the first pressed element to
 * RemapInput. RemapInput rewrites the first map of that device type, and PlayerChanged then
 * redraws the controller and keyboard label columns. The field currentIndex is shared: it is the
 * cursor and also tells RemapInput which action and pole to bind.
 */
using Chronos;
using Rewired;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ControlRemapping : MonoBehaviour
{	
	/// <summary>
	/// Selects the menu branch in Update: 0 is the main list in menuItems, 1 is the controls table.
	/// Any other value skips both branches.
	/// </summary>
	public int currentMenu;
	/// <summary>
	/// Cursor position. In the table, 0 is the controller row, 1 to controlsActions.Count are
	/// action rows, Count+1 is the invert row and Count+2 is the apply row. RemapInput also reads
	/// it: rows 1 and 4 bind a negative pole, and rows 1 to 4 are the halves of the left stick.
	/// </summary>
	public int currentIndex;
	/// <summary>
	/// Main menu entries by index, as handled in Update: 0 player selector, 1 open table, 2 guided
	/// setup, 3 load defaults, 4 clear joystick, 5 clear keyboard and mouse, 6 clear every player,
	/// 7 save and leave.
	/// </summary>
	public List<TextMeshProUGUI> menuItems = new List<TextMeshProUGUI>();
	/// <summary>
	/// Action names column of the table. Its Count sets how many rows EmptyMappingDisplay resets in
	/// the other two columns, so those lists need at least as many entries.
	/// </summary>
	public List<TextMeshProUGUI> controlsActions = new List<TextMeshProUGUI>();
	/// <summary>
	/// Controller bindings column, filled by PlayerChanged at indices up to 10, parallel to
	/// controlsActions.
	/// </summary>
	public List<TextMeshProUGUI> controlsController = new List<TextMeshProUGUI>();
	/// <summary>
	/// Keyboard and mouse bindings column, filled by PlayerChanged at indices up to 10, parallel to
	/// controlsActions.
	/// </summary>
	public List<TextMeshProUGUI> controlsKeyboard = new List<TextMeshProUGUI>();
	/// <summary>
	/// Value loaded into axisDelay or xAxisDelay after each cursor step. With 0.5, a held stick
	/// moves the cursor about twice a second.
	/// </summary>
	public float axisDelayTimer = 0.5f;
	/// <summary>
	/// Vertical step countdown, measured on the "Global Time" clock. A vertical step is accepted
	/// only once it is at or below zero.
	/// </summary>
	public float axisDelay = 0.03f;
	/// <summary>
	/// Horizontal counterpart of axisDelay, used for left/right changes on the selector rows.
	/// </summary>
	public float xAxisDelay = 0.03f;
	public TextMeshProUGUI controller;
	public TextMeshProUGUI invert;
	public TextMeshProUGUI applyControls;
	/// <summary>
	/// Unselected labels are drawn with Color.Lerp(white, unselectedColor, 0.6), which is 60% of
	/// the way from white toward this color.
	/// </summary>
	public Color unselectedColor;
	/// <summary>
	/// Shows the controller and element currently reported by polling all controllers. It is
	/// emptied on frames with no input.
	/// </summary>
	public TextMeshProUGUI detected;
	/// <summary>
	/// Rewired player id being edited, kept in 0..3 by Mathf.Repeat when cycled.
	/// </summary>
	public int currentPlayer;
	public Canvas popup;
	public TextMeshProUGUI popupTextTop;
	public TextMeshProUGUI popupTextBot;
	/// <summary>
	/// While true, non-setup frames go to HandleRemappingInput instead of menu navigation.
	/// </summary>
	public bool popupOpen;
	/// <summary>
	/// Non-setup frames return early until this drops below zero. RemapInput sets it back to 0.2,
	/// which gives a 0.2-second pause after each remap before input is read again.
	/// </summary>
	public float remappingTimer = 0.2f;
	/// <summary>
	/// Invert option index: 0 off, 1 X only, 2 Y only, 3 both. It matches the switch in Update and
	/// the labels set in PlayerChanged.
	/// </summary>
	private int currentInvert;
	/// <summary>
	/// Switches Update into the guided setup state machine and shows setupCanvas. RemapInput then
	/// skips closing the popup and refreshing labels.
	/// </summary>
	public bool isRunningSetup;
	/// <summary>
	/// Setup stage: 0 waits for a device, 1 is a short pause, 2 waits for a press for one action, 3
	/// pauses after a remap, 4 shows completion and 5 finishes. The default -1 and any other value
	/// do nothing.
	/// </summary>
	public int setupState = -1;
	/// <summary>
	/// Countdown in seconds, based on Time.deltaTime, that paces the setup stages. SetPopup and
	/// ClosePopup also set it to 0.5.
	/// </summary>
	private float setupTimer = 1.0f;
	public TextMeshProUGUI setup;
	public GameObject setupCanvas;
	/// <summary>
	/// Zero-based step of the guided setup, 0 to 10, used as the index into both action-name
	/// tables. A value above 10 ends setup.
	/// </summary>
	private int setupRemappingIndex;


	/// <summary>
	/// Logs the current bindings, then fills every label for the starting player via PlayerChanged.
	/// </summary>
	void Start()
	{
		LogMappings();
		LogPlayerMaps(0);
		PlayerChanged();
	}
	/// <summary>
	/// Diagnostic logging only. It names each connected joystick and counts the maps of players 0
	/// to 3 by enumerating GetAllMaps.
	/// </summary>
	public void LogMappings()
	{
		DLog.Log("ControlRemapping::LogMappings() start");
		for (int i = 0; i < ReInput.controllers.joystickCount; i++)
		{
			Debug.Log($"Joystick {i} is {ReInput.controllers.Joysticks[i].name}");
			
		}
		// GetPlayer is called for ids 0 to 3, so this expects at least four Rewired players to be
		// defined.
		for (int i = 0; i < 4; i++)
		{
			Rewired.Player player = ReInput.players.GetPlayer(i);
			int count = 0;
			foreach (var map in player.controllers.maps.GetAllMaps())
			{
				count++;
			}
			DLog.Log($"Player {i} has {count} maps");
			DLog.Log($"{player.name}");
		}
		DLog.Log("ControlRemapping::LogMappings() end");
	}
	public void ShowDetectedInput()
	{
		// PollAllControllersForFirstElement looks at every controller, not just the current
		// player's. The result shows whichever element is active this frame as "name (id)"
		// followed by the element name.
		ControllerPollingInfo info = ReInput.controllers.polling.PollAllControllersForFirstElement();
		if (info.success)
		{
			detected.text = "Input detected";
			string detectedString = string.Empty;
			detectedString += info.controllerName + " (" + info.controllerId + ")";
			detectedString += "\n";
			detectedString += info.elementIdentifierName;
			detected.text += "\n" + detectedString;
		}
		else
		{
			detected.text = string.Empty;
		}
	}
	public bool HandleRemappingInput()
	{
		// Checks devices in a fixed order: the player's joystick, then the keyboard, then the
		// mouse. The first element pressed down this frame is remapped, and the method returns
		// true. Remaining devices are not polled in that case.
		Rewired.Player player = ReInput.players.GetPlayer(currentPlayer);
		// Check joysticks
		int controllerIndex = -1;
		if (player.controllers.joystickCount != 0)
		{
			// Only the first joystick in the player's list is polled. With no joystick assigned,
			// controllerIndex stays -1 and the joystick check is skipped.
			controllerIndex = player.controllers.Joysticks.First().id;
		}

		if (controllerIndex != -1)
		{
			ControllerPollingInfo info = player.controllers.polling
				.PollControllerForFirstElementDown(ControllerType.Joystick, controllerIndex);

			if (info.success)
			{
				DLog.Log($"Successfully polled controller {controllerIndex} for input {info.elementIndex} name {info.elementIdentifierName} ein {info.elementIdentifierId}");
				RemapInput(info);
				return true;
			}
		}

		// Check keyboard
		int keyboardId = player.controllers.Keyboard.id;
		ControllerPollingInfo keyboardInfo = player.controllers.polling.PollControllerForFirstElementDown(ControllerType.Keyboard, keyboardId);
		if (keyboardInfo.success)
		{
			DLog.Log($"Successfully polled keyboard {keyboardId} for input {keyboardInfo.elementIndex} name {keyboardInfo.elementIdentifierName} ein {keyboardInfo.elementIdentifierId}");
			RemapInput(keyboardInfo);
			return true;
		}

		// Check mouse
		int mouseId = player.controllers.Keyboard.id;
		ControllerPollingInfo mouseInfo = player.controllers.polling.PollControllerForFirstElementDown(ControllerType.Mouse, mouseId);
		if (mouseInfo.success)
		{
			DLog.Log($"Successfully polled mouse {mouseId} for input {mouseInfo.elementIndex} named {mouseInfo.elementIdentifierName} ein {mouseInfo.elementIdentifierId}");

			RemapInput(mouseInfo);

			return true;
		}

		// Nothing was pressed this frame. The popup stays open and Update polls again on the next
		// frame.
		return false;
	}
	/// <summary>
	/// Removes every binding of actionId from the first map of mapType for the current player. If
	/// the player has no map of that type, nothing changes. RemapInput uses it so that keyboard and
	/// mouse never both hold the same action after a remap.
	/// </summary>
	public void ClearMapOfActions(int actionId, ControllerType mapType)
	{
		var p1Maps = ReInput.players.GetPlayer(currentPlayer).controllers.maps.GetAllMaps(mapType).ToList();
		ControllerMap map = null;
		if (p1Maps.Count > 0)
		{
			map = p1Maps[0];
		}
		if (map != null)
		{
			var actions = map.GetElementMapsWithAction(actionId);
			if (actions.Length > 0)
			{
				map.DeleteElementMapsWithAction(actionId);
			}
		}
		map = null;
	}
	//THIS IS THE MAIN LOGIC FOR REMAPPING
	public void RemapInput(ControllerPollingInfo info, string sActionId = "null")
	{
		// The literal string "null" is the default and means "use the row in currentIndex". Guided
		// setup passes an explicit action name instead.
		DLog.Log("RemapInput::sActionId - " + sActionId);
		// The row is converted to an action name first, and a non-default sActionId then overrides
		// it. Example: currentIndex 5 gives case 4 in GetActionIdFromCurrentIndex, which is "A".
		int actionId = ReInput.mapping.GetAction(GetActionIdFromCurrentIndex()).id;
		if (sActionId != "null")
		{
			actionId = ReInput.mapping.GetAction(sActionId).id;
		}
		DLog.Log("ActionID: " + actionId);
		DLog.Log(ReInput.mapping.GetAction(actionId).name);
		List<ControllerMap> p1Maps = null;
		ControllerMap map = null;
		//modifing joystick
		if (info.controllerType == ControllerType.Joystick)
		{
			//modifing an axis
			Pole p = Pole.Positive;
			//add negative poles if axis is not a trigger
			if (currentIndex == 1 || currentIndex == 4) { p = Pole.Negative; }
			// Rows 1 to 4 are the four directions of the left stick: 1 is X negative, 2 is X
			// positive, 3 is Y positive and 4 is Y negative. An axis input replaces all of the
			// action's bindings with a single axis binding. A button replaces only the bindings on
			// its own pole, plus any axis binding, so the opposite direction is kept.
			if (currentIndex == 1 || currentIndex == 2 || currentIndex == 3 || currentIndex == 4)
			{
				p1Maps = ReInput.players.GetPlayer(currentPlayer).controllers.maps.GetAllMaps(ControllerType.Joystick).ToList();
				map = null;
				if (p1Maps.Count > 0)
				{
					map = p1Maps[0];
				}
				if (map != null)
				{
					// An axis covers both directions by itself, so every earlier binding of the
					// action is deleted before it is added.
					if (info.elementType == ControllerElementType.Axis)
					{
						DLog.Log("Trying to assign an axis");
						map.DeleteElementMapsWithAction(actionId);
						ElementAssignment assignment = new ElementAssignment(
							info.elementIdentifierId,
							actionId,
							false);
						map.ReplaceOrCreateElementMap(assignment);
					}
					else if (info.elementType == ControllerElementType.Button)
					{
						DLog.Log("Trying to assign a button: " + info.elementIdentifierId + " : " + info.elementIdentifierName + " : " + p);
						DLog.Log("CurrentIndex: " + currentIndex);
						// Example: row 1 with a button press deletes any axis binding and any
						// negative-pole binding of Left Stick X. An existing positive-pole button
						// is kept, and the new button is then added on the negative pole.
						var actions = map.GetElementMapsWithAction(actionId);
						for (int i = 0; i < actions.Length; i++)
						{
							if (actions[i].elementType == ControllerElementType.Axis)
							{
								map.DeleteElementMap(actions[i].id);
							}
							if (actions[i].axisContribution == p)
							{
								map.DeleteElementMap(actions[i].id);
							}
						}

						var assignment = new ElementAssignment(info.elementIdentifierId, actionId, p);
						map.CreateElementMap(assignment);
					}
				}
			}
			//if we are modifying something else, just create it as the original assignment
			else
			{
				// Rows past 4 are single buttons: all bindings of the action are removed and one
				// new element is bound. An axis gets the full range, a button the positive range,
				// and the pole comes from the polled element.
				p1Maps = ReInput.players.GetPlayer(currentPlayer).controllers.maps.GetAllMaps(ControllerType.Joystick).ToList();
				map = null;
				if (p1Maps.Count > 0)
				{
					map = p1Maps[0];
				}
				if (map != null)
				{
					var actions = map.GetElementMapsWithAction(actionId);
					if (actions.Length > 0)
					{
						var delete = map.DeleteElementMapsWithAction(actionId);
					}
					AxisRange a = AxisRange.Full;
					if (info.elementType == ControllerElementType.Axis)
					{
						a = AxisRange.Full;
					}
					else
					{
						a = AxisRange.Positive;
					}
					bool b = map.CreateElementMap(actionId, info.axisPole, info.elementIdentifierId, info.elementType, a);
					DLog.Log($"Success mapping control? {b}");
				}
			}
		}
		//assign keyboard
		else if (info.controllerType == ControllerType.Keyboard)
		{
			// The mouse copy of the action is removed first, so after a key is bound the action
			// lives only on the keyboard.
			ClearMapOfActions(actionId, ControllerType.Mouse);
			p1Maps = ReInput.players.GetPlayer(currentPlayer).controllers.maps.GetAllMaps(ControllerType.Keyboard).ToList();
			map = null;
			if (p1Maps.Count > 0)
			{
				map = p1Maps[0];
			}
			if (map != null)
			{
				var actions = map.GetElementMapsWithAction(actionId);
				if (actions.Length > 0)
				{
					// Every key for the action is deleted here. The actions array was read before
					// the delete, so it still lists the previous keys for the restore loop below.
					var delete = map.DeleteElementMapsWithAction(actionId);
				}
				Pole p = Pole.Positive;
				if (currentIndex == 1 || currentIndex == 4) { p = Pole.Negative; }
				bool b = map.CreateElementMap(actionId, p, info.keyboardKey, ModifierKeyFlags.None);
				// For stick rows, the first old key on the opposite pole is re-created, so the
				// other direction survives. Example: Move Right (row 2) had A on negative and
				// Right on positive. Pressing D deletes both, adds D on positive, and re-adds A on
				// negative.
				if (currentIndex == 1 || currentIndex == 2 || currentIndex == 3 || currentIndex == 4)
				{
					for (int i = 0; i < actions.Length; i++)
					{
						if (actions[i].axisContribution != p)
						{
							map.CreateElementMap(actionId, actions[i].axisContribution, actions[i].keyCode, ModifierKeyFlags.None);
							break;
						}
					}
				}
				DLog.Log($"Success mapping control? {b}");
			}
		}
		//assign mouse
		else if (info.controllerType == ControllerType.Mouse)
		{
			// The keyboard copy of the action is removed first, so after a mouse element is bound
			// the action lives only on the mouse.
			ClearMapOfActions(actionId, ControllerType.Keyboard);
			p1Maps = ReInput.players.GetPlayer(currentPlayer).controllers.maps.GetAllMaps(ControllerType.Mouse).ToList();
			DLog.Log("RemapInput::Mouse maps count: " + p1Maps.Count);
			map = null;
			if (p1Maps.Count > 0)
			{
				map = p1Maps[0];
			}
			if (map != null)
			{
				var actions = map.GetElementMapsWithAction(actionId);
				if (actions.Length > 0)
				{
					var delete = map.DeleteElementMapsWithAction(actionId);
				}
				// Mouse axes are bound over the full range on the positive pole. Mouse buttons get
				// the positive range, and a negative pole only for rows 1 and 4.
				AxisRange a = AxisRange.Full;
				if (info.elementType == ControllerElementType.Axis)
				{
					a = AxisRange.Full;
				}
				else
				{
					a = AxisRange.Positive;
				}
				//add negative poles if axis is not a trigger
				Pole p = Pole.Positive;
				if (info.elementType == ControllerElementType.Button)
				{
					if (currentIndex == 1 || currentIndex == 4) { p = Pole.Negative; }

				}
				bool b = map.CreateElementMap(actionId, p, info.elementIdentifierId, info.elementType, a);
				DLog.Log($"Success mapping control? {b}");
			}
		}
		map = null;

		// During guided setup the popup and label refresh are skipped. The setup state machine
		// keeps control and calls PlayerChanged in its last state.
		if (!isRunningSetup)
		{
			ClosePopup();
			PlayerChanged();
			remappingTimer = 0.2f;
		}
	}
	/// <summary>
	/// Converts a table row into a Rewired action name. Row 0 is the controller row, so row n uses
	/// case n-1. Rows 1 and 2 both give Left Stick X and rows 3 and 4 both give Left Stick Y. Any
	/// row outside 1 to 11 gives an empty string.
	/// </summary>
	public string GetActionIdFromCurrentIndex()
	{
		switch (currentIndex - 1)
		{
			case 0:
				return "Left Stick X";
		case 1:
			return "Left Stick X";
		case 2:
			return "Left Stick Y";
		case 3:
			return "Left Stick Y";
		case 4:
			return "A";
		case 5:
			return "B";
		case 6:
			return "X";
		case 7:
			return "Y";
		case 8:
			return "Right Stick X";
		case 9:
			return "Right Stick Y";
		case 10:
			return "Start";
		default:
			return string.Empty;
		}
	}
	/// <summary>
	/// Walks every KeyCode value and returns the first one pressed down this frame, or null if none
	/// is.
	/// </summary>
	public KeyCode? FetchKey()
	{
		foreach (KeyCode kcode in Enum.GetValues(typeof(KeyCode)))
			if (Input.GetKeyDown(kcode))
				return kcode;
		return null;
	}
	/// <summary>
	/// Zero-based display names for popup and setup text, in the same order as GetActionString.
	/// Index n therefore gives the label and the action name of the same row. Out-of-range indices
	/// return "error".
	/// </summary>
	string GetActionStringFromRemappingIndex(int remappingIndex)
	{
		switch (remappingIndex)
		{
			case 0:
				return "Move Left";
			case 1:
				return "Move Right";
			case 2:
				return "Move Up";
			case 3:
				return "Move Down";
			case 4:
				return "Jump";
			case 5:
				return "Pickup/Use";
			case 6:
				return "Punch";
			case 7:
				return "Kick";
			case 8:
				return "Rotate Camera X";
			case 9:
				return "Rotate Camera Y";
			case 10:
				return "Pause";
			default:
				return "error";
		}
	}
	/// <summary>
	/// Zero-based form of GetActionIdFromCurrentIndex. Example: index 4 gives "A" here, while
	/// GetActionIdFromCurrentIndex needs currentIndex 5 for the same action.
	/// </summary>
	string GetActionString(int remappingIndex)
	{
		switch (remappingIndex)
		{
			case 0:
				return "Left Stick X";
		case 1:
			return "Left Stick X";
		case 2:
			return "Left Stick Y";
		case 3:
			return "Left Stick Y";
		case 4:
			return "A";
		case 5:
			return "B";
		case 6:
			return "X";
		case 7:
			return "Y";
		case 8:
			return "Right Stick X";
		case 9:
			return "Right Stick Y";
		case 10:
			return "Start";
		default:
			return "error";
		}
	}
	void Update()
	{
		// Debug shortcut: the 0 key on the top row dumps the current player's maps to the log.
		if (Input.GetKeyDown(KeyCode.Alpha0))
		{
			LogPlayerMaps(currentPlayer);
		}
		if (isRunningSetup)
		{
			setupCanvas.gameObject.SetActive(true);
			switch (setupState)
			{
				// Waits one second, then takes the next active element from any controller as the
				// device to configure. It then resets the player's bindings and moves to state 1.
				case 0:
					setupTimer -= Time.deltaTime;
					if (setupTimer > 0)
					{
						setup.text = "Waiting...";
					}
					else
					{
						setup.text = "Press any key on the input device you would like to map";
						ControllerPollingInfo info = ReInput.controllers.polling.PollAllControllersForFirstElement();
						if (info.success)
						{
							setupState = 1;
							setupTimer = 1.0f;
							// RemapInput picks the pole from currentIndex, so setup keeps it one
							// ahead of setupRemappingIndex. Step 0 is row 1, step 3 is row 4, and
							// so on.
							currentIndex = 1;
							LogPlayerMaps(currentPlayer);
							// Clears every binding of the player before remapping starts. Player 0
							// is the exception: its keyboard and mouse maps are left as they are.
							var p1Maps = ReInput.players.GetPlayer(currentPlayer).controllers.maps.GetAllMaps().ToList();
							for (int i = 0; i < p1Maps.Count; i++)
							{
								if (currentPlayer == 0)
								{
									if (p1Maps[i].controllerType == ControllerType.Keyboard || p1Maps[i].controllerType == ControllerType.Mouse)
									{
										continue;
									}
								}
								p1Maps[i].ClearElementMaps();
							}
							if (info.controllerType == ControllerType.Joystick)
							{
								setup.text = $"Player {currentPlayer + 1} assigned joystick: {info.controllerName} ({info.controllerId})";
								// When a joystick was pressed, all joysticks are removed from the
								// player and only the pressed one is added. For keyboard or mouse
								// no controller assignment changes.
								ReInput.players.GetPlayer(currentPlayer).controllers.ClearControllersOfType(ControllerType.Joystick);
								ReInput.players.GetPlayer(currentPlayer).controllers.AddController(ReInput.controllers.GetJoystick(info.controllerId), false);
							}
							else
							{
								setup.text = $"Player {currentPlayer + 1} assigned keyboard and mouse";
							}
						}
					}
					break;
				case 1:
					// One-second pause before the first prompt. setupRemappingIndex is reset on
					// every frame of this state, so setup always begins at step 0.
					setupTimer -= Time.deltaTime;
					if (setupTimer <= 0)
					{
						setupState = 2;
					}
					setupRemappingIndex = 0;
					break;
				case 2:
					// Polls joystick, keyboard and mouse in the same order as
					// HandleRemappingInput. Each hit calls RemapInput with the explicit action
					// name of the current step, shows the result, advances the step and moves to
					// state 3.
					setup.text = "Press the key you want to remap to <color #66FF66>[" + GetActionStringFromRemappingIndex(setupRemappingIndex) + "]</color> \n Waiting for user input...";

					Rewired.Player player = ReInput.players.GetPlayer(currentPlayer);
					// Check joysticks
					int controllerIndex = -1;
					if (player.controllers.joystickCount != 0)
					{
						controllerIndex = player.controllers.Joysticks.First().id;
					}

					if (controllerIndex != -1)
					{
						ControllerPollingInfo info = player.controllers.polling
							.PollControllerForFirstElementDown(ControllerType.Joystick, controllerIndex);
						if (info.success)
						{
							DLog.Log("remapping " + GetActionStringFromRemappingIndex(setupRemappingIndex));
							DLog.Log($"Successfully polled controller {controllerIndex} for input {info.elementIndex} name {info.elementIdentifierName} ein {info.elementIdentifierId}");
							RemapInput(info, GetActionString(setupRemappingIndex));
							setupState = 3;
							setup.text = "Remapped <color #66FF66>[" + GetActionStringFromRemappingIndex(setupRemappingIndex) + "]</color> to <color #66FF66>[" + info.elementIdentifierName + "]</color>";
							setupRemappingIndex++;
							currentIndex++;
							setupTimer = 1.0f;
						}
					}

					// Check keyboard
					int keyboardId = player.controllers.Keyboard.id;
					ControllerPollingInfo keyboardInfo = player.controllers.polling.PollControllerForFirstElementDown(ControllerType.Keyboard, keyboardId);
					if (keyboardInfo.success)
					{
						DLog.Log("remapping " + GetActionStringFromRemappingIndex(setupRemappingIndex));
						DLog.Log($"Successfully polled keyboard {keyboardId} for input {keyboardInfo.elementIndex} name {keyboardInfo.elementIdentifierName} ein {keyboardInfo.elementIdentifierId}");
						RemapInput(keyboardInfo, GetActionString(setupRemappingIndex));
						setupState = 3;
						setup.text = "Remapped <color #66FF66>[" + GetActionStringFromRemappingIndex(setupRemappingIndex) + "]</color> to <color #66FF66>[" + keyboardInfo.elementIdentifierName + "]</color>";
						setupRemappingIndex++;
						currentIndex++;
						setupTimer = 1.0f;
					}

					// Check mouse
					int mouseId = player.controllers.Keyboard.id;
					ControllerPollingInfo mouseInfo = player.controllers.polling.PollControllerForFirstElementDown(ControllerType.Mouse, mouseId);
					if (mouseInfo.success)
					{
						DLog.Log("remapping " + GetActionStringFromRemappingIndex(setupRemappingIndex));
						DLog.Log($"Successfully polled mouse {mouseId} for input {mouseInfo.elementIndex} named {mouseInfo.elementIdentifierName} ein {mouseInfo.elementIdentifierId}");

						RemapInput(mouseInfo, GetActionString(setupRemappingIndex));
						setupState = 3;
						setup.text = "Remapped <color #66FF66>[" + GetActionStringFromRemappingIndex(setupRemappingIndex) + "]</color> to <color #66FF66>[" + mouseInfo.elementIdentifierName + "]</color>";
						setupRemappingIndex++;
						currentIndex++;
						setupTimer = 1.0f;
					}
					break;
				case 3:
					// Waits one second after a remap, then asks for the next action. Example:
					// after step 10 is remapped, setupRemappingIndex becomes 11, which is above
					// 10, so setup moves to state 4.
					setupTimer -= Time.deltaTime;
					if (setupTimer <= 0)
					{
						if (setupRemappingIndex > 10)
						{
							setupState = 4;
							setupTimer = 1.0f;
						}
						else
						{
							setupState = 2;
						}
					}
					break;
				case 4:
					// Shows the completion text for one second.
					setupTimer -= Time.deltaTime;
					setup.text = "Remapping complete";
					if (setupTimer < 0)
					{
						setupState = 5;
					}
					break;
				case 5:
					// Redraws the labels and leaves setup. setupState stays 5 until the setup menu
					// entry sets it back to 0.
					PlayerChanged();
					LogPlayerMaps(currentPlayer);
					isRunningSetup = false;
					break;
				default:
					break;
			}
		}
		else
		{
			// Normal menu mode: the setup canvas is hidden and input waits for the remapping
			// cooldown to expire.
			setupCanvas.gameObject.SetActive(false);
			remappingTimer -= Time.deltaTime;
			if (remappingTimer >= 0)
			{
				return;
			}
			if (popupOpen)
			{
				// While the popup is open, the whole frame is spent polling for a new binding, so
				// navigation and selection are skipped.
				HandleRemappingInput();
				return;
			}

			ShowDetectedInput();

			// Navigation delays run on the Chronos "Global Time" clock, not on Time.deltaTime like
			// the setup timers.
			float timeDelta = Timekeeper.instance.Clock("Global Time").deltaTime;

			float z = 0f;
			float x = 0f;
			int yInput = 0;
			int xInput = 0;
			axisDelay -= timeDelta;
			xAxisDelay -= timeDelta;
			bool upKey = Input.GetKeyDown(KeyCode.UpArrow);
			bool downKey = Input.GetKeyDown(KeyCode.DownArrow);
			bool leftKey = Input.GetKeyDown(KeyCode.LeftArrow);
			bool rightKey = Input.GetKeyDown(KeyCode.RightArrow);
			bool spaceKey = Input.GetKeyDown(KeyCode.Space);

			// The left stick of players 0 to 3 is read through ControllerInput, with a threshold
			// of 0.75. Stick down (z at or below -0.75) gives yInput +1, which moves the cursor
			// down the list, and stick up gives -1. Stick left gives xInput +1 and right gives -1.
			// Once yInput is set, later sources cannot change it, and no horizontal input is taken
			// in that frame.
			for (int i = 0; i < 4; i++)
			{
				z = ControllerInput.instance.GetAxis("Left Stick Y", i);
				x = ControllerInput.instance.GetAxis("Left Stick X", i);
				if (axisDelay <= 0 && yInput == 0)
				{
					if (z <= -0.75f)
					{
						yInput = 1;
						axisDelay = axisDelayTimer;
					}
					else if (z >= 0.75f)
					{
						yInput = -1;
						axisDelay = axisDelayTimer;
					}
				}
				if (xAxisDelay <= 0 && yInput == 0)
				{
					if (x <= -0.75f)
					{
						xInput = 1;
						xAxisDelay = axisDelayTimer;
					}
					else if (x >= 0.75f)
					{
						xInput = -1;
						xAxisDelay = axisDelayTimer;
					}
				}
			}

			// The Rewired system player's left stick is checked with the same thresholds and the
			// same priority.
			z = ReInput.players.SystemPlayer.GetAxis("Left Stick Y");
			x = ReInput.players.SystemPlayer.GetAxis("Left Stick X");
			if (axisDelay <= 0 && yInput == 0)
			{
				if (z <= -0.75f)
				{
					yInput = 1;
					axisDelay = axisDelayTimer;
				}
				else if (z >= 0.75f)
				{
					yInput = -1;
					axisDelay = axisDelayTimer;
				}
			}
			if (xAxisDelay <= 0 && yInput == 0)
			{
				if (x <= -0.75f)
				{
					xInput = 1;
					xAxisDelay = axisDelayTimer;
				}
				else if (x >= 0.75f)
				{
					xInput = -1;
					xAxisDelay = axisDelayTimer;
				}
			}

			// Arrow keys count only on the frame they go down, and they still respect the delays.
			// Down and left act like stick down and left.
			if (axisDelay <= 0 && yInput == 0)
			{
				if (downKey)
				{
					yInput = 1;
					axisDelay = axisDelayTimer;
				}
				else if (upKey)
				{
					yInput = -1;
					axisDelay = axisDelayTimer;
				}
			}
			if (xAxisDelay <= 0 && yInput == 0)
			{
				if (leftKey)
				{
					xInput = 1;
					xAxisDelay = axisDelayTimer;
				}
				else if (rightKey)
				{
					xInput = -1;
					xAxisDelay = axisDelayTimer;
				}
			}

			if (yInput != 0 || xInput != 0)
			{
				AudioManager.instance.PlayUIRollover(Camera.main.transform, 0.5f);
			}
			// Vertical movement is applied before wrapping. Each menu branch below wraps the value
			// to its own length.
			currentIndex += yInput;

			// Confirmation comes from A on any of the four players, A on the system player, or the
			// space bar.
			bool ok = false;

			for (int i = 0; i < 4; i++)
			{
				if (ControllerInput.instance.GetButtonDown("A", i))
				{
					ok = true;
				}
			}

			if (ReInput.players.SystemPlayer.GetButtonDown("A"))
			{
				ok = true;
			}


			if (spaceKey)
			{
				ok = true;
			}

			if (currentMenu == 0)
			{
				if (!isRunningSetup)
				{
					// Wraps the cursor over the main menu. Example with 8 entries: -1 becomes 7
					// and 8 becomes 0.
					currentIndex = (int)Mathf.Repeat(currentIndex, menuItems.Count);
				}

				ColorTextList(Color.Lerp(Color.white, unselectedColor, 0.6f), menuItems);
				ColorTextListElement(Color.white, menuItems[currentIndex]);
				applyControls.color = Color.Lerp(Color.white, unselectedColor, 0.6f);
				controller.color = Color.Lerp(Color.white, unselectedColor, 0.6f);
				invert.color = Color.Lerp(Color.white, unselectedColor, 0.6f);
				ColorTextList(Color.Lerp(Color.white, unselectedColor, 0.6f), controlsActions);
				ColorTextList(Color.Lerp(Color.white, unselectedColor, 0.6f), controlsController);
				ColorTextList(Color.Lerp(Color.white, unselectedColor, 0.6f), controlsKeyboard);

				// Left/right on the player selector changes currentPlayer. Left subtracts 1, so
				// player 0 wraps to 3 and the label reads "< Player 4 >".
				if (currentIndex == 0 && (xInput != 0))
				{
					currentPlayer -= xInput;
					currentPlayer = (int)Mathf.Repeat(currentPlayer, 4);
					menuItems[0].text = "< Player " + (currentPlayer + 1) + " >";
					PlayerChanged();
				}
			}
			else if (currentMenu == 1)
			{
				// The table has controlsActions.Count + 3 positions: the controller row, each
				// action row, the invert row and the apply row. With 11 actions, that is 0 to 13.
				currentIndex = (int)Mathf.Repeat(currentIndex, controlsActions.Count + 3);

				if (currentIndex == 0)
				{
					controller.color = Color.white;

					invert.color = Color.Lerp(Color.white, unselectedColor, 0.6f);
					applyControls.color = Color.Lerp(Color.white, unselectedColor, 0.6f);
					ColorTextList(Color.Lerp(Color.white, unselectedColor, 0.6f), controlsActions);
					ColorTextList(Color.Lerp(Color.white, unselectedColor, 0.6f), controlsController);
					ColorTextList(Color.Lerp(Color.white, unselectedColor, 0.6f), controlsKeyboard);

					if (xInput != 0)
					{
						// Before cycling, the player's joystick maps are reduced to one. With no
						// map and a joystick connected, the first connected joystick is added and
						// sanitized is set. With several maps, they are replaced by the first
						// connected joystick.
						int joystickCount = ReInput.controllers.joystickCount;
						int p1mapCount = ReInput.players.GetPlayer(currentPlayer).controllers.maps.GetAllMaps(ControllerType.Joystick).Count();
						DLog.Log($"Player {currentPlayer} has {p1mapCount} maps, total of {joystickCount} controllers");
						var sanitized = false;
						if (p1mapCount == 0)
						{
							if (joystickCount != 0)
							{
								DLog.Log($"Player {currentPlayer} had no joysticks, but there is one connected that we want to manually assign...");
								ReInput.players.GetPlayer(currentPlayer).controllers.AddController(ReInput.controllers.Joysticks[0], false);
								sanitized = true;
							}

						}
						else if (p1mapCount == 1)
						{
							//all is well - we have one map
						}
						else
						{
							//clear out any maps assigned and pick only the ones that are applicable 
							ReInput.players.GetPlayer(currentPlayer).controllers.ClearControllersOfType(ControllerType.Joystick);
							ReInput.players.GetPlayer(currentPlayer).controllers.AddController(ReInput.controllers.Joysticks[0], false);
						}
						DLog.Log("Sanitized controllers maps, we now have assigned total: " + ReInput.players.GetPlayer(currentPlayer).controllers.maps.GetAllMaps(ControllerType.Joystick).Count());
						DLog.Log("This should always be 1, unless we have no joysticks connected");

						// Cycling is skipped on the step that just added a joystick. Example with
						// 3 joysticks: position 2 plus 1 wraps to 0.
						if (!sanitized && joystickCount != 0)
						{
							// Finds where the player's current joystick sits among all connected
							// joysticks. It then moves one step by xInput, wrapping at
							// joystickCount, and assigns that joystick in its place.
							int position = ReInput.controllers.Joysticks.IndexOf(ReInput.controllers.GetJoystick(ReInput.players.GetPlayer(currentPlayer).controllers.maps.GetAllMaps(ControllerType.Joystick).ToList()[0].controllerId));
							position += xInput;
							position = (int)Mathf.Repeat(position, ReInput.controllers.joystickCount);
							ReInput.players.GetPlayer(currentPlayer).controllers.ClearControllersOfType(ControllerType.Joystick);
							ReInput.players.GetPlayer(currentPlayer).controllers.AddController(ReInput.controllers.Joysticks[position], false);
							PlayerChanged();
						}

						// After any left/right change on this row, every joystick binding of the
						// player is cleared. The newly selected joystick therefore starts with no
						// bindings.
						var p1Maps = ReInput.players.GetPlayer(currentPlayer).controllers.maps.GetAllMaps().ToList();
						for (int i = 0; i < p1Maps.Count; i++)
						{
							if (p1Maps[i].controllerType == ControllerType.Joystick)
							{
								p1Maps[i].ClearElementMaps();
							}
						}
						PlayerChanged();
					}
				}
				else if (currentIndex == controlsActions.Count + 1)
				{
					// Invert row. Left/right steps through the four invert options and writes them
					// to the joystick maps with SetInverts.
					applyControls.color = Color.Lerp(Color.white, unselectedColor, 0.6f);
					invert.color = Color.white;

					if (xInput != 0)
					{
						// Left subtracts 1 and right adds 1, wrapped to 0..3. Example: OFF (0)
						// with right gives 1, which inverts X only. With left it gives 3, which
						// inverts both.
						currentInvert -= xInput;
						currentInvert = (int)Mathf.Repeat(currentInvert, 4);
						switch (currentInvert)
						{
							case 0:
								SetInverts(false, false);
								break;
							case 1:
								SetInverts(true, false);
								break;
							case 2:
								SetInverts(false, true);
								break;
							case 3:
								SetInverts(true, true);
								break;
							default:
								break;
						}

						PlayerChanged();
					}

					controller.color = Color.Lerp(Color.white, unselectedColor, 0.6f);
					ColorTextList(Color.Lerp(Color.white, unselectedColor, 0.6f), controlsActions);
					ColorTextList(Color.Lerp(Color.white, unselectedColor, 0.6f), controlsController);
					ColorTextList(Color.Lerp(Color.white, unselectedColor, 0.6f), controlsKeyboard);
				}
				else if (currentIndex == controlsActions.Count + 2)
				{
					// Apply row. Confirming here returns to the main menu.
					applyControls.color = Color.white;
					invert.color = Color.Lerp(Color.white, unselectedColor, 0.6f);
					controller.color = Color.Lerp(Color.white, unselectedColor, 0.6f);
					ColorTextList(Color.Lerp(Color.white, unselectedColor, 0.6f), controlsActions);
					ColorTextList(Color.Lerp(Color.white, unselectedColor, 0.6f), controlsController);
					ColorTextList(Color.Lerp(Color.white, unselectedColor, 0.6f), controlsKeyboard);
				}
				else
				{
					applyControls.color = Color.Lerp(Color.white, unselectedColor, 0.6f);
					controller.color = Color.Lerp(Color.white, unselectedColor, 0.6f);
					invert.color = Color.Lerp(Color.white, unselectedColor, 0.6f);
					ColorTextList(Color.Lerp(Color.white, unselectedColor, 0.6f), controlsActions);
					ColorTextList(Color.Lerp(Color.white, unselectedColor, 0.6f), controlsController);
					ColorTextList(Color.Lerp(Color.white, unselectedColor, 0.6f), controlsKeyboard);
					// Action row n maps to list index n-1 in all three columns, so that one row is
					// highlighted across the table.
					ColorTextListElement(Color.white, controlsActions[currentIndex - 1]);
					ColorTextListElement(Color.white, controlsController[currentIndex - 1]);
					ColorTextListElement(Color.white, controlsKeyboard[currentIndex - 1]);
				}
			}

			if (ok)
			{
				if (currentMenu == 0)
				{
					if (currentIndex == 0)
					{

					}
					if (currentIndex == 1)
					{
						// Opens the table with the cursor on the controller row. The return stops
						// the same press from being handled by the table code this frame.
						currentMenu = 1;
						currentIndex = 0;
						return;
					}

					if (currentIndex == 2)
					{
						// Starts guided setup. The next frame enters the state machine at state 0
						// with a one-second wait.
						isRunningSetup = true;
						setupState = 0;
						setupTimer = 1.0f;
					}

					if (currentIndex == 3)
					{
						DLog.Log("Restoring controls to defaults");
						Rewired.Player player = ReInput.players.GetPlayer(currentPlayer);
						// Reloads the default keyboard, mouse and joystick maps for the current
						// player only.
						player.controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
						player.controllers.maps.LoadDefaultMaps(ControllerType.Mouse);
						player.controllers.maps.LoadDefaultMaps(ControllerType.Joystick);
						PlayerChanged();
					}

					// Clears the player's joystick bindings but keeps the joystick assigned.
					if (currentIndex == 4)
					{
						DLog.Log("Clearing joystick");
						var p1Maps = ReInput.players.GetPlayer(currentPlayer).controllers.maps.GetAllMaps().ToList();
						for (int i = 0; i < p1Maps.Count; i++)
						{
							if (p1Maps[i].controllerType == ControllerType.Joystick)
							{
								p1Maps[i].ClearElementMaps();
							}
						}
						PlayerChanged();
					}

					if (currentIndex == 5)
					{
						DLog.Log("Clearing keyboard and mouse");
						// Keyboard and mouse bindings are cleared only for players other than 0.
						// For player 0 this entry just refreshes and logs.
						if (currentPlayer != 0)
						{
							var p1Maps = ReInput.players.GetPlayer(currentPlayer).controllers.maps.GetAllMaps().ToList();
							for (int i = 0; i < p1Maps.Count; i++)
							{

								DLog.Log("ControllerType:  " + p1Maps[i].controllerType);
								if (p1Maps[i].controllerType == ControllerType.Keyboard || p1Maps[i].controllerType == ControllerType.Mouse)
								{
									p1Maps[i].ClearElementMaps();
								}
							}
						}
						PlayerChanged();
						LogPlayerMaps(currentPlayer);
					}

					if (currentIndex == 6)
					{
						// Clears all bindings of players 0 to 3. Player 0 keeps its keyboard and
						// mouse maps, as in guided setup.
						for (int i = 0; i < 4; i++)
						{
							var p1Maps = ReInput.players.GetPlayer(i).controllers.maps.GetAllMaps().ToList();
							for (int j = 0; j < p1Maps.Count; j++)
							{
								if (i == 0)
								{
									if (p1Maps[j].controllerType == ControllerType.Keyboard || p1Maps[j].controllerType == ControllerType.Mouse)
									{
										continue;
									}
								}
								p1Maps[j].ClearElementMaps();
							}
						}
						PlayerChanged();
					}

					if (currentIndex == 7)
					{
						// Saves through Rewired's user data store and requests the next scene.
						// Nothing happens if a level load is already in progress.
						if (!TransitionManager.instance.isLoadingLevel)
						{
							ReInput.userDataStore.Save();
							TransitionManager.instance.LoadSceneRequest("CharacterSetupScene");
						}
					}
				}
				else if (currentMenu == 1)
				{
					// Opens the remapping popup for an action row. SetPopup takes the zero-based
					// index, while RemapInput later reads the one-based row still held in
					// currentIndex.
					if (currentIndex >= 1 && currentIndex <= controlsActions.Count)
					{
						SetPopup(currentIndex - 1);
					}
					if (currentIndex == controlsActions.Count + 2)
					{
						// Back on the main menu, the cursor lands on entry 1, the entry that opens
						// this table.
						currentMenu = 0;
						currentIndex = 1;
						return;
					}
				}
			}
		}
	}
	/// <summary>
	/// The parameter hides the currentIndex field and is used only for the popup text. Setting
	/// popupOpen makes the following frames poll for a new binding.
	/// </summary>
	public void SetPopup(int currentIndex)
	{
		popupTextTop.text = "Remapping [" + GetActionStringFromRemappingIndex(currentIndex) + "]";
		popupTextBot.text = "Waiting for input, Press any key...";
		popupOpen = true;
		popup.gameObject.SetActive(true);
		setupTimer = 0.5f;
	}
	/// <summary>
	/// Hides the popup so Update returns to menu navigation. RemapInput calls it after each remap
	/// outside setup.
	/// </summary>
	public void ClosePopup()
	{
		popupOpen = false;
		popup.gameObject.SetActive(false);
		setupTimer = 0.5f;
	}
	public void SetInverts(bool x, bool y)
	{
		// Sets the invert flag on every Left Stick X and Left Stick Y binding in all of the
		// player's joystick maps, axes and buttons alike.
		Rewired.Player player = ReInput.players.GetPlayer(currentPlayer);
		List<ControllerMap> p1Maps = player.controllers.maps.GetAllMaps(ControllerType.Joystick).ToList();
		for (int i = 0; i < p1Maps.Count; i++)
		{
			var actions = p1Maps[i].GetElementMapsWithAction("Left Stick X");
			for (int j = 0; j < actions.Length; j++)
			{
				actions[j].invert = x;
			}
			actions = p1Maps[i].GetElementMapsWithAction("Left Stick Y");
			for (int j = 0; j < actions.Length; j++)
			{
				actions[j].invert = y;
			}
		}
	}
	public void PlayerChanged()
	{
		// Redraws the table for currentPlayer. Both columns are reset to "-" first, so any binding
		// not found stays "-". The controller column comes from the first joystick map and the
		// keyboard column from the first keyboard and mouse maps. The controller label, invert
		// label and currentInvert are updated to match.
		EmptyMappingDisplay(0);
		EmptyMappingDisplay(1);

		bool hasMapping = true;
		bool invertX = false;
		bool invertY = false;
		List<ControllerMap> p1Maps = ReInput.players.GetPlayer(currentPlayer).controllers.maps.GetAllMaps(ControllerType.Joystick).ToList();
		ControllerMap map = null;
		ActionElementMap[] actions = null;
		if (p1Maps.Count != 0)
		{
			map = p1Maps[0];
			actions = map.GetElementMapsWithAction("Left Stick X");
			// With no Left Stick X binding on the joystick, the whole controller column is treated
			// as unmapped and stays "-".
			if (actions.Length == 0)
			{
				hasMapping = false;
			}
			// Looks the joystick up by the map's controllerId.
			controller.text = $"< Assigned: {ReInput.controllers.GetJoystick(map.controllerId).name} - id: {ReInput.controllers.GetJoystick(map.controllerId).id} >";
		}
		else
		{
			hasMapping = false;
			controller.text = $"Assigned: No Controller";
		}

		if (!hasMapping)
		{
			EmptyMappingDisplay(0);
		}
		else
		{
			DLog.Log("Number of Left Stick X elements; " + actions.Length);
			if (actions != null)
			{
				// An axis binding is preferred. It fills both Move Left and Move Right and
				// supplies invertX. Without an axis, button bindings are used: negative pole to
				// row 0 and positive to row 1, matching the poles RemapInput uses for rows 1 and
				// 2.
				int axisElementIndex = -1;
				for (int i = 0; i < actions.Length; i++)
				{
					if(actions[i].elementType == ControllerElementType.Axis)
					{
						axisElementIndex = i;
						break;
					}
				}
				if(axisElementIndex != -1) {
					controlsController[0].text = $"{actions[axisElementIndex].elementIdentifierName}";
					controlsController[1].text = $"{actions[axisElementIndex].elementIdentifierName}";
					invertX = actions[axisElementIndex].invert;
				}
				else
				{
					for (int i = 0; i < actions.Length; i++)
					{
						if (actions[i].elementType == ControllerElementType.Button)
						{
							if (actions[i].axisContribution == Pole.Negative)
							{
								controlsController[0].text = $"{actions[i].elementIdentifierName}";
							}
							else
							{
								controlsController[1].text = $"{actions[i].elementIdentifierName}";
							}
						}
					}
				}
				
				
			}

			actions = map.GetElementMapsWithAction("Left Stick Y");
			DLog.Log("Number of Left Stick Y elements; " + actions.Length);
			if (actions != null)
			{
				// Same as Left Stick X, except that buttons follow the Y poles: negative goes to
				// row 3 (Move Down) and positive to row 2 (Move Up).
				int axisElementIndex = -1;
				for (int i = 0; i < actions.Length; i++)
				{
					if (actions[i].elementType == ControllerElementType.Axis)
					{
						axisElementIndex = i;
						break;
					}
				}
				if (axisElementIndex != -1)
				{
					controlsController[2].text = $"{actions[axisElementIndex].elementIdentifierName}";
					controlsController[3].text = $"{actions[axisElementIndex].elementIdentifierName}";
					invertY = actions[axisElementIndex].invert;
				}
				else
				{
					for (int i = 0; i < actions.Length; i++)
					{
						if (actions[i].elementType == ControllerElementType.Button)
						{
							if (actions[i].axisContribution == Pole.Negative)
							{
								controlsController[3].text = $"{actions[i].elementIdentifierName}";
							}
							else
							{
								controlsController[2].text = $"{actions[i].elementIdentifierName}";
							}
						}
					}
				}
				
			}

			// Single-button actions show only their first button binding, in rows 4 to 7 and 10.
			var action = map.GetFirstButtonMapWithAction("A");
			if (action != null)
			{
				controlsController[4].text = $"{action.elementIdentifierName}";
			}
			action = map.GetFirstButtonMapWithAction("B");
			if (action != null)
			{
				controlsController[5].text = $"{action.elementIdentifierName}";
			}
			action = map.GetFirstButtonMapWithAction("X");
			if (action != null)
			{
				controlsController[6].text = $"{action.elementIdentifierName}";
			}
			action = map.GetFirstButtonMapWithAction("Y");
			if (action != null)
			{
				controlsController[7].text = $"{action.elementIdentifierName}";
			}
			action = map.GetFirstButtonMapWithAction("Start");
			if (action != null)
			{
				controlsController[10].text = $"{action.elementIdentifierName}";
			}

			// The right stick axes show the name of their first binding in rows 8 and 9.
			actions = map.GetElementMapsWithAction("Right Stick X");
			DLog.Log($"A: {actions.Length}");
			if (actions != null)
			{
				if (actions.Length == 1)
				{
					controlsController[8].text = $"{actions[0].elementIdentifierName}";
				}
				else if (actions.Length != 0)
				{
					controlsController[8].text = $"{actions[0].elementIdentifierName}";
				}
			}
			actions = map.GetElementMapsWithAction("Right Stick Y");
			if (actions != null)
			{
				if (actions.Length == 1)
				{
					controlsController[9].text = $"{actions[0].elementIdentifierName}";
				}
				else if (actions.Length != 0)
				{
					controlsController[9].text = $"{actions[0].elementIdentifierName}";
				}
			}

			// The flags come from the left stick's axis bindings only, so button-only sticks
			// always show OFF here. currentInvert is set so the next left/right step on the invert
			// row starts from the shown value.
			if (invertX && invertY)
			{
				invert.text = "< Invert Joystick: XY >";
				currentInvert = 3;
			}
			else if (invertX)
			{
				invert.text = "< Invert Joystick: X >";
				currentInvert = 1;
			}
			else if (invertY)
			{
				invert.text = "< Invert Joystick: Y >";
				currentInvert = 2;
			}
			else
			{
				invert.text = "< Invert Joystick: OFF >";
				currentInvert = 0;
			}
		}

		//keyboard
		bool hasKeyboardMapping = false;
		bool hasMouseMapping = false;
		List<ControllerMap> keyboardMaps = ReInput.players.GetPlayer(currentPlayer).controllers.maps.GetAllMaps(ControllerType.Keyboard).ToList();
		List<ControllerMap> mouseMaps = ReInput.players.GetPlayer(currentPlayer).controllers.maps.GetAllMaps(ControllerType.Mouse).ToList();
		
		// A player without a keyboard or mouse map gets an empty one. The lists above were taken
		// before this, so on this call the keyboard column stays "-", and the new maps are used on
		// the next refresh.
		if (keyboardMaps.Count == 0)
		{
			ReInput.players.GetPlayer(currentPlayer).controllers.maps.AddEmptyMap(ControllerType.Keyboard, 0, 2, 0);
		}
		if (mouseMaps.Count == 0)
		{
			ReInput.players.GetPlayer(currentPlayer).controllers.maps.AddEmptyMap(ControllerType.Mouse, 0, 0, 0);
		}

		if (keyboardMaps.Count != 0)
		{
			hasKeyboardMapping = true;
		}
		if (mouseMaps.Count != 0)
		{
			hasMouseMapping = true;
		}

		DLog.Log($"Player {currentPlayer} has kbm maps {hasMouseMapping && hasKeyboardMapping}");
		// The keyboard column is filled only when both a keyboard map and a mouse map exist.
		if (hasMouseMapping && hasKeyboardMapping)
		{
			// Keyboard keys are written first and mouse bindings after, so a mouse binding of the
			// same direction replaces the key label. A full-range mouse axis fills both direction
			// rows.
			actions = keyboardMaps[0].GetElementMapsWithAction("Left Stick X");
			if (actions != null)
			{
				for (int i = 0; i < actions.Length; i++)
				{
					if (actions[i].axisContribution == Pole.Negative)
					{
						controlsKeyboard[0].text = $"{actions[i].keyCode.ToString()}";
					}
					if (actions[i].axisContribution == Pole.Positive)
					{
						controlsKeyboard[1].text = $"{actions[i].keyCode.ToString()}";
					}
				}
			}
			actions = mouseMaps[0].GetElementMapsWithAction("Left Stick X");
			if (actions != null)
			{
				for (int i = 0; i < actions.Length; i++)
				{
					DLog.Log($"{actions[0].elementIdentifierName} : {actions[0].axisContribution} : {actions[0].axisType} : {actions[0].elementType} : {actions[0].actionId}");
					if (actions[i].axisContribution == Pole.Negative)
					{
						controlsKeyboard[0].text = $"{actions[i].elementIdentifierName}";
					}
					if (actions[i].axisContribution == Pole.Positive)
					{
						controlsKeyboard[1].text = $"{actions[i].elementIdentifierName}";
					}
					if (actions[i].axisRange == AxisRange.Full)
					{
						controlsKeyboard[0].text = $"{actions[i].elementIdentifierName}";
						controlsKeyboard[1].text = $"{actions[i].elementIdentifierName}";
					}
				}
			}

			actions = keyboardMaps[0].GetElementMapsWithAction("Left Stick Y");
			if (actions != null)
			{
				for (int i = 0; i < actions.Length; i++)
				{
					if (actions[i].axisContribution == Pole.Positive)
					{
						controlsKeyboard[2].text = $"{actions[i].keyCode.ToString()}";
					}
					if (actions[i].axisContribution == Pole.Negative)
					{
						controlsKeyboard[3].text = $"{actions[i].keyCode.ToString()}";
					}
				}
			}
			actions = mouseMaps[0].GetElementMapsWithAction("Left Stick Y");
			if (actions != null)
			{
				for (int i = 0; i < actions.Length; i++)
				{
					if (actions[i].axisContribution == Pole.Positive)
					{
						controlsKeyboard[2].text = $"{actions[i].elementIdentifierName}";
					}
					if (actions[i].axisContribution == Pole.Negative)
					{
						controlsKeyboard[3].text = $"{actions[i].elementIdentifierName}";
					}
					if (actions[i].axisRange == AxisRange.Full)
					{
						controlsKeyboard[2].text = $"{actions[i].elementIdentifierName}";
						controlsKeyboard[3].text = $"{actions[i].elementIdentifierName}";
					}
				}
			}

			// For the right stick, mouse is written first and keyboard last, so here a keyboard
			// key wins. Within each list the last binding is shown.
			actions = mouseMaps[0].GetElementMapsWithAction("Right Stick X");
			if (actions != null)
			{
				for (int i = 0; i < actions.Length; i++)
				{
					controlsKeyboard[8].text = $"{actions[i].elementIdentifierName}";
				}
			}
			actions = keyboardMaps[0].GetElementMapsWithAction("Right Stick X");
			if (actions != null)
			{
				for (int i = 0; i < actions.Length; i++)
				{
					controlsKeyboard[8].text = $"{actions[i].keyCode.ToString()}";
				}
			}
			actions = mouseMaps[0].GetElementMapsWithAction("Right Stick Y");
			if (actions != null)
			{
				for (int i = 0; i < actions.Length; i++)
				{
					controlsKeyboard[9].text = $"{actions[i].elementIdentifierName}";
				}
			}
			actions = keyboardMaps[0].GetElementMapsWithAction("Right Stick Y");
			if (actions != null)
			{
				for (int i = 0; i < actions.Length; i++)
				{
					controlsKeyboard[9].text = $"{actions[i].keyCode.ToString()}";
				}
			}

			//Find keyboard or mouse buttons
			GetKeyboardOrMouseMapButton("A", keyboardMaps[0], mouseMaps[0], 4);
			GetKeyboardOrMouseMapButton("B", keyboardMaps[0], mouseMaps[0], 5);
			GetKeyboardOrMouseMapButton("X", keyboardMaps[0], mouseMaps[0], 6);
			GetKeyboardOrMouseMapButton("Y", keyboardMaps[0], mouseMaps[0], 7);
			GetKeyboardOrMouseMapButton("Start", keyboardMaps[0], mouseMaps[0], 10);
		}
		else
		{
			EmptyMappingDisplay(1);
		}
	}
	/// <summary>
	/// Shows the keyboard key for the action if the keyboard map has a binding with a non-empty
	/// element name. Otherwise it shows the mouse binding's element name. If neither exists, the
	/// label keeps its earlier value.
	/// </summary>
	public void GetKeyboardOrMouseMapButton(string id, ControllerMap kb, ControllerMap mouse, int labelID)
	{


		var actions = kb.GetFirstElementMapWithAction(id);
		if (actions != null && !string.IsNullOrEmpty($"{actions.elementIdentifierName}"))
		{
			controlsKeyboard[labelID].text = $"{actions.keyCode.ToString()}";
		}
		else
		{
			actions = mouse.GetFirstElementMapWithAction(id);
			if (actions != null)
			{
				controlsKeyboard[labelID].text = $"{actions.elementIdentifierName}";
			}
		}
	}
	/// <summary>
	/// A display value of 1 resets the keyboard column, and any other value resets the controller
	/// column. The row count comes from controlsActions.
	/// </summary>
	public void EmptyMappingDisplay(int display)
	{
		for (int i = 0; i < controlsActions.Count; i++)
		{
			if (display == 1)
			{
				controlsKeyboard[i].text = "-";
			}
			else
			{
				controlsController[i].text = "-";
			}
		}
	}
	/// <summary>
	/// Logs the player's joysticks and every binding in every map, with action name, element, pole,
	/// range and element index.
	/// </summary>
	public void LogPlayerMaps(int player)
	{
		DLog.Log("--------- Logging player maps --------");
		Rewired.Player p = ReInput.players.GetPlayer(player);
		DLog.Log($"Player {player} has {p.controllers.joystickCount} controllers");
		for (int j = 0; j < (p.controllers.Joysticks as ICollection<Joystick>).Count; j++)
		{
			DLog.Log($"Player {player} joystick {j}  has an id {p.controllers.Joysticks[j].id}");
		}
		var maps = p.controllers.maps.GetAllMaps().ToList();
		DLog.Log($"Player {player} has {maps.Count} maps");
		for (int i = 0; i < maps.Count; i++)
		{
			DLog.Log($"Map {i} : {maps[i].controllerType}");
			var mapData = maps[i].GetElementMaps();
			DLog.Log($"Map has {mapData.Length} action elements");
			for (int j = 0; j < mapData.Length; j++)
			{
				DLog.Log($"Element {j} - Name: {ReInput.mapping.GetAction(mapData[j].actionId).name} - Mapped(EIN): {mapData[j].elementIdentifierName} - AxisContrib: {mapData[j].axisContribution} - AxisType: {mapData[j].axisType} - ElementType: {mapData[j].elementType} - AxisRange: {mapData[j].axisRange.ToString()}, - ElementIndex: {mapData[j].elementIndex}");
			}
		}
	}
	/// <summary>
	/// Gives every label in the list the same color. Update calls it before highlighting the
	/// selected label.
	/// </summary>
	public void ColorTextList(Color c, List<TextMeshProUGUI> items)
	{
		for (int i = 0; i < items.Count; i++)
		{
			items[i].color = c;
		}
	}
	public void ColorTextListElement(Color c, TextMeshProUGUI t)
	{
		t.color = c;
	}
}
