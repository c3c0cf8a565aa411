/*
 * Gives the whole scene access to Rewired input by player index. Axis and button reads return
 * neutral values for player -1 or while the chat field is selected, and axes inside the options
 * dead zone read as 0. Update also locks or frees the cursor on mouse clicks.
 */
using UnityEngine;
using Rewired;
using System.Linq;

public class ControllerInput : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it holds whichever instance woke last.
    /// </summary>
    public static ControllerInput instance;
    public float mouseSens = 0.01f;

    void Awake()
    {
        instance = this;
    }    

    /// <summary>
    /// True only when the player's first keyboard map has at least one element mapping and no
    /// joystick is assigned.
    /// </summary>
    public static bool HasKeyboard(int playerNum)
    {
        var hasKeyboard = false;
        Rewired.Player player = ReInput.players.GetPlayer(playerNum);
        var maps = player.controllers.maps.GetAllMaps(ControllerType.Keyboard).ToList();

        if (maps.Count != 0 && maps[0].GetElementMaps().Length != 0)
        {
            hasKeyboard = true;
        }

        if (hasKeyboard)
        {
            if (player.controllers.joystickCount == 0)
            {
                return true;
            }
            else return false;
        }

        else
        {
            return false;
        }        
    }

    public float GetAxis(string axis, int player)
    {
        if (player == -1)
        {
            return 0;
        }

        if (ChatManager.instance.isSelected)
        {
            return 0;
        }
        
        float _axis = Rewired.ReInput.players.GetPlayer(player).GetAxis(axis);

        // Values inside the dead zone become 0 but are not rescaled: with a dead zone of 0.2, 0.15
        // reads as 0 and -0.3 reads as -0.3.
        if (Mathf.Abs(_axis) < OptionsManager.instance.controllerDeadZone)
        {
            return 0;
        }

        return _axis;
    }

    public bool GetButton(string button, int player)
    {
        if (player == -1)
        {
            return false;
        }

        if (ChatManager.instance.isSelected)
        {
            return false;
        }

        return Rewired.ReInput.players.GetPlayer(player).GetButton(button);
    }

    public bool GetButtonDown(string button, int player)
    {
        if (player == -1)
        {
            return false;
        }

        if (ChatManager.instance.isSelected)
        {
            return false;
        }

        // True only on the frame the button goes down, whereas GetButton reports it while held.
        return Rewired.ReInput.players.GetPlayer(player).GetButtonDown(button);
    }

    public Rewired.Player GetPlayer(int player)
    {
        if (player == -1)
        {
            return null;
        }

        return Rewired.ReInput.players.GetPlayer(player);
    }

    

    public void Update()
    {
        // While the left mouse button is held, the cursor is hidden and locked when no OnlineSetup
        // instance exists, and shown and freed when one does.
        if (Input.GetMouseButton (0)) {

            if (OnlineSetup.instance == null) {
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
            } else {
                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.None;
            }
        }
    }
}
