/*
 * Drives one networked player in the fingerguns minigame. Attach and Start follow the shared
 * character setup: read the token index, register the character, build the model and controller.
 * Attached also binds the animator to replicated state and hooks the rotation callback. On the
 * owner, it spawns a crosshair entity tagged with the online index. Each owner tick, SimulateOwner
 * reads movement to slide that crosshair within bounds and turns the character toward it through
 * replicated rotation. It also sends a shoot event when the button is held or a powerup is active
 * and the shoot timer has run out.
 */
using UnityEngine;
using Bolt;

public class NetworkedGooberFingergunsController : EntityBehaviour<INetworkedGooberFingergunsController>
{
    public int localIndex = -1;
    
    [Header("----- Refs -----")]
    public CharacterModel model;

    public ControllerLogicBase controller;

    public int onlineIndex;
    
    public Quaternion startRot;

    public Transform muzzleFlashSpawn;
    public GameObject muzzleFlashPrefab;

    public float footstepsVolume = 1f;
    
    /// <summary>
    /// Scales raw movement input per simulate tick, with no time step applied. Movement x of 0.1
    /// moves the crosshair 1.5 units, or 3 with a powerup.
    /// </summary>
    public float crosshairsSpeed = 15f;
    /// <summary>
    /// Inclusive limits for the crosshair's x and y position. The x range is also remapped into the
    /// aim angle.
    /// </summary>
    public Vector2 boundsX = new Vector2(-8f, 8f);
    public Vector2 boundsY = new Vector2(-6f, 6f);

    /// <summary>
    /// Degrees of turn about the up axis that the character makes for a remapped crosshair value of
    /// 1.
    /// </summary>
    public float deg = 50f;
    public override void Attached()
    {
        base.Attached();
        
        if (state.onlineIndex == -1)
        {
            Debug.LogError("Trying to create a NPCC with an invalid (-1) online index " + name);
        }

        var token = (CharacterCustomization) entity.attachToken;
        onlineIndex = token.onlineIndex;
        
        DLog.Log("Token: " + token.onlineIndex);

        if (entity.isOwner)
        {
            state.onlineIndex = token.onlineIndex;
            entity.TakeControl();
        }


        DLog.Log("NGC Totem::Attached() state.onlineIndex: " + state.onlineIndex);

        GameManagerBase.instance.characters[state.onlineIndex] = (gameObject);

        state.SetAnimator(GetComponent<Animator>());

        // Applies replicated rotation changes to the transform. On the owner, the rotation comes
        // from the state.rotation write in SimulateOwner.
        state.AddCallback("rotation", RotationChanged);

        if (entity.isOwner)
        {
            InitializePlayerDataUnready pdu = InitializePlayerDataUnready.Create();
            pdu.onlineIndex = onlineIndex;
            pdu.Send();
        }

        if (entity.isOwner)
        {
            // The crosshair entity gets this player's online index through an IntToken and spawns
            // at z 22.
            IntToken crosshairIndex = new IntToken();
            crosshairIndex.value = onlineIndex;
            BoltNetwork.Instantiate(BoltPrefabs.FingergunsCrosshair, crosshairIndex, new Vector3(0, 0, 22f), Quaternion.identity);
        }

        // Captured after setup. It is the base rotation that SimulateOwner's aim angle is applied
        // on top of.
        startRot = transform.rotation;
    }

    public void SpawnMuzzleFlash()
    {
        Instantiate(muzzleFlashPrefab, muzzleFlashSpawn.transform.position, Random.rotation);
    }

    public void SpawnSpecialImpactFlash()
    {
        // Spawns at the object stored in characterObjects for this player, which is the object
        // SimulateOwner handles as the crosshair.
        Instantiate(muzzleFlashPrefab, GameManagerBase.instance.characterObjects[onlineIndex].transform.position, Random.rotation);
    }

    public void SpawnImpactFlash()
    {
        Instantiate(muzzleFlashPrefab, GameManagerBase.instance.characterObjects[onlineIndex].transform.position, Random.rotation);
    }

    public void RotationChanged()
    {
        transform.rotation = state.rotation;
    }
    
    public void Start()
    {
        for (int i = 0; i < PlayerManager.instance.localToOnline.Count; i++)
        {
            if (PlayerManager.instance.localToOnline[i] == onlineIndex)
            {
                localIndex = i;
            }
        }

        model = GetComponentInChildren<CharacterModel>();

        model.characterColor = PlayerManager.instance.colors[PlayerManager.instance.players[onlineIndex].PlayerColorIndex].color;
        model.costumeToLoad[0] = PlayerManager.instance.players[onlineIndex].playerCostume[0];
        model.costumeToLoad[1] = PlayerManager.instance.players[onlineIndex].playerCostume[1];
        model.costumeToLoad[2] = PlayerManager.instance.players[onlineIndex].playerCostume[2];
        
        model.Initialize(onlineIndex);

        var col = GetComponentsInChildren<SetColorFromCharacter>();
        
        foreach (var i in col)
        {
            i.playerNum = onlineIndex;
            i.Start();
        }
        
        if (!entity.isOwner)
        {
            localIndex = -1;
        }
        
        controller = (gameObject.AddComponent(GameManagerBase.instance.playerController.GetType()) as ControllerLogicBase);
        controller.Copy(GameManagerBase.instance.playerController);

        // Non-owners are always set up with slot -1, whatever localIndex held.
        if (entity.isOwner)
        {
            controller.Setup(localIndex);
        }
        else
        {
            controller.Setup(-1);
        }

        if (localIndex == -1)
        {
            controller.isProxy = true;
        }

        PlayerManager.instance.players[onlineIndex].player = gameObject;

        GameManagerBase.instance.SetupPlayer(onlineIndex);
    }
    
    public override void SimulateOwner()
    {
        base.SimulateOwner();

        if (controller == null)
        {
            return;
        }

        if (Immobilized())
        {
            return;
        }

        // AI inputs are produced by RunAI. The ai flag then makes the controller getters read them
        // instead of local input.
        bool ai = false;
        if (PlayerManager.instance.players[onlineIndex].isAI)
        {
            ai = true;
            GameManagerBase.instance.RunAI(gameObject);
        }
        
        Vector3 movement = controller.GetMovement(ai);
        // Maps ground-plane input (x, z) onto the crosshair's screen plane (x, y).
        Vector2 mov2 = new Vector2(movement.x, movement.z);

        // Fires if the jump button is pressed or a powerup is active, but only once the player's
        // shoot timer is at or below zero. ResetShootTimer runs right after sending, so holding
        // the button cannot send again on the next tick.
        if(controller.GetJump(ai) || ((GameManager_Fingerguns)GameManagerBase.instance).hasPowerup[onlineIndex] > 0f){
            if(((GameManager_Fingerguns)GameManagerBase.instance).shootTimers[onlineIndex] <= 0f){
                var imp = Game_TriggerAction.Create();
                imp.onlineIndex = onlineIndex;
                imp.Send();
                ((GameManager_Fingerguns)GameManagerBase.instance).ResetShootTimer(onlineIndex);
            }
        }

        if(GameManagerBase.instance.characterObjects[onlineIndex] != null){
            FingergunsCrosshairsBehaviour crosshair = GameManagerBase.instance.characterObjects[onlineIndex].GetComponent<FingergunsCrosshairsBehaviour>();
            if(crosshair != null){
                // Only the peer that owns the crosshair entity moves it. It then pushes the result
                // into the crosshair's replicated position.
                if(crosshair.entity.isOwner){
                    if(((GameManager_Fingerguns)GameManagerBase.instance).hasPowerup[onlineIndex] > 0f){
                        crosshair.transform.position += (new Vector3(mov2.x, mov2.y, 0)) * crosshairsSpeed * 2f;
                    }else{
                        crosshair.transform.position += (new Vector3(mov2.x, mov2.y, 0)) * crosshairsSpeed;
                    }

                    // Each axis is clamped on its own. Example: x of 9 with boundsX (-8, 8)
                    // becomes 8, and y is untouched.
                    if(crosshair.transform.position.x <  boundsX.x){
                        crosshair.transform.position = new Vector3(boundsX.x, crosshair.transform.position.y, crosshair.transform.position.z);
                    }
                    if(crosshair.transform.position.x > boundsX.y){
                        crosshair.transform.position = new Vector3(boundsX.y, crosshair.transform.position.y, crosshair.transform.position.z);
                    }
                    if(crosshair.transform.position.y < boundsY.x){
                        crosshair.transform.position = new Vector3(crosshair.transform.position.x, boundsY.x, crosshair.transform.position.z);
                    }
                    if(crosshair.transform.position.y > boundsY.y){
                        crosshair.transform.position = new Vector3(crosshair.transform.position.x, boundsY.y, crosshair.transform.position.z);
                    }

                    crosshair.state.position = crosshair.transform.position;

                    float s = ListExtensions.Remap(crosshair.transform.position.x, boundsX.x, boundsX.y, -1, 1);

                    // The remapped value s is multiplied by deg. With deg 50, an s of 0.5 turns
                    // the character 25 degrees about up from startRot.
                    state.rotation = startRot * Quaternion.AngleAxis(s * deg, Vector3.up);
                }
            }
        }
    }

    public bool Immobilized()
    {
        // Always false, so SimulateOwner never stops at this check.
        return false;
    }

    public void Update()
    {
        
    }

    public void FixedUpdate()
    {
        float fixedDeltaTime = Chronos.Singleton<Chronos.Timekeeper>.instance.Clock("Global Time").fixedDeltaTime;

        // Fixed-step AI runs only on the owner, and only for a player marked both AI and enabled.
        if (entity.isOwner && PlayerManager.instance.players[onlineIndex].isAI && PlayerManager.instance.players[onlineIndex].isEnabled)
        {
            GameManagerBase.instance.RunFixedUpdateAI(gameObject);
        }
    }

    public void LateUpdate()
    {
    }
    
    public void Event_SFX_Footsteps()
    {
    }
}
