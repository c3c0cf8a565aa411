/*
 * Abstract base for the sources of a character's input. Subclasses implement the Get* methods that
 * take useCached and read live input. PollKeys stores one live read of each into the underscore
 * fields, the parameterless getters return that snapshot, and Reset clears it. The enable flags
 * and Button bindings gate each action, and Copy carries them between controllers.
 */
using UnityEngine;

public abstract class ControllerLogicBase : MonoBehaviour
{
    public string id = string.Empty;

    public bool isAI = false;
    public bool isProxy = false;
    public bool enableInput;
    public bool enableMovement = true;
    /// <summary>
    /// The subclasses check this together with enableMovement, so either one can stop movement; the
    /// player controllers also block jumping with it.
    /// </summary>
    public bool movementDisabled;
    public bool enableJump = true;
    public bool enablePunch = true;
    public bool enableKick = false;
    public bool enableUseItem = false;
    public bool enablePickupObject = false;

    /// <summary>
    /// Button.NONE leaves the action unbound, and the player controllers then report it as never
    /// pressed.
    /// </summary>
    public Button jump = Button.A;
    public Button punch = Button.X;
    public Button kick = Button.NONE;
    public Button useItem = Button.Y;
    public Button pickupObject = Button.NONE;

    public int playerNum;
    public enum Button
    {
        NONE,
        A,
        B,
        X,
        Y
    }

    public enum PlayerAction
    {
        MOVEMENT,
        JUMP,
        PUNCH,
        KICK,
        USE_ITEM,
        PICKUP
    }
    
    public enum FacingDirectionMode
    {
        MOVEMENT_DIRECTION,
        CUSTOM
    }

    public virtual void Setup(int player)
    {        
        // playerNum is overwritten only for a non-proxy, non-AI controller that is not already -1,
        // so -1 stays set and keeps ControllerInput reads neutral.
        if (!isProxy && !isAI && playerNum != -1)
        {
            playerNum = player;
        }

        // Registers this object as the controller of any CharacterControllerBase on the same
        // object.
        if(gameObject.GetComponent<CharacterControllerBase>() != null)
        {
            GetComponent<CharacterControllerBase>().controller = this;
        }           
    }

    /// <summary>
    /// Snapshot filled by PollKeys and returned by the parameterless getters.
    /// </summary>
    public Vector3 _movement;
    public bool _jump;
    public bool _punch;
    public bool _kick;
    public bool _useItem;
    public bool _pickupObject;
    public Vector3 _lookDirection;

    public Vector3 GetMovement()
    {
        return _movement;
    }

    public bool GetJump()
    {
        return _jump;
    }

    public bool GetPunch()
    {
        return _punch;
    }

    public bool GetKick()
    {
        return _kick;
    }

    public bool GetUseItem()
    {
        return _useItem;
    }

    public bool GetPickupObject()
    {
        return _pickupObject;
    }

    public Vector3 GetLookDirection()
    {
        return _lookDirection;
    }

    /// <summary>
    /// Unity also calls a method named Reset in the editor when the component is added or reset.
    /// </summary>
    public void Reset()
    {
        _movement = Vector3.zero;
        _jump = false;
        _punch = false;
        _kick = false;
        _useItem = false;
        _pickupObject = false;
        _lookDirection = Vector3.zero;
    }

    public void PollKeys()
    {
        // Each read passes useCached false, so the snapshot comes from live input rather than from
        // itself. The movement value is also written to the Bolt console on each poll.
        _movement = GetMovement(false);
        BoltConsole.Write("Movement: " + _movement.ToString());
        _jump = GetJump(false);
        _punch = GetPunch(false);
        _kick = GetKick(false);
        _useItem = GetUseItem(false);
        _pickupObject = GetPickupObject(false);
        _lookDirection = GetLookDirection(false);
    }

    /// <summary>
    /// useCached asks for the PollKeys snapshot instead of a live read. ControllerPlayer honors it;
    /// ControllerAI and ControllerPlayerFPS ignore it.
    /// </summary>
    public abstract Vector3 GetMovement(bool useCached);
    public abstract bool GetJump(bool useCached);
    public abstract bool GetPunch(bool useCached);
    public abstract bool GetKick(bool useCached);
    public abstract bool GetUseItem(bool useCached);
    public abstract bool GetPickupObject(bool useCached);
    public abstract Vector3 GetLookDirection(bool useCached);

    /// <summary>
    /// Copies only the enable flags and button bindings; playerNum, id, isAI, isProxy and the
    /// snapshot are left as they were.
    /// </summary>
    public virtual void Copy(ControllerLogicBase controller)
    {        
        enableInput = controller.enableInput;
        enableMovement = controller.enableMovement;
        movementDisabled = controller.movementDisabled;
        enableJump = controller.enableJump;
        enablePunch = controller.enablePunch;
        enableUseItem = controller.enableUseItem;
        enablePickupObject = controller.enablePickupObject;
        enableKick = controller.enableKick;
        jump = controller.jump;
        punch = controller.punch;
        useItem = controller.useItem;
        pickupObject = controller.pickupObject;
        kick = controller.kick;
    }

    /// <summary>
    /// Turns a binding into the button name passed to ControllerInput; NONE and unknown values give
    /// an empty string.
    /// </summary>
    public string EnumString(Button button)
    {
        switch (button)
        {
            case Button.NONE: return (string.Empty);
            case Button.A: return "A";
            case Button.B: return "B";
            case Button.X: return "X";
            case Button.Y: return "Y";
            default: return string.Empty;
        }
    }
}
