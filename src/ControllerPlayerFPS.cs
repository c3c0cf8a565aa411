/*
 * Player input source for a first-person character. Setup connects it to the
 * PhysicalCharacterControllerFPS on the same object and caches the Rewired player. Every getter
 * reads live through ControllerInput and ignores useCached. Movement follows target when
 * overrideMovement is on; otherwise it is the left stick, turned relative to the camera.
 */
using UnityEngine;
using Rewired;

public class ControllerPlayerFPS : ControllerLogicBase
{
    public Camera camera;
    public bool worldspace;
    public bool overrideMovement;
    public Transform target;
    private Rewired.Player p;
    private PhysicalCharacterControllerFPS pcc;
    public bool overrideFacingDirection;

    public override void Setup(int player)
    {
        base.Setup(player);
        camera = Camera.main;
        // Set unconditionally after base.Setup, so unlike the base rule it replaces -1 and also
        // applies to AI or proxy controllers.
        playerNum = player;
        // Requires a PhysicalCharacterControllerFPS on the same object.
        PhysicalCharacterControllerFPS p = GetComponent<PhysicalCharacterControllerFPS>();
        p.camera = Camera.main;
        p.controller = this;
        pcc = p;
        this.p = ControllerInput.instance.GetPlayer(playerNum);
    }

    public override void Copy(ControllerLogicBase controller)
    {
        base.Copy(controller);
        // controller must be a ControllerPlayerFPS, because the cast result is used without a
        // check. The camera reference is copied from it rather than read again from Camera.main.
        var cb = controller as ControllerPlayerFPS;
        overrideMovement = cb.overrideMovement;
        worldspace = cb.worldspace;
        camera = cb.camera;
        overrideFacingDirection = cb.overrideFacingDirection;
    }

    public override Vector3 GetLookDirection(bool useCached)
    {
        // The look direction has no enableInput gate, and overrideFacingDirection sets it to zero.
        if (overrideFacingDirection)
        {
            return Vector3.zero;
        } else
        {
            return new Vector3(ControllerInput.instance.GetAxis("Right Stick X", playerNum), 0, ControllerInput.instance.GetAxis("Right Stick Y", playerNum));
        }        
    }

    public override Vector3 GetMovement(bool useCached)
    {
        // The target override runs before the input gates, so it steers even while input is
        // disabled. Its result is not normalized, so its length is the distance to the target.
        // With a null target, the code falls through to stick input.
        if (overrideMovement)
        {
            if (target != null)
            {
                var dir = target.transform.position - transform.position;
                dir.y = 0;
                if (dir.magnitude > 0.5f)
                {
                    return dir;
                }
                else
                {
                    return Vector3.zero;
                }
            }            
        }

        if (!enableInput || !enableMovement || movementDisabled)
        {
            return Vector3.zero;
        }
        
        var input = new Vector3(ControllerInput.instance.GetAxis("Left Stick X", playerNum), 0, ControllerInput.instance.GetAxis("Left Stick Y", playerNum));

        if(worldspace)
        {
            return input;
        }

        // camera must be set unless worldspace is on, because it is used here without a null
        // check.
        var camdir = camera.transform.TransformDirection(input);
        camdir.y = 0;
        return camdir.normalized;
    }

    public override bool GetJump(bool useCached)
    {        
        // Jumping is also blocked by movementDisabled, unlike the other buttons.
        if (!enableInput || !enableJump || jump == Button.NONE || movementDisabled)
        {
            return false;
        }

        return ControllerInput.instance.GetButtonDown(EnumString(jump), playerNum);
    }

    public override bool GetPunch(bool useCached)
    {
        if (!enableInput || !enablePunch || punch == Button.NONE)
        {
            return false;
        }

        return ControllerInput.instance.GetButtonDown(EnumString(punch), playerNum);
    }

    public override bool GetUseItem(bool useCached)
    {
        if (!enableInput || !enableUseItem || useItem == Button.NONE)
        {
            return false;
        }

        return ControllerInput.instance.GetButtonDown(EnumString(useItem), playerNum);
    }

    public override bool GetPickupObject(bool useCached)
    {
        if (!enableInput || !enablePickupObject || pickupObject == Button.NONE)
        {
            return false;
        }

        return ControllerInput.instance.GetButtonDown(EnumString(pickupObject), playerNum);
    }

    public override bool GetKick(bool useCached)
    {
        if (!enableInput || !enableKick || kick == Button.NONE)
        {
            return false;
        }

        return ControllerInput.instance.GetButtonDown(EnumString(kick), playerNum);
    }
}
