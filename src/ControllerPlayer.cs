/*
 * Reads a human player's input for the character through ControllerInput. Each getter checks its
 * input and action gates first. It then returns the PollKeys snapshot when useCached is set, or
 * otherwise reads Rewired live. Movement turns the left-stick axes into a flattened,
 * camera-relative direction, or steers toward target when overrideMovement is on.
 */
using UnityEngine;

public class ControllerPlayer : ControllerLogicBase
{
    public Camera camera;
    public bool worldspace;
    public bool overrideMovement;
    public Transform target;

    public override void Setup(int player)
    {
        base.Setup(player);
        // Camera.main is read only here; GetMovement returns zero if it is null.
        camera = Camera.main;
    }

    public override Vector3 GetMovement(bool useCached)
    {
        if(!enableInput || !enableMovement || movementDisabled)
        {
            return Vector3.zero;
        }

        if (useCached)
        {
            return GetMovement();
        }

        // Replaces the stick with a unit vector toward target on the horizontal plane, and stops
        // within 0.5 units.
        if(overrideMovement && target != null)
        {
            var dir = target.transform.position - transform.position;
            dir.y = 0;
            if (dir.magnitude > 0.5f)
            {
                return dir.normalized;
            } else
            {
                return Vector3.zero;
            }            
        }

        var input = new Vector3(ControllerInput.instance.GetAxis("Left Stick X", playerNum), 0, ControllerInput.instance.GetAxis("Left Stick Y", playerNum));
        // World-space input is returned raw, so its length follows the stick and can be below 1.
        if (worldspace)
        {
            return input;
        }

        if(camera == null)
        {
            return Vector3.zero;
        }

        // The stick input is turned into the camera's frame, flattened and normalized. Any
        // deflection past the dead zone gives a unit vector, so a half push moves as fast as a
        // full one. A stick pushed forward with the camera pitched down becomes the camera's
        // forward projected onto the ground.
        var camdir = camera.transform.TransformDirection(input);
        camdir.y = 0;
        return camdir.normalized;
    }

    public void Update()
    {        
    }

    public override bool GetJump(bool useCached)
    {
        // Jumping is also blocked by movementDisabled, unlike the other buttons.
        if (!enableInput || !enableJump || jump == Button.NONE || movementDisabled)
        {
            return false;
        }

        if (useCached)
        {
            return GetJump();
        }

        // GetButtonDown makes this true only on the frame the button is pressed.
        return ControllerInput.instance.GetButtonDown(EnumString(jump), playerNum);
    }

    public override bool GetPunch(bool useCached)
    {
        if (!enableInput || !enablePunch || punch == Button.NONE)
        {
            return false;
        }

        if (useCached)
        {
            return GetPunch();
        }

        return ControllerInput.instance.GetButtonDown(EnumString(punch), playerNum);
    }

    public override bool GetUseItem(bool useCached)
    {
        // Logs on every call, before any gate is checked.
        DLog.Log("Grab");
        if (!enableInput || !enableUseItem || useItem == Button.NONE)
        {
            return false;
        }

        if (useCached)
        {
            return GetUseItem();
        }

        return ControllerInput.instance.GetButtonDown(EnumString(useItem), playerNum);
    }

    public override bool GetPickupObject(bool useCached)
    {
        if (!enableInput || !enablePickupObject || pickupObject == Button.NONE)
        {
            return false;
        }

        if (useCached)
        {
            return GetPickupObject();
        }

        return ControllerInput.instance.GetButtonDown(EnumString(pickupObject), playerNum);
    }

    public override Vector3 GetLookDirection(bool useCached)
    {
        if (!enableInput)
        {
            return Vector3.zero;
        }

        if (useCached)
        {
            return GetLookDirection();
        }

        // The right-stick look direction is raw and not relative to the camera.
        return new Vector3(ControllerInput.instance.GetAxis("Right Stick X", playerNum), 0, ControllerInput.instance.GetAxis("Right Stick Y", playerNum));
    }

    public override bool GetKick(bool useCached)
    {
        if (!enableInput || !enableKick || kick == Button.NONE)
        {
            return false;
        }

        if (useCached)
        {
            return GetKick();
        }

        return ControllerInput.instance.GetButtonDown(EnumString(kick), playerNum);
    }
}
