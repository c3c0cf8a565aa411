/*
 * Input source where movement is a fixed vector turned by a steering value, not by stick
 * directions. GetMovement rotates movementDirection about the up axis by leftStickX times -90
 * degrees and then scales it. leftStickX and movementDirection are public fields that this class
 * never sets. Buttons are read live from ControllerInput by enum name, and kick and look are never
 * produced.
 */
using UnityEngine;
using Rewired;

public class ControllerPlayerTredmill : ControllerLogicBase
{
    public Camera camera;
    public bool worldspace;
    public float movementScale;
    public float leftStickX;
    public Vector3 movementDirection = Vector3.zero;

    public override void Copy(ControllerLogicBase controller)
    {
        base.Copy(controller);
    }

    public override void Setup(int player)
    {
        base.Setup(player);
        camera = Camera.main;
        playerNum = player;
        // Requires a NetworkedGooberController on the same object, which receives this controller.
        NetworkedGooberController p = GetComponent<NetworkedGooberController>();        
        p.controller = this;       
    }

    public override Vector3 GetMovement(bool useCached)
    {
        if (!enableInput || !enableMovement || movementDisabled)
        {
            return Vector3.zero;
        }

        // For example, movementDirection (0, 0, 1) with leftStickX 1 and movementScale 2 turns
        // -90° to give (-2, 0, 0). A leftStickX of 0.5 turns it 45° in the same direction.
        return Quaternion.AngleAxis(leftStickX * -90, Vector3.up) * movementDirection * movementScale;
    }

    public override bool GetJump(bool useCached)
    {
        if (!enableInput || !enableJump || jump == Button.NONE || movementDisabled)
        {
            return false;
        }

        // The enum name, such as "A", is the same string EnumString gives for a bound button.
        return ControllerInput.instance.GetButtonDown(jump.ToString(), playerNum);
    }

    public override bool GetPunch(bool useCached)
    {
        if (!enableInput || !enablePunch || punch == Button.NONE)
        {
            return false;
        }

        return ControllerInput.instance.GetButtonDown(punch.ToString(), playerNum);
    }

    public override bool GetUseItem(bool useCached)
    {
        if (!enableInput || !enableUseItem || useItem == Button.NONE)
        {
            return false;
        }

        return ControllerInput.instance.GetButtonDown(useItem.ToString(), playerNum);
    }

    public override bool GetPickupObject(bool useCached)
    {
        if (!enableInput || !enablePickupObject || pickupObject == Button.NONE)
        {
            return false;
        }

        return ControllerInput.instance.GetButtonDown(pickupObject.ToString(), playerNum);
    }

    public override Vector3 GetLookDirection(bool useCached)
    {
        return Vector3.zero;
    }

    public override bool GetKick(bool useCached)
    {
        return false;
    }
}
