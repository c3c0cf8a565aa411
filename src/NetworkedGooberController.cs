/*
 * Drives one networked player character over Bolt. On the owning peer it turns controller or
 * behaviour-tree input into replicated state and global events. On every peer it runs Rigidbody
 * movement, animator triggers, PuppetMaster ragdolling, item holding and hit checks. SimulateOwner
 * reads input and calls the Send*Event methods, while the Do* methods (DoJump, DoPunch,
 * DoPickupServerResponse, DoDie, DoEnterRagdoll, DoRespawn) apply those actions to the local
 * character. Update advances timers, ragdoll recovery and the movement target, and FixedUpdate
 * applies forces, speed limits, rotation and gravity from them. The owner writes shared values
 * such as holdingObject, DistanceToTarget and the ragdoll joint targets into the Bolt state, and
 * proxies read them back.
 */
using Bolt;
using Rewired;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RootMotion.Dynamics;
using Chronos;
using com.ootii.Actors.BoneControllers;

/// <summary>
/// The Bolt state is typed INetworkedGooberController, so every state.X used below is a replicated
/// property, trigger or callback of that state.
/// </summary>
public class NetworkedGooberController : Bolt.EntityBehaviour<INetworkedGooberController>, INetworkedGooberCallbacks
{
    [Header("----- Refs -----")]
    public PuppetMaster ragdoll;
    /// <summary>
    /// Replaced in Start by the CharacterModel on this GameObject, so a value assigned in the
    /// inspector is overwritten.
    /// </summary>
    public CharacterModel model;

    //We use a single monster brain script, that is passed in with the Setup function:
    public ControllerLogicBase controller = null;

    /// <summary>
    /// Added at runtime in Start only for AI players when GameManagerBase supplies an external
    /// behaviour; while it stays null, SimulateOwner still calls RunAI for AI players but reads no
    /// tree variables.
    /// </summary>
    public BehaviorDesigner.Runtime.BehaviorTree behaviourTree = null;
    public Animator anim;

    //Gameplay:
    public OverlappingTrigger actionVolume;

    //Online index of the player, and local index (-1 means the character is a proxy).
    public int onlineIndex;
    public int localIndex = -1;

    /// <summary>
    /// Latest input vector: the owner writes it into state.movement in SimulateOwner, and the
    /// "movement" callback registered in Attached copies it back here on every peer; Update turns
    /// it into direction and moveDirection.
    /// </summary>
    public Vector3 movement;

    public Rigidbody rb;

    /// <summary>
    /// The header sits on info, the layer 0 animator state sampled once per Update; isInState
    /// compares against it, so state checks made in FixedUpdate see the value from the most recent
    /// Update.
    /// </summary>
    [Header("----- Animator -----")]
    AnimatorStateInfo info;

    /// <summary>
    /// Found in Start by the behaviour stateName "SwingWeapon"; FixedUpdate reads isInState on it
    /// without a null check, so the animator needs that behaviour.
    /// </summary>
    public SubStateMonitor swingStateMonitor;

    //Ragdolling
    [Header("----- Ragdoll -----")]
    public bool hasRagdoll = false;
    public bool ragdolling = false;
    public bool ragdollRecovering = false;
    /// <summary>
    /// Value of ragdolling from the previous Update, used to find the first frame of a ragdoll so
    /// additionalForceOnRagdoll is applied only once.
    /// </summary>
    public bool lastRagdolling;

    /// <summary>
    /// Accumulates in Update while ragdolling, alive and not yet recovering; when it reaches
    /// ragdollingGetUpDelay it is reset to 0 and RecoverFromRagdoll starts.
    /// </summary>
    public float ragdollingTime;
    public float ragdollingGetUpDelay;

    public Vector3 lastVelocity;
    public Vector3 additionalForceOnRagdoll;
    /// <summary>
    /// Minimum recovery time in seconds; RecoverFromRagdoll resets it to 2 and Update counts it
    /// down, and recovery ends only when it reaches 0 and pinWeight has reached 1.
    /// </summary>
    private float ragdollDisableDelay = 2f;

    public float pinWeightRecoverSpeed = 0.1f;
    public float muscleSpringRecoverSpeed = 1f;

    public bool doSpinRagdoll = false;
    /// <summary>
    /// Rolling history of forward vectors sampled by DoSpinCheck, capped at 60 entries; the summed
    /// angles between neighbours decide whether the character is spinning.
    /// </summary>
    public List<Vector3> spinAngle = new List<Vector3>();
    public float delayBetweenSpinTest = 0.1f;
    /// <summary>
    /// Countdown to the next spin sample; Start sets it to delayBetweenSpinTest when doSpinRagdoll
    /// is on, and DoSpinCheck reloads it after each sample.
    /// </summary>
    private float _delayBetweenSpinTest = 0;

    public Vector3 spinVelMin;
    public Vector3 spinVelMax;

    public bool enableRagdollWhenPastThreshold = false;
    public Vector3 ragdollVelocityThreshold;

    public Action<int> onRagdoll;

    public float headIk = 1f;
    public float headIkTransitionSpeed = 10f;


    //Dissolve
    [Header("----- Dissolve -----")]
    public bool dead;
    public float dissolveTime;
    public float dissolveSpeed;
    public float dissolveStartTime;

    //Movement
    [Header("----- Movement -----")]
    public bool grounded;
    public bool lastGrounded;

    public Vector3 direction, moveDirection, currentSpeed, localDirection;
    public float DistanceToTarget = 0f;
    public float accel, decel, airAccel, airDecel;
    public float curAccel, curDecel, maxSpeed, rotationSpeed, airRotationSpeed;
    public LayerMask groundRaycastLayers;

    //Locomotion
    public float jumpDelay = 0.16f;
    /// <summary>
    /// Counts down in Update and is reset to jumpDelay by Jump; SimulateOwner sends a jump only
    /// when it is at or below 0, so the starting 0.16 also blocks jumping for 0.16 seconds after
    /// spawn.
    /// </summary>
    private float _jumpDelay = 0.16f;
    public float jumpForceScale = 100;
    public Vector3 facingDirectionOverride;
    public bool overrideFacingDirection = false;

    public bool canBounceOnPlayer = true;

    //Combat and Movement
    public Vector3 jumpStrength;
    /// <summary>
    /// Applied as a MovePosition offset and cleared at the end of each FixedUpdate, so a value must
    /// be set again every fixed step to keep acting.
    /// </summary>
    public Vector3 externalForces;
    public float poundForce = 10;
    /// <summary>
    /// Frame counter reset by DoPunch and DoKick; Update moves the animator's Swinging integer from
    /// 1 to 2 once it reaches 2.
    /// </summary>
    public int swingDelay = 0;

    //Punching
    [Header("----- Punching -----")]
    public bool punching = false;
    public Vector2 punchForce;
    public GameObject impactVFXPrefab;

    [Header("----- Actions -----")]
    public bool canDoAction = true;

    public Action onPunch;
    public Action<int, int> onPunched;


    //Kicking
    public bool kicking = false;
    private List<GameObject> kickedObjects = new List<GameObject>();
    public Vector2 kickForce;
    public AnimationCurve kickMovementForce = new AnimationCurve();
    public float kickMovementScale = 1f;

    public Action onKick;
    public Action<int, int> onKicked;

    [Header("----- Holding -----")]

    //Holding items
    public GameObject holdingObject;
    /// <summary>
    /// HoldableObject index of the held item, -1 when nothing is held; sent as the prediction in
    /// the pickup request and mirrored into state.holdingObject on the owner.
    /// </summary>
    public int holdingObjectIndex = -1;
    public Vector3 holdingObjectOffset;
    public Quaternion holdingObjectPickupRotation;
    public Quaternion playerPickupRotation;
    /// <summary>
    /// Multiplier on maxSpeed while holding; with 0.8 and a maxSpeed of 10, FixedUpdate passes 8 to
    /// ManageSpeed.
    /// </summary>
    public float holdingSlowAmount = 0.8f;

    //Moving Platforms
    [Header("----- Moving Platforms -----")]
    public Vector3 movingObjSpeed;
    public float movingPlatformFriction;
    public float slope, slopeLimit, slideAmount;
    public GameObject platform;
    public bool preventSlip;
    public Vector3 preventSlipScale;

    [Header("----- SFX -----")]


    public bool ignoreFirstLandSFX = true; //we ignore the first land sfx, since we probably spawned onto the world
    public float footstepsVolume = 1f;

    public bool bouncing;
    public float bounceSpeed;


    /// <summary>
    /// Makes the first Update unparent the ragdoll, so the ragdoll is no longer part of this
    /// object's hierarchy and OnDestroy has to destroy it explicitly.
    /// </summary>
    private bool firstUpdate = true;
    /// <summary>
    /// Step counter that delays the animator's Dancing value going from 1 to 2; FixedUpdate resets
    /// it to 2 whenever Dancing is 0.
    /// </summary>
    private int danceDelay = 2;
    public int enablePuppetmasterNextFrame = -1; //to prevent texture rendered being shown overlapping the Puppetmaster rendered version of the character, we enable puppet the frame after destroying the texture render object

    public float bounceSFXTimer = 2f;

    public GameObject weapon = null;
    public GameObject weaponToAttach = null;
    public int weaponAttack = 0;
    public bool swingingWeapon = false;

    //Weapons
    [Header("----- Attach Points -----")]
    public Transform feetAttach;
    public Transform rightHandAttach;

    [Header("----- VFX -----")]
    public GameObject feetDustPrefab;
    public GameObject feetDust;
    public GameObject landVFX; //Particles to play when landing

    [HideInInspector]
    public bool pretendPlayer = false;
    public bool mirrorThrow = false;

    public bool useGravity = true;
    public float gravityScale = 1f;
    /// <summary>
    /// Minimum gap of 0.5 seconds between landing sounds, counted down in FixedUpdate.
    /// </summary>
    float landSfxDelay = 0.5f;

    public bool canDoGroundpound = false;

    public float isGroundedJumpDelay = 0.3f;
    /// <summary>
    /// Set to isGroundedJumpDelay by Jump and counted down in FixedUpdate; while positive and
    /// overrideGroundedCheck is on, grounded is forced false.
    /// </summary>
    public float _isGroundedJumpDelay = 0.3f;

    public GameObject spawnVfx;

    Timeline timeline;

    CapsuleCollider capsuleCollider;

    /// <summary>
    /// Counts fixed steps so IsGrounded is raycast only on every second step.
    /// </summary>
    int isGroundedCheck = 0;
    public bool overrideGroundedCheck = false;

    /// <summary>
    /// Full-path hashes compared with info.fullPathHash by isInState; each string has to match the
    /// animator's state path exactly, or the check never succeeds.
    /// </summary>
    public static int throwState = Animator.StringToHash("Base Layer.Throw");
    public static int punchState = Animator.StringToHash("Base Layer.Punch");
    public static int kickState = Animator.StringToHash("Base Layer.Kick");
    public static int poundState = Animator.StringToHash("Base Layer.frontflip");
    public static int poundState2 = Animator.StringToHash("Base Layer.Pound");
    public static int getUpProneState = Animator.StringToHash("Base Layer. GetUpProne");
    public static int getUpSupineState = Animator.StringToHash("Base Layer. GetUpSupine");


    /// <summary>
    /// Bolt calls this when the entity is attached. It reads the online index from the
    /// CharacterCustomization attach token, lets the owner write it into state and take control,
    /// registers the character in GameManagerBase.characters, binds transforms and the animator to
    /// the state, and subscribes animator triggers to the state events.
    /// </summary>
    public override void Attached()
    {
        // Necessary, if you have extended `EntityBehavior<T>` with your own custom interface and added custom callbacks/properties.
        // You do not have to store a reference of the newly attached state though.
        base.Attached();

        //Change gravity setting
        GetComponent<Timeline>().rigidbody.useGravity = useGravity;

        if (state.onlineIndex == -1)
        {
            Debug.LogError("Trying to create a NPCC with an invalid (-1) online index " + base.name);
        }

        // The attach token carries the index on every peer, so onlineIndex is known here before
        // Start uses it to look up player data.
        CharacterCustomization token = ((CharacterCustomization)entity.attachToken);
        onlineIndex = token.onlineIndex;
        DLog.Log("Token: " + token.onlineIndex);
        if (entity.isOwner)
        {
            state.onlineIndex = token.onlineIndex;
            entity.TakeControl();
        }

        // Indexed by state.onlineIndex, which the owner has just set and proxies receive through
        // replication.
        GameManagerBase.instance.characters[state.onlineIndex] = this.gameObject;

        rb = GetComponent<Rigidbody>();
        anim = GetComponent<Animator>();

        //In everything we need to set the transform to the transform provided by the state.
        state.SetTransforms(state.transform, this.transform);

        // The PuppetMaster transform is synced on its own, since the ragdoll is unparented on the
        // first Update and no longer follows this transform.
        state.SetTransforms(state.PuppetmasterTransform, ragdoll.transform);

        state.AddCallback("movement", () =>
        {
            movement = state.movement;
        });

        state.AddCallback("velocity", VelocityChanged);

        state.SetAnimator(anim);

        state.AddCallback("expressionFace", ChangedExpression);

        // Each state event fires an animator trigger on every peer; the owner raises Punching,
        // Kicking and Swing from FixedUpdate, and DoPound raises OnFrontflip.
        state.OnPunching += PunchingTrigger;

        state.OnKicking += KickingTrigger;

        state.OnSwing += SwingTrigger;

        state.OnFrontflip += FlipTrigger;

        state.GetUpSpeed = 2;
        state.ThrowSpeed = 2;

        // Only the owner may write state, so it alone starts the replicated held index at -1
        // (nothing held).
        if (entity.isOwner)
        {
            state.holdingObject = -1;
        }

        // Tells the game that this owner's character exists, using the index taken from the attach
        // token.
        if (entity.isOwner)
        {
            // send the spawn event
            InitializePlayerDataUnready spawnEvent = InitializePlayerDataUnready.Create();
            spawnEvent.onlineIndex = onlineIndex;
            spawnEvent.Send();
        }

        if (spawnVfx != null)
        {
            Instantiate(spawnVfx, transform.position + Vector3.up, transform.rotation);
        }
    }

    /// <summary>
    /// Sets Dancing to 1; FixedUpdate later promotes it to 2 through danceDelay, and StopDancing
    /// returns it to 0.
    /// </summary>
    public void StartDancing()
    {
        anim.SetInteger("Dancing", 1);
        anim.SetInteger("DanceAnim", 0);
    }

    public void StopDancing()
    {
        anim.SetInteger("Dancing", 0);
    }

    public void ChangedExpression()
    {
        model.ChangeExpression(state.expressionFace);
    }

    private void PunchingTrigger()
    {
        anim.SetTrigger("Punching");
    }

    private void KickingTrigger()
    {
        anim.SetTrigger("Kicking");
    }

    private void FlipTrigger()
    {
        anim.SetTrigger("Frontflip");
        DLog.Log("Doing pound");
    }

    /// <summary>
    /// Applies the replicated root velocity to muscle 0 only while ragdolling; outside a ragdoll
    /// the replicated value is ignored.
    /// </summary>
    public void RagdollVelocityChanged()
    {
        if (ragdolling)
        {
            ragdoll.muscles[0].joint.GetComponent<Rigidbody>().velocity = state.ragdollVelocity;
        }
    }

    public void RagdollRootPositionChanged()
    {
        if (ragdolling)
        {
            ragdoll.muscles[0].joint.transform.localPosition = state.ragdollRootPosition;
        }
    }

    public void RagdollRootRotationChanged()
    {
        if (ragdolling)
        {
            ragdoll.muscles[0].joint.transform.rotation = state.ragdollRootRotation;
        }
    }

    /// <summary>
    /// Same pattern as the root handlers, applied to muscle 7 from the replicated chest values.
    /// </summary>
    public void RagdollChestPositionChanged()
    {
        if (ragdolling)
        {
            ragdoll.muscles[7].joint.transform.localPosition = state.ragdollChestPosition;
        }
    }

    public void RagdollChestRotationChanged()
    {
        if (ragdolling)
        {
            ragdoll.muscles[7].joint.transform.rotation = state.ragdollChestRotation;
        }
    }

    public void VelocityChanged()
    {

    }

    public void SwingTrigger()
    {
        anim.SetTrigger("Swing");
    }

    public int GetOnlineIndex()
    {
        return this.onlineIndex;
    }

    /// <summary>
    /// Depends on onlineIndex having been set from the attach token in Attached. Builds the model
    /// from PlayerManager data, clones the game's player controller, optionally adds an AI
    /// behaviour tree, then registers the object with PlayerManager and calls SetupPlayer.
    /// </summary>
    public void Start() //This is run locally when instantiated by bolt, we set the NPCC up with a general setup in the server and on the client basically :D
    {
        timeline = this.GetComponent<Timeline>();
        capsuleCollider = this.GetComponent<CapsuleCollider>();

        // Finds this player's local slot; the loop does not stop at a match, so a repeated index
        // yields the last slot, and with no match localIndex stays -1.
        for (int i = 0; i < PlayerManager.instance.localToOnline.Count; i++)
        {
            if (PlayerManager.instance.localToOnline[i] == onlineIndex)
            {
                localIndex = i;
            }
        }

        //Setup Character:
        model = GetComponent<CharacterModel>();


        model.characterColor = PlayerManager.instance.colors[PlayerManager.instance.players[onlineIndex].PlayerColorIndex].color;
        model.costumeToLoad[0] = PlayerManager.instance.players[onlineIndex].playerCostume[0];
        model.costumeToLoad[1] = PlayerManager.instance.players[onlineIndex].playerCostume[1];
        model.costumeToLoad[2] = PlayerManager.instance.players[onlineIndex].playerCostume[2];
        model.Initialize(onlineIndex);

        // Non-owners are forced to -1 even if the online index maps to a local slot, which drives
        // controller.Setup(-1) and the isProxy flag below.
        if (!entity.isOwner)
        {
            localIndex = -1;
        }

        // Adds a component of the prototype controller's runtime type and copies its settings into
        // it, so each character has its own controller instance.
        controller = gameObject.AddComponent(GameManagerBase.instance.playerController.GetType()) as ControllerLogicBase;
        controller.Copy(GameManagerBase.instance.playerController);
        controller.Setup(localIndex);

        // The tree is created only for AI players when a shared external behaviour exists;
        // ExternalBehavior is assigned before EnableBehavior, and the tree restarts whenever it
        // completes.
        if (PlayerManager.instance.players[onlineIndex].isAI && GameManagerBase.instance.behaviourTree != null)
        {
            BehaviorDesigner.Runtime.BehaviorTree tree = gameObject.AddComponent<BehaviorDesigner.Runtime.BehaviorTree>();
            behaviourTree = tree;

            tree.StartWhenEnabled = false;
            tree.RestartWhenComplete = true;
            tree.ExternalBehavior = GameManagerBase.instance.behaviourTree;

            tree.EnableBehavior();
        }

        if (localIndex == -1) //if we're not the local player, don't listen to inputs, we just listen to the serverside syncing... Disable the player's Script!
        {
            controller.isProxy = true;
        }

        if (feetDustPrefab != null)
        {
            feetDust = Instantiate(feetDustPrefab);
        }

        // The dust emitter rides on feetAttach at a fixed local offset, so feetAttach must be set
        // whenever feetDustPrefab is.
        if (feetDust != null)
        {
            feetDust.transform.parent = feetAttach.transform;
            feetDust.transform.localPosition = new Vector3(0f, 0.3f, -0.5f);
        }

        // Only the first SubStateMonitor named "SwingWeapon" is kept; FixedUpdate reads its
        // isInState to slow the character during weapon swings.
        SubStateMonitor[] behaviours = anim.GetBehaviours<SubStateMonitor>();
        for (int i = 0; i < behaviours.Length; i++)
        {
            if (behaviours[i].stateName == "SwingWeapon")
            {
                swingStateMonitor = behaviours[i];
                break;
            }
        }

        // Starts the spin sampling countdown; with doSpinRagdoll off, the countdown is never read.
        if (this.doSpinRagdoll)
        {
            _delayBetweenSpinTest = delayBetweenSpinTest;
        }

        PlayerManager.instance.players[this.onlineIndex].player = gameObject;

        //Now all characters are setup so run init on them
        GameManagerBase.instance.SetupPlayer(this.onlineIndex);
    }

    //Update movement and combat related variables from inputs.

    public override void SimulateOwner()
    {
        // Bolt runs this only on the entity's owner each simulation tick; nothing is read or sent
        // while the controller is missing or the character is immobilized.
        base.SimulateOwner();

        if (controller == null)
        {
            return;
        }

        if (Immobilized())
        {
            return;
        }

        bool aiControlled = false;

        //Update AI Stuff!

        if (PlayerManager.instance.players[this.onlineIndex].isAI)
        {
            aiControlled = true;

            // Outputs are cleared to false or zero every tick before RunAI, so an AI action lasts
            // only for the tick in which the tree sets it; the results are then copied into the
            // controller's flags for the Get* calls below.
            if (behaviourTree != null)
            {
                behaviourTree.SetVariableValue("difficulty", GameManagerBase.instance.GetAICurve(this.onlineIndex));

                behaviourTree.SetVariableValue("jump", false);
                behaviourTree.SetVariableValue("movement", Vector3.zero);
                behaviourTree.SetVariableValue("punch", false);
                behaviourTree.SetVariableValue("kick", false);
                behaviourTree.SetVariableValue("useItem", false);
                behaviourTree.SetVariableValue("pickupObject", false);

                behaviourTree.SetVariableValue("playerIndex", this.onlineIndex);


                //*tell gamemode to update ai controllers*
                GameManagerBase.instance.RunAI(this.gameObject);

                controller._jump = (bool)behaviourTree.GetVariable("jump").GetValue();
                controller._punch = (bool)behaviourTree.GetVariable("punch").GetValue();
                controller._kick = (bool)behaviourTree.GetVariable("kick").GetValue();
                controller._useItem = (bool)behaviourTree.GetVariable("useItem").GetValue();
                controller._pickupObject = (bool)behaviourTree.GetVariable("pickupObject").GetValue();
            } else
            {
                GameManagerBase.instance.RunAI(this.gameObject);
            }
        }

        // Makes the Get* calls below run as for a human player even though the slot is AI.
        if (pretendPlayer)
        {
            aiControlled = false;
        }

        Vector3 move = controller.GetMovement(aiControlled);

        // Written into state on the owner; the "movement" callback in Attached copies it into
        // movement on every peer, including this one.
        state.movement = move;

        bool jump = controller.GetJump(aiControlled);

        // A grounded jump needs _jumpDelay spent; an airborne press becomes a ground pound
        // instead, unless the pound state is already playing, and SendPoundEvent also drops it
        // when canDoGroundpound is off.
        if (jump)
        {
            if (grounded)
            {
                if (_jumpDelay <= 0)
                {
                    SendJumpEvent(onlineIndex);
                }
            }
            else
            {
                if (!isInState(poundState))
                {
                    SendPoundEvent(onlineIndex);
                }
            }
        }

        bool objectPickup = controller.GetPickupObject(aiControlled);

        // With nothing held, a client first predicts the pickup locally, so holdingObjectIndex
        // carries its guess into the request; the server skips the prediction and sends its
        // current index, which is -1 when nothing was picked. With something held, the drop goes
        // straight to everyone.
        if (objectPickup)
        {
            DLog.Log("SimulateOwner::GetPickup()");
            if (state.holdingObject == -1)
            {
                if (!BoltNetwork.isServer)
                {
                    DoPickup();
                }

                SendPickupRequestEvent(onlineIndex, holdingObjectIndex);
            }
            else
            {
                SendDropEvent(onlineIndex);
            }
        }

        // Jump and pickup are read before this gate, so they work during an action; kick, punch
        // and the controller reset run only when an action is allowed.
        if (!canDoAction)
            return;

        bool kick = controller.GetKick(aiControlled);

        if (kick)
        {

            SendKickEvent(onlineIndex);
        }

        bool punch = controller.GetPunch(aiControlled);

        if (punch)
        {
            SendPunchEvent(onlineIndex);
        }

        //Reset Controller instantly so we don't try and do controller stuff when character is controlled by the player after being killed? :D:D:D:D:D:D
        controller.Reset();
    }

    /// <summary>
    /// Sent to the server only, carrying the locally predicted object index, or -1 when none was
    /// predicted.
    /// </summary>
    public void SendPickupRequestEvent(int onlineIndex, int prediction = -1)
    {
        BoltConsole.Write("SendPickupRequestEvent");
        Bolt.GlobalTargets targetToUse = Bolt.GlobalTargets.OnlyServer;

        PlayerPickupRequestEvent evnt = PlayerPickupRequestEvent.Create(targetToUse);
        evnt.onlineIndex = onlineIndex;
        evnt.prediction = prediction;

        evnt.Send();
    }

    /// <summary>
    /// Broadcast to every peer with the chosen object index.
    /// </summary>
    public void SendPickupEvent(int onlineIndex, int objectIndex)
    {
        BoltConsole.Write("SendPickupEvent");

        Bolt.GlobalTargets targetToUse = Bolt.GlobalTargets.Everyone;

        PlayerPickupEvent evnt = PlayerPickupEvent.Create(targetToUse);
        evnt.onlineIndex = onlineIndex;
        evnt.objectIndex = objectIndex;

        evnt.Send();
    }

    public void SendDropEvent(int onlineIndex)
    {
        Bolt.GlobalTargets targetToUse = Bolt.GlobalTargets.Everyone;

        PlayerDropEvent evnt = PlayerDropEvent.Create(targetToUse);
        evnt.onlineIndex = onlineIndex;

        evnt.Send();
    }

    public void DoDrop()
    {
        DropObject();
    }

    public void SendJumpEvent(int onlineIndex)
    {
        Bolt.GlobalTargets targetToUse = Bolt.GlobalTargets.Everyone;

        PlayerJumpEvent evnt = PlayerJumpEvent.Create(targetToUse);
        evnt.onlineIndex = onlineIndex;

        evnt.Send();
    }

    /// <summary>
    /// The canDoGroundpound check lives here, so callers can send pound requests unconditionally.
    /// </summary>
    public void SendPoundEvent(int onlineIndex)
    {
        if (!canDoGroundpound)
            return;

        Bolt.GlobalTargets targetToUse = Bolt.GlobalTargets.Everyone;

        PlayerPoundEvent evnt = PlayerPoundEvent.Create(targetToUse);
        evnt.onlineIndex = onlineIndex;

        evnt.Send();
    }

    /// <summary>
    /// The dead check here avoids sending events for an already dead character; DoDie checks again
    /// when the death is applied, so repeated die events after the first do nothing.
    /// </summary>
    public void Die()
    {
        if (dead)
            return;

        SendDieEvent(onlineIndex);
    }

    public void Die(Vector3 ragdollForce)
    {
        if (dead)
            return;

        SendDieEvent(onlineIndex, ragdollForce);
    }

    public void SendPunchEvent(int onlineIndex)
    {
        Bolt.GlobalTargets targetToUse = Bolt.GlobalTargets.Everyone;

        PlayerPunchEvent evnt = PlayerPunchEvent.Create(targetToUse);
        evnt.onlineIndex = onlineIndex;

        evnt.Send();
    }

    public void SendKickEvent(int onlineIndex)
    {
        Bolt.GlobalTargets targetToUse = Bolt.GlobalTargets.Everyone;

        PlayerKickEvent evnt = PlayerKickEvent.Create(targetToUse);
        evnt.onlineIndex = onlineIndex;

        evnt.Send();
    }

    [ContextMenu("SendRagdollEvent")]
    public void EditorSendRagdollEvent()
    {
        SendRagdollEvent(onlineIndex);
    }

    /// <summary>
    /// Defaults to zero force with impact VFX on; every peer receives the event, and DoEnterRagdoll
    /// is what actually switches the body into a ragdoll.
    /// </summary>
    public void SendRagdollEvent(int onlineIndex, Vector3 force = default(Vector3), bool showVFX = true)
    {
        Bolt.GlobalTargets targetToUse = Bolt.GlobalTargets.Everyone;

        PlayerRagdollEvent evnt = PlayerRagdollEvent.Create(targetToUse);
        evnt.onlineIndex = onlineIndex;
        evnt.force = force;
        evnt.vfx = showVFX;
        evnt.Send();
    }

    /// <summary>
    /// Sets punching, which FixedUpdate turns into the replicated punch or weapon swing trigger,
    /// and blocks further actions until Event_Punch or Reset_CanDoAction sets canDoAction again.
    /// </summary>
    public void DoPunch()
    {
        if (!canDoAction || punching)
            return;

        if (canDoAction)
        {
            if (onPunch != null)
            {
                onPunch();
            }

            punching = true;
            canDoAction = false;
            swingDelay = 0;
        }
    }

    /// <summary>
    /// Like DoPunch, but clears kickedObjects so the new kick may hit each target once; FixedUpdate
    /// then fires state.Kicking on the owner.
    /// </summary>
    public void DoKick()
    {
        if (!canDoAction || kicking)
            return;
        {
            if (onKick != null)
            {
                onKick();
            }

            kicking = true;
            kickedObjects.Clear();
            canDoAction = false;
            swingDelay = 0;

        }
    }

    /// <summary>
    /// Local pickup path; PickupObject additionally refuses while ragdolling or when something is
    /// already held.
    /// </summary>
    public void DoPickup()
    {
        if (Immobilized())
            return;

        if (canDoAction)
        {
            PickupObject();
        }
    }

    /// <summary>
    /// Applies an object index from the pickup response: picks it up when empty, ignores a repeat
    /// of the same index, and otherwise drops the current item before taking the new one, so a
    /// different local prediction is replaced.
    /// </summary>
    public void DoPickupServerResponse(int objectIndex)
    {
        if (state.holdingObject == -1)
        {
            PickupObjectFromIndex(objectIndex);
        } else
        {
            if (state.holdingObject == objectIndex)
            {
                //Already holding this object, don't pickup multiple times!
            } else
            {
                DropObject();
                PickupObjectFromIndex(objectIndex);
            }
        }
    }

    public void DropObject()
    {
        // A proxy may get the networked index of -1 before the drop, so the local object decides.
        if (state.holdingObject == -1 && holdingObject == null)
        {
            return;
        }

        if (holdingObject == null)
            return;

        {
            // Reverses each change PickupObject made (collider, kinematic flag, holder, collision
            // detection), then lets HoldableObject run its own drop logic.
            holdingObject.GetComponent<Collider>().enabled = true;
            holdingObject.GetComponent<Rigidbody>().isKinematic = false;
            holdingObject.GetComponent<HoldableObject>().holder = null;
            holdingObject.GetComponent<Rigidbody>().detectCollisions = true;

            //additional stuff for holdable objects
            if (holdingObject.GetComponent<HoldableObject>() != null)
            {
                holdingObject.GetComponent<HoldableObject>().DropObject();
            }

            holdingObject = null;
            // Holding had blocked punch and kick, so dropping restores actions.
            canDoAction = true;

            if (entity.isOwner)
            {
                state.holdingObject = -1;
            }

            holdingObjectIndex = -1;
        }
    }

    /// <summary>
    /// Chooses the nearest overlapping object tagged Holdable that has a HoldableObject with no
    /// holder and holdable set, closer than 2 units; with candidates at 1.5 and 0.8 units the 0.8
    /// one wins, and one at 2.5 is never taken.
    /// </summary>
    public void PickupObject()
    {
        DLog.Log("NGC::PickupObject");
        //connect object to right hand
        if (holdingObject != null)
        {
            return;
        }

        if (this.ragdolling)
        {
            return;
        } 

        {
            int indexToPick = -1;
            float lastDist = float.MaxValue;
            float maxPickupDist = 2f;

            if (actionVolume.overlappingObjects.Count > 0)
            {
                for (int i = 0; i < actionVolume.overlappingObjects.Count; i++)
                {
                    if (actionVolume.overlappingObjects[i] != null)
                    {
                        if (actionVolume.overlappingObjects[i].CompareTag("Holdable"))
                        {
                            float dist = Vector3.Distance(this.gameObject.transform.position, actionVolume.overlappingObjects[i].transform.position);

                            //Is holdable and has the holdable component:
                            if (actionVolume.overlappingObjects[i].GetComponent<HoldableObject>() != null && dist < lastDist && dist < maxPickupDist)
                            {
                                if (actionVolume.overlappingObjects[i].GetComponent<HoldableObject>().holder == null && actionVolume.overlappingObjects[i].GetComponent<HoldableObject>().holdable == true)
                                {
                                    indexToPick = i;
                                    lastDist = Vector3.Distance(this.gameObject.transform.position, actionVolume.overlappingObjects[i].transform.position);
                                }
                            }
                        }
                    }
                }
            }

            if (indexToPick != -1)
            {
                DLog.Log("We picked something up");
                holdingObject = actionVolume.overlappingObjects[indexToPick];

                holdingObjectIndex = holdingObject.GetComponent<HoldableObject>().index;
                if (entity.isOwner)
                {
                    state.holdingObject = holdingObjectIndex;
                }
                // Both rotations are stored so PositionHoldingObject can keep the item's
                // orientation fixed relative to the character as it turns.
                holdingObjectPickupRotation = holdingObject.transform.rotation;
                playerPickupRotation = transform.rotation;

                PositionHoldingObject();

                // With its collider off and its Rigidbody kinematic, the item moves only through
                // PositionHoldingObject.
                holdingObject.GetComponent<Collider>().enabled = false;
                holdingObject.GetComponent<Rigidbody>().isKinematic = true;
                holdingObject.GetComponent<HoldableObject>().holder = gameObject;
                holdingObject.GetComponent<Rigidbody>().detectCollisions = false;

                //additional stuff for holdable objects
                if (holdingObject.GetComponent<HoldableObject>() != null)
                {
                    holdingObject.GetComponent<HoldableObject>().PickupObject();
                }

                // Holding blocks punch and kick until DropObject restores canDoAction.
                canDoAction = false;

                AudioManager.instance.PlayLift(ragdoll.transform.GetChild(0));
            }
        }
    }

    /// <summary>
    /// Same attachment steps as PickupObject, but with no distance, tag, holder or ragdoll checks;
    /// the object is looked up by its HoldableObject index, and the method logs and returns when
    /// the index is unknown.
    /// </summary>
    public void PickupObjectFromIndex(int index)
    {
        //find HoldableObject associated with the matching index
        HoldableObject holdable = HoldableObject.GetObjectByID(index);

        if (holdable == null)
        {
            Debug.LogError("Couldn't find holdingObject in HoldableObject list...?");
            return;
        }

        holdingObject = holdable.gameObject;

        {
            holdingObjectIndex = holdingObject.GetComponent<HoldableObject>().index;
            if (entity.isOwner)
            {
                state.holdingObject = holdingObjectIndex;
            }
            holdingObjectPickupRotation = holdingObject.transform.rotation;
            playerPickupRotation = transform.rotation;

            PositionHoldingObject();

            holdingObject.GetComponent<Collider>().enabled = false;
            holdingObject.GetComponent<Rigidbody>().isKinematic = true;
            holdingObject.GetComponent<HoldableObject>().holder = gameObject;
            holdingObject.GetComponent<Rigidbody>().detectCollisions = false;

            //additional stuff for holdable objects
            if (holdingObject.GetComponent<HoldableObject>() != null)
            {
                holdingObject.GetComponent<HoldableObject>().PickupObject();
            }

            canDoAction = false;

            AudioManager.instance.PlayLift(ragdoll.transform.GetChild(0));

        }
    }

    public void SendDieEvent(int onlineIndex, Vector3 ragdollForce = default(Vector3))
    {
        Bolt.GlobalTargets targetToUse = Bolt.GlobalTargets.Everyone;

        PlayerDieEvent evnt = PlayerDieEvent.Create(targetToUse);
        evnt.onlineIndex = onlineIndex;
        evnt.ragdollForce = ragdollForce;
        evnt.Send();
    }

    /// <summary>
    /// dead is set before the drop and ragdoll, so any later call returns at once; the
    /// PlayerManager entry is marked dead at the same time.
    /// </summary>
    public void DoDie(int deathType, Vector3 ragdollForce = default(Vector3))
    {
        if (dead)
        {
            return;
        }

        dead = true;
        PlayerManager.instance.players[this.onlineIndex].isDead = true;

        DropObject();

        DoEnterRagdoll(ragdollForce);
    }

    /// <summary>
    /// Puts PuppetMaster in Active mode with pin weight 0 and low muscle weight and spring so the
    /// body goes limp. The force is only stored here; Update applies it on the first ragdolling
    /// frame. Does nothing when already ragdolling or when hasRagdoll is false.
    /// </summary>
    public void DoEnterRagdoll(Vector3 ragdollForce = default(Vector3), bool showVFX = true)
    {
        if (ragdolling)
        {
            return;
        }

        if (!hasRagdoll)
            return;

        ragdoll.mode = PuppetMaster.Mode.Active;

        DropObject();

        //Reset velocity of the rigidbody
        rb.velocity = Vector3.zero;

        ragdolling = true;

        ragdoll.pinWeight = 0f;
        ragdoll.muscleWeight = 0.1f;

        ragdoll.muscleSpring = 5f;

        ragdoll.internalCollisions = true;
        additionalForceOnRagdoll = ragdollForce;

        SetHeadIK(0f);

        if (showVFX)
        {
            CreatePunchVFX();
        }

        if (onRagdoll != null)
        {
            onRagdoll(onlineIndex);
        }
    }

    /// <summary>
    /// Moves the animated root to where the ragdoll's root muscle lies, restores full muscle weight
    /// and starts recovery; Update then raises pinWeight and muscleSpring until recovery ends.
    /// </summary>
    public void RecoverFromRagdoll()
    {
        if (!hasRagdoll) 
            return;

        //Move the root of the character to the root of the ragdoll
        ragdoll.targetRoot.position = ragdoll.muscles[0].transform.position;

        //Start recovering from the ragdoll, enable collisions only when the NPCC recovery is finished
        ragdoll.muscleWeight = 1f;
        ragdoll.internalCollisions = false;
        ragdollRecovering = true;

        // The sign of the dot product between world up and the root muscle's forward axis picks
        // the get-up direction: negative gives -1, zero or positive gives 1; it is passed to the
        // animator with GetUp.
        float dir = Vector3.Dot(Vector3.up, ragdoll.muscles[0].transform.forward) < 0f ? -1 : 1;

        ragdollDisableDelay = 2f;

        anim.SetInteger("GetUpDir", (int)dir);
        anim.SetInteger("GetUp", 1);
    }

    /// <summary>
    /// Copies the first 15 muscles' joint target position, rotation and velocity into the
    /// replicated ragdoll array, so both the muscle list and the state array need at least 15
    /// entries; GetRagdollParts does the reverse on proxies.
    /// </summary>
    public void SetRagdollParts()
    {
        INetworkedGooberController state = base.state as INetworkedGooberController;

        for (int i = 0; i < 15; i++)
        {
            state.ragdoll[i].position = ragdoll.muscles[i].joint.targetPosition;
            state.ragdoll[i].rotation = ragdoll.muscles[i].joint.targetRotation;
            state.ragdoll[i].velocity = ragdoll.muscles[i].joint.targetVelocity;
        }
    }

    public void GetRagdollParts()
    {
        if (ragdoll == null)
            return;

        INetworkedGooberController state = base.state as INetworkedGooberController;

        for (int i = 0; i < 15; i++)
        {
            ragdoll.muscles[i].joint.targetPosition = state.ragdoll[i].position;
            ragdoll.muscles[i].joint.targetRotation = state.ragdoll[i].rotation;
            ragdoll.muscles[i].joint.targetVelocity = state.ragdoll[i].velocity;
        }
    }

    /// <summary>
    /// Per-frame work in order: keep the characters slot, replicate or read ragdoll parts, apply
    /// the one-time ragdoll force, run the ragdoll timer and recovery, update timers and movement
    /// targets, and set the body's layer and collider for the ragdoll state.
    /// </summary>
    public void Update()
    {
        if (firstUpdate)
        {
            firstUpdate = false;
            // Runs once; after this the ragdoll no longer moves with this transform, which is why
            // its transform is synced separately in Attached.
            ragdoll.transform.parent = null;
        }

        // The characters slot is rewritten every frame so it points to this object even if it was
        // cleared or replaced; the logs only report the mismatch.
        if (GameManagerBase.instance.characters[onlineIndex] == null)
        {
            DLog.Log("Character at this index [" + onlineIndex + "] is NOT there...? Fixing...");
        } else
        {
            if (GameManagerBase.instance.characters[onlineIndex] != this.gameObject)
            {
                DLog.Log("Character at this index [" + onlineIndex + "] is NOT this gameobject, it should be...? Fixing...");
            }
        }

        GameManagerBase.instance.characters[onlineIndex] = this.gameObject;

        //Update:
        //Replicate this down to other clients if the current client is the controlling entity, otherwise update locally
        if (entity.isOwner)
        {
            state.mirrorThrow = mirrorThrow;

            //Demo to work properly
            if (model.changeExpression == true)
            {
                // Random.Range with ints excludes the upper bound, so faces 0 to 8 are picked,
                // once per frame while changeExpression is on; the state write fires
                // ChangedExpression on the other peers.
                int faces = 9;
                int chosenFace = UnityEngine.Random.Range(0, faces);
                state.expressionFace = chosenFace;
                model.ChangeExpression(chosenFace);
            }

            ///RAGDOLL STUFF
            if (ragdolling)
            {
                SetRagdollParts();
            }
        } else
        {
            if (ragdolling)
            {
                GetRagdollParts();
            }
        }

        float deltaTime = timeline.deltaTime;

        bounceSFXTimer -= deltaTime;

        lastVelocity = rb.velocity;

        // Only on the first ragdolling frame: the stored force plus this frame's body velocity is
        // added to the root muscle as a velocity change, e.g. a force of (0,5,10) with a velocity
        // of (2,0,0) gives (2,5,10).
        if (!lastRagdolling && ragdolling)
        {
            ragdoll.muscles[0].joint.GetComponent<Timeline>().rigidbody.AddForce(additionalForceOnRagdoll + lastVelocity, ForceMode.VelocityChange);
        }

        lastRagdolling = ragdolling;

        //Do get up stuff:
        if (anim.GetInteger("GetUp") == 1)
        {
            // GetUp stays at 1 for a single frame after RecoverFromRagdoll sets it, then moves to
            // 2.
            anim.SetInteger("GetUp", 2);
        }

        // A dead character never starts recovery, so it stays ragdolled until DoRespawn clears the
        // flags.
        if (dead == false && ragdolling && !ragdollRecovering)
        {
            ragdollingTime += deltaTime;
            if (ragdollingTime >= ragdollingGetUpDelay)
            {
                ragdollingTime = 0;
                RecoverFromRagdoll();
            }
        }

        // With pinWeightRecoverSpeed 0.1, pinWeight climbs from 0 to 1 in 10 seconds; muscleSpring
        // rises by muscleSpringRecoverSpeed per second from 5 and is clamped to 50. Recovery ends
        // only when pinWeight is 1 and the 2 second delay has also run out.
        if (ragdollRecovering)
        {
            //raise the pinWeight and the spring values.
            ragdoll.pinWeight += deltaTime * pinWeightRecoverSpeed;
            ragdoll.pinWeight = Mathf.Clamp01(ragdoll.pinWeight);
            ragdoll.muscleSpring += deltaTime * muscleSpringRecoverSpeed;
            ragdoll.muscleSpring = Mathf.Clamp(ragdoll.muscleSpring, 0, 50);

            //WaitMuscle delay means more tripping
            ragdollDisableDelay -= deltaTime;

            if (ragdoll.pinWeight >= 1 && ragdollDisableDelay <= 0) //Keep the value held at 1 until the W00000000001t muscle delay has expired
            {
                ragdollRecovering = false;
                ragdolling = false;
                SetHeadIK(1f);
            }
        }


        //Turn Feet Dust on if they're grounded and walking, and not ragdolling.
        if (grounded && currentSpeed.sqrMagnitude > 0.5f && dead == false && !ragdolling)
        {
            // Emission needs grounded, alive, not ragdolling and a horizontal speed whose square
            // exceeds 0.5, i.e. above about 0.71 units per second.
            if (feetDust != null)
            {
                feetDust.GetComponent<ParticleSystem>().enableEmission = true;
            }
        }
        else
        {
            if (feetDust != null)
            {
                feetDust.GetComponent<ParticleSystem>().enableEmission = false;
            }
        }

        //Update Jumping value.
        _jumpDelay -= deltaTime;

        //Setup various values in the Update Range, since animations are updated in update.

        info = anim.GetCurrentAnimatorStateInfo(0);

        // Air values replace ground values whenever grounded is false, and grounded is only
        // refreshed on every second fixed step.
        curAccel = grounded ? accel : airAccel;
        curDecel = grounded ? decel : airDecel;

        localDirection = movement;
        direction = localDirection;

        // World-space point one input vector ahead of the current position; FixedUpdate passes it
        // to MoveTo as the destination.
        moveDirection = transform.position + direction;

        if (anim.GetInteger("Swinging") == 1)
        {
            // After DoPunch or DoKick resets swingDelay, two Update frames with Swinging at 1 move
            // it to 2.
            swingDelay += 1;
            if (swingDelay == 2)
            {
                anim.SetInteger("Swinging", 2);
            }
        }

        // Immobilized characters publish zero distance to the animator state and get no movement
        // target.
        if (Immobilized())
        {
            moveDirection = Vector3.zero;
            DistanceToTarget = 0;

            if (entity.isOwner)
            {
                state.DistanceToTarget = DistanceToTarget;
            }
        }

        //While ragdolling, the character body ignores physics and collisions
        if (ragdolling && !ragdollRecovering)
        {
            // During a ragdoll, before recovery starts, the capsule shrinks to zero height, loses
            // gravity and moves to a layer named for ignoring collisions, so only the ragdoll body
            // interacts with the world; recovery restores the normal layer and a height of 2.05.
            gameObject.layer = LayerMask.NameToLayer("IgnoreEverything");
            capsuleCollider.height = 0f;
            rb.useGravity = false;
        }
        else
        {
            gameObject.layer = LayerMask.NameToLayer("CharacterPhysics");
            capsuleCollider.height = 2.05f;
            rb.useGravity = true;
        }

        // Runs every frame, even while immobilized.
        DoSpinCheck(deltaTime);

        // Actual MOVEMENT happens in the FIXED UPDATE!!!
    }

    /// <summary>
    /// Clears death and ragdoll flags, restores full pin weight and a spring of 50, and moves both
    /// the ragdoll root and target root to the position. PuppetMaster is disabled here, and
    /// LateUpdate switches it to Kinematic after two frames through enablePuppetmasterNextFrame.
    /// </summary>
    public void DoRespawn(Vector3 position)
    {
        BoltConsole.Write("Respawning: " + onlineIndex);

        ragdollingTime = 0f;
        dead = false;    
        ragdoll.pinWeight = 1f;
        ragdoll.muscleSpring = 50f;
        ragdollRecovering = false;
        ragdolling = false;

        SetHeadIK(1f);

        ragdoll.muscles[0].joint.transform.position = position;
        ragdoll.targetRoot.position = position;
        ragdoll.muscles[0].joint.transform.position = position;

        ragdoll.internalCollisions = false;
        ragdoll.mode = PuppetMaster.Mode.Disabled;

        enablePuppetmasterNextFrame = 2;
    }

    /// <summary>
    /// Only the owner sends the respawn event; on other peers this call does nothing.
    /// </summary>
    public void Respawn(Vector3 position)
    {
        if (entity.isOwner)
        {
            Player_GauntletRespawnEvent evnt = Player_GauntletRespawnEvent.Create();
            evnt.onlineIndex = this.onlineIndex;
            evnt.position = position;
            evnt.Send();
        }
    }

    //Do a spin check (for spinning off the edge of the arena)
    public void DoSpinCheck(float dt)
    {
        // Returns only when both dead and ragdolling, so sampling goes on during a non-fatal
        // ragdoll.
        if (dead && ragdolling)
        {
            return;
        }

        if (doSpinRagdoll)
        {
            if (_delayBetweenSpinTest > 0)
            {
                _delayBetweenSpinTest -= dt;
            }
            else
            {
                _delayBetweenSpinTest = delayBetweenSpinTest;

                // One forward vector is stored per sample interval, and only the newest 60 are
                // kept; with a 0.1 second interval the window covers about 6 seconds.
                spinAngle.Add(rb.transform.forward);
                while (spinAngle.Count > 60)
                {
                    spinAngle.RemoveAt(0);
                }

                float total = 0;
                if (spinAngle.Count > 1)
                {
                    for (int i = 0; i < spinAngle.Count; i++)
                    {
                        if (i != 0)
                        {
                            total += Vector3.Angle(spinAngle[i - 1], spinAngle[i]);
                        }
                    }
                }

                // The threshold is 3000 degrees over up to 59 neighbour pairs, about 51 degrees
                // per sample on average when the list is full. Crossing it clears the history and
                // ragdolls the character with a random velocity between spinVelMin and spinVelMax
                // and no VFX.
                if (Mathf.Abs(total) > 50 * 60)
                {
                    spinAngle = new List<Vector3>();
                    EnterRagdoll(new Vector3(UnityEngine.Random.Range(spinVelMin.x, spinVelMax.x),
                        UnityEngine.Random.Range(spinVelMin.y, spinVelMax.y),
                        UnityEngine.Random.Range(spinVelMin.z, spinVelMax.z)), false);
                }
            }
        }
    }

    /// <summary>
    /// True while dead, ragdolling, recovering, or while the animator plays either get-up state; it
    /// blocks input in SimulateOwner, movement in FixedUpdate and kicks in Kicked.
    /// </summary>
    public bool Immobilized()
    {
        return dead || ragdolling || ragdollRecovering || isInState(getUpProneState) || isInState(getUpSupineState);
    }

    //Head IK
    public void SetHeadIK(float ikWeight)
    {
        // Sets the target weight and also snaps the LookAtIK weight to it at once; FixedUpdate
        // then eases toward headIk each step.
        headIk = ikWeight;

        RootMotion.FinalIK.LookAtIK ik = GetComponent<RootMotion.FinalIK.LookAtIK>();
        if (ik != null)
        {
            ik.solver.IKPositionWeight = headIk;
        }
    }

    /// <summary>
    /// Order per fixed step: gravity, fixed-step AI on the owner, head IK, dissolve, then (unless
    /// immobilized) ground check, landing effects, movement, speed limit, rotation, animator
    /// triggers and state values, held item placement, kick hits and dancing, ending with
    /// PostFixedUpdate.
    /// </summary>
    public void FixedUpdate()
    {
        //Fix gravity values.
        float dt = timeline.fixedDeltaTime;
        timeline.rigidbody.useGravity = useGravity;
        bool owner = entity.isOwner;

        if (rb != null)
        {
            rb.useGravity = useGravity;
        }

        if (!useGravity)
        {
            // Manual gravity, used only when useGravity is off; a gravityScale of 5 gives a
            // downward acceleration of 49.05.
            Vector3 force = new Vector3(0, -9.81f * gravityScale, 0);
            rb.AddForce(force, ForceMode.Acceleration);
        }

        if (owner)
        {
            GameManagerBase.instance.RunFixedUpdateAI(this.gameObject);
        }

        // With ground pounds enabled, this overrides any weight set by SetHeadIK: 0 during the
        // pound state and 1 otherwise.
        if (canDoGroundpound)
        {
            if (isInState(poundState))
            {
                headIk = 0f;
            } else
            {
                headIk = 1f;
            }
        }

        RootMotion.FinalIK.LookAtIK ik = GetComponent<RootMotion.FinalIK.LookAtIK>();
        if (ik != null)
        {
            // Eases the IK weight toward headIk; with a speed of 10 and a step of 0.02, each step
            // closes 20% of the remaining gap.
            ik.solver.IKPositionWeight = Mathf.Lerp(ik.solver.IKPositionWeight, headIk, headIkTransitionSpeed * dt);
        }

        if (dead)
        {
            // Dissolve starts after dissolveStartTime; with a start of 1 and a speed of 0.5, the
            // value is 0.5 at a dissolveTime of 2 and clamps to 1 from 3 onwards.
            model.speed = 0;
            dissolveTime += dt;
            if (dissolveTime > dissolveStartTime)
            {
                model.SetDissolve(Mathf.Clamp01((dissolveTime - dissolveStartTime) * dissolveSpeed));
            }
        }

        if (Immobilized())
        {
            // Dissolve above still runs for a dead body, but nothing below does while immobilized.
            rb.velocity = Vector3.zero;
            return;
        }

        bool hasLanded = grounded;

        // The counter goes 1 (no check) then 2 (check and reset to 0), so the raycast runs on
        // every second fixed step and grounded keeps its old value in between.
        isGroundedCheck++;
        if (isGroundedCheck > 1)
        {
            isGroundedCheck = 0;
            grounded = IsGrounded();
        }

        //Override grounded check, so we're not grounded for .14sec after we've jumped, otherwise
        //if we're colliding into a wall sideways we'll be bounced downwards into gravity, then while grounded we'll be affected by gravity
        //limiter into the floor, jumping us into the roof and preventing us from going back up their again, this is a failsafe to allow your NPCC to jump out of the ground:D
        if (_isGroundedJumpDelay > 0 && overrideGroundedCheck == true)
        {
            grounded = false;
            DLog.Log("Forcing isGrounded false because we JUST jumped, this hsould prevent getting stuck in the floor?");
        }

        _isGroundedJumpDelay -= dt;

        landSfxDelay -= dt;

        // Landing is grounded now but not at the start of this step; the first landing after spawn
        // plays no sound, and later sounds are at least 0.5 seconds apart.
        if (!hasLanded && grounded) //land
        {
            if (ignoreFirstLandSFX)
            {
                ignoreFirstLandSFX = false;
            }
            else
            {
                if (landSfxDelay <= 0)
                {
                    AudioManager.instance.PlayLandSFX(this.gameObject.transform);
                    landSfxDelay = 0.5f;
                }
            }

            if (landVFX != null)
            {
                landVFX.GetComponent<ParticleSystem>().Emit(30);
            }
        }

        // When the position has not changed since Update, the offset equals movement with y
        // removed, so an input of magnitude 0.7 or less adds no force: (0.5,0,0.5) moves,
        // (0.4,0,0.4) does not.
        MoveTo(moveDirection, curAccel, 0.7f, true); //move away

        //Deceleration:

        if (isInState(throwState))
        {
            // Throwing, punching and weapon swings cap speed at 10% of maxSpeed; holding caps it
            // at holdingSlowAmount of maxSpeed, and a dead body gets no deceleration here.
            float throwingMultiplier = 0.1f;

            ManageSpeed(curDecel, maxSpeed * throwingMultiplier, true);
        }

        else if (isInState(punchState) || swingStateMonitor.isInState)
        {
            float throwingMultiplier = 0.1f;

            ManageSpeed(curDecel, maxSpeed * throwingMultiplier, true);
        }
        else if (dead == false)
        {
            if (holdingObject != null)
            {
                ManageSpeed(curDecel, maxSpeed * holdingSlowAmount, true);
            }
            else
            {
                ManageSpeed(curDecel, maxSpeed, true);
            }
        }

        //Factor in new Quaternion rotation lerping for better rotation handling at higher speeds
        if (!isInState(kickState))
        {
            // Rotation is skipped during a kick; otherwise the body turns toward the input at
            // rotationSpeed on the ground or airRotationSpeed in the air.
            if (direction.magnitude != 0)
            {
                if (grounded)
                {
                    if (localDirection != Vector3.zero)
                    {
                        rb.MoveRotation(Quaternion.Slerp(gameObject.transform.rotation, Quaternion.LookRotation(localDirection), (float)timeline.fixedDeltaTime * rotationSpeed));
                    }
                }
                else
                {
                    if (localDirection != Vector3.zero)
                    {
                        rb.MoveRotation(Quaternion.Slerp(gameObject.transform.rotation, Quaternion.LookRotation(localDirection), (float)timeline.fixedDeltaTime * airRotationSpeed));
                    }
                }
            } else if (grounded && overrideFacingDirection)
            {
                if (facingDirectionOverride != Vector3.zero)
                {
                    // Without input, a grounded character with an override turns toward
                    // facingDirectionOverride; this writes the transform rotation directly rather
                    // than through MoveRotation.
                    gameObject.transform.rotation = Quaternion.Slerp(gameObject.transform.rotation, Quaternion.LookRotation(facingDirectionOverride), (float)timeline.fixedDeltaTime * rotationSpeed);
                }
            }
        }

        if (anim)
        {
            // A queued punch becomes a weapon swing when a weapon is attached; only the owner
            // fires the replicated trigger, but every peer clears the flag.
            if (punching)
            {
                if (weapon == null)
                {
                    if (owner)
                    {
                        state.Punching(); //Run punching animation, run it a frame or two before the actual punching so boxing animations are synced up with the actual punching
                    }
                    punching = false;
                } else
                {
                    if (owner)
                    {
                        state.Swing();
                    }
                    punching = false;
                }
            }

            if (kicking)
            {
                if (owner)
                {
                    state.Kicking();
                }

                kicking = false;
            }

            if (owner)
            {

                {
                    // Tiny distances are published as exactly 0.
                    if (DistanceToTarget < 0.0001)
                    {
                        DistanceToTarget = 0;
                    }

                    state.DistanceToTarget = DistanceToTarget;
                }

                {
                    state.IsGrounded = grounded;
                }

                // Gravity scale for the manual gravity above: 10 during the second pound state, 0
                // or 5 during the first depending on the GravityMultiplier parameter, and 5
                // otherwise; it has no effect while useGravity is on.
                if (isInState(poundState) || isInState(poundState2))
                {
                    if (isInState(poundState2))
                    {
                        gravityScale = 10; //Lets us fall almost instatenously.
                    }
                    else
                    {
                        //We cancel gravity during animations that use the GravityMultiplier variable.
                        float gravFloat = anim.GetFloat("GravityMultiplier");
                        if (gravFloat == 1)
                        {
                            gravityScale = 0;
                        } else
                        {
                            gravityScale = 5;
                        }
                    }
                }
                else
                {
                    gravityScale = 5;
                }

                state.VelocityY = rb.velocity.y; //Update this value for the state machine...?
            }
        }

        //Position and rotate object in hand:
        if (state.holdingObject != -1) //We're holding something which is in the online mappings
        {
            // Animator layer 1 is fully weighted only while the replicated index resolves to an
            // existing object, and is zeroed when the index is -1; only the owner positions the
            // item here.
            HoldableObject obj = HoldableObject.GetObjectByID(state.holdingObject);
            if (obj != null)
            {
                GameObject holding = obj.gameObject;
                if (holding != null)
                {
                    anim.SetLayerWeight(1, 1f);

                    if (owner)
                    {
                        PositionHoldingObject();
                    }
                }
            }
        } else
        {
            anim.SetLayerWeight(1, 0f);
        }

        if (isInState(kickState))
        {
            // The hit check runs on every fixed step the kick state is active, but each object is
            // hit at most once per kick (kickedObjects, cleared as the kick starts).
            Punch(true);

            // The character is pushed forward at kickMovementScale for the first 70% of each kick
            // loop and then stopped; e.g. at a normalized time of 1.5 the fraction is 0.5, so it
            // still moves.
            if ((info.normalizedTime % 1) < 0.7f)
            {
                rb.velocity = transform.forward * kickMovementScale;
            }
            else
            {
                rb.velocity = Vector3.zero;
            }
        }

        // After StartDancing, danceDelay is 1 (each step with Dancing at 0 resets it to 2 and then
        // subtracts 1), so the next fixed step brings it to 0 and sets Dancing to 2.
        if (anim.GetInteger("Dancing") == 0)
        {
            danceDelay = 2;
        }

        danceDelay--;

        if (danceDelay <= 0)
        {
            if (anim.GetInteger("Dancing") == 1)
            {
                anim.SetInteger("Dancing", 2);
            }
        }

        PostFixedUpdate();
    }

    public void PostFixedUpdate()
    {
        // The offset is externalForces times the step times 60; at a step of 0.02, an
        // externalForces of (1,0,0) moves the body 1.2 units that step.
        rb.MovePosition(this.gameObject.transform.position + externalForces * timeline.fixedDeltaTime * 60f); //Multiplying delta time by the same snapshot interval Bolt uses, but for physics this might need to be different
        externalForces = Vector3.zero;
    }

    public void AttachWeapon(GameObject weaponPrefab)
    {
        AttachWeapon(weaponPrefab, Vector3.zero);
    }

    /// <summary>
    /// Instantiates the weapon, parents it to the right hand at the given local position with no
    /// rotation, makes it ignore the character's colliders and closes the right hand; the prefab
    /// needs a Collider and a Weapon component.
    /// </summary>
    public void AttachWeapon(GameObject weaponPrefab, Vector3 localPosition)
    {
        if (weaponPrefab == null)
        {
            Debug.Log("Cant attach a weapon to the player if the weapon is null!");
            return;
        }

        GameObject newWeapon = Instantiate(weaponPrefab);
        this.weapon = newWeapon;

        ConnectWeapon(newWeapon, rightHandAttach, localPosition, Vector3.zero);

        SetRightHand(false);

        //we have to run this after we've pickedup weapon
        Weapon script = newWeapon.GetComponent<Weapon>();
        script.user = this;
    }

    /// <summary>
    /// Curl stays at 0.9 in both cases; only the motor weight changes, 1 for closed and 0 for open.
    /// </summary>
    public void SetLeftHand(bool open)
    {
        if (!open)
        {
            GetComponent<BoneController>().GetMotor<FingerPoseMotor>().LeftCurl = 0.9f;
            GetComponent<BoneController>().GetMotor<FingerPoseMotor>().LeftWeight = 1;
        }
        else
        {
            GetComponent<BoneController>().GetMotor<FingerPoseMotor>().LeftCurl = 0.9f;
            GetComponent<BoneController>().GetMotor<FingerPoseMotor>().LeftWeight = 0;
        }
    }

    public void SetRightHand(bool open)
    {

        if (!open)
        {
            GetComponent<BoneController>().GetMotor<FingerPoseMotor>().RightCurl = 0.9f;
            GetComponent<BoneController>().GetMotor<FingerPoseMotor>().RightWeight = 1;
        }
        else
        {
            GetComponent<BoneController>().GetMotor<FingerPoseMotor>().RightCurl = 0.9f;
            GetComponent<BoneController>().GetMotor<FingerPoseMotor>().RightWeight = 0;
        }
    }

    void ConnectWeapon(GameObject weapon, Transform parent, Vector3 positionOffset, Vector3 rotationOffset)
    {
        //Ignore collisions:
        IgnoreCollisions(weapon.GetComponent<Collider>(), true);

        weapon.transform.parent = parent;
        weapon.transform.localPosition = positionOffset;
        weapon.transform.localRotation = Quaternion.Euler(rotationOffset);
    }

    /// <summary>
    /// Sets collision ignoring between the given collider and the collider on this object plus
    /// every collider below it, including the ragdoll's only while it is still parented here.
    /// </summary>
    public void IgnoreCollisions(Collider other, bool ignore = true)
    {
        Physics.IgnoreCollision(other, GetComponent<Collider>(), ignore);
        Collider[] objects = transform.GetComponentsInChildren<Collider>();
        foreach (Collider collider in objects)
        {
            Physics.IgnoreCollision(other, collider, ignore);
        }
    }

    /// <summary>
    /// Places the held item after animation every frame, and counts down the PuppetMaster
    /// re-enable: DoRespawn sets 2, so the second LateUpdate switches the ragdoll to Kinematic, and
    /// the default -1 never triggers it.
    /// </summary>
    public void LateUpdate()
    {
        PositionHoldingObject();

        if (enablePuppetmasterNextFrame > 0)
        {
            enablePuppetmasterNextFrame--;
            if (enablePuppetmasterNextFrame <= 0)
            {
                ragdoll.mode = PuppetMaster.Mode.Kinematic;
            }
        }
    }

    /// <summary>
    /// Keeps the item's pickup-time orientation relative to the character: if the character has
    /// turned 90 degrees about up since pickup, the item turns 90 degrees too. Position is the
    /// right hand plus holdingObjectOffset in the character's local axes.
    /// </summary>
    public void PositionHoldingObject()
    {
        if (state.holdingObject == -1)
        {
            return;
        }

        HoldableObject holdable = HoldableObject.GetObjectByID(state.holdingObject);
        if (holdable == null)
        {
            return;
        }

        GameObject holding = holdable.gameObject;

        if (holding == null)
        {
            return;
        }

        holding.transform.rotation = Quaternion.Inverse(playerPickupRotation) * this.transform.rotation * holdingObjectPickupRotation;
        holding.transform.position = rightHandAttach.transform.position + transform.TransformDirection(holdingObjectOffset);
    }

    /// <summary>
    /// Pushes toward the destination by acceleration times the fixed step as a velocity change and
    /// records the horizontal distance in DistanceToTarget; returns true without pushing when
    /// within stopDistance.
    /// </summary>
    public bool MoveTo(Vector3 destination, float acceleration, float stopDistance, bool ignoreY)
    {
        Vector3 forceToAdd = destination - transform.position; //The direction to go
        if (ignoreY == true)
        {
            forceToAdd.y = 0;
        }

        DistanceToTarget = forceToAdd.magnitude;

        if (DistanceToTarget <= stopDistance)
        {
            return true; //Reached destination, return true
        }

        rb.AddForce(forceToAdd.normalized * acceleration * timeline.fixedDeltaTime, ForceMode.VelocityChange);

        return false;
    }

    /// <summary>
    /// Brakes by a fraction of the horizontal velocity each step, e.g. decel 5 at a step of 0.02
    /// removes 10%. If the full speed still exceeds maxSpeed times 100 times the step (twice
    /// maxSpeed at 0.02), it brakes again with the same amount.
    /// </summary>
    public void ManageSpeed(float deceleration, float maxSpeed, bool ignoreY)
    {

        currentSpeed = rb.velocity;

        if (ignoreY)
        {
            currentSpeed.y = 0;
        }
        Timeline T = this.timeline;

        if (currentSpeed.magnitude > 0)
        {
            rb.AddForce(-currentSpeed * deceleration * T.fixedDeltaTime, ForceMode.VelocityChange);

            if (rb.velocity.magnitude > maxSpeed * (100f * T.fixedDeltaTime))
            {
                rb.AddForce(-currentSpeed * deceleration * T.fixedDeltaTime, ForceMode.VelocityChange);
            }
        }
    }

    //Check the layer mask of the ground they're standing on to see if you should be able to walk there
    public bool IsGrounded()
    {
        // One ray from the capsule's centre height downward, 1.94 units long, against
        // groundRaycastLayers; a trigger or a collider-less hit gives false.
        Vector3 start = base.gameObject.transform.position + new Vector3(0, capsuleCollider.center.y, 0);

        float halfSize = 1.89f;

        List<Vector3> points = new List<Vector3>() { start };

        foreach (var point in points) //Symmetric bumps, bug if asymmetric, use 4 raycasts for that
        {
            RaycastHit ray = new RaycastHit();

            if (Physics.Raycast(point, Vector3.down,
                out ray, halfSize + 0.05f, groundRaycastLayers))
            {
                // Set for any hit, trigger or not, before the checks below.
                platform = ray.transform.gameObject;

                //this is the raycast hit transform, so the one that's running under the current character...?
                Transform t = ray.transform;
                string tag = t.tag;
                Collider col = t.GetComponent<Collider>();

                if (col == null)
                {
                    continue;
                }

                if (col.isTrigger)
                {
                    //We hit a trigger, ignore it.
                }
                else
                {
                    // Slope is the angle between the hit normal and up, so flat ground gives 0;
                    // the downward push applies only below slopeLimit, off Pushable objects, and
                    // when preventSlip is set.
                    slope = Vector3.Angle(ray.normal, Vector3.up);  //Get approximate slope we're standing on

                    if (Mathf.Abs(slope) < slopeLimit)
                    {
                        if (tag != "Pushable")
                        {
                            //Makes player slip down slopes :D, other then when they are standing on top of pushable objects:
                            Vector3 slip = new Vector3(0, -slideAmount, 0);

                            if(preventSlip)
                            {
                                rb.AddForce(slip, ForceMode.VelocityChange);
                            }
                        }
                    }

                    // Carries the character with the platform: its horizontal velocity times
                    // movingPlatformFriction and the step is added as a velocity change; these
                    // tags need a Rigidbody.
                    if (tag == "MovingPlatform" || tag == "Pushable")
                    {
                        movingObjSpeed = t.GetComponent<Rigidbody>().velocity;
                        movingObjSpeed.y = 0f;
                        rb.AddForce(movingObjSpeed * movingPlatformFriction * timeline.fixedDeltaTime, ForceMode.VelocityChange);
                    }
                    else
                    {
                        movingObjSpeed = Vector3.zero;
                    }

                    // Standing on a Player or Bounce object never counts as grounded; falling onto
                    // one within 2.05 units bounces instead.
                    if (tag == "Player" || tag == "Bounce")
                    {
                        float dist = Vector3.Distance(t.position, transform.position);

                        if (dist < 2.05f)
                        {
                            if (rb.velocity.y < 0)
                            {
                                BounceOnPlayer();
                            }
                        }
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    //Bolt stuff
    public void DoJump()
    {
        // Jump scales jumpStrength by the fixed step and jumpForceScale before applying it.
        Jump(jumpStrength);
    }

    public void DoPound()
    {
        // Raises the state event that Attached maps to the Frontflip animator trigger.
        state.OnFrontflip();
    }

    /// <summary>
    /// Collects the targets named by TagForwarder components on overlapping objects, without
    /// duplicates, and hits each one that has a Rigidbody and is within 2 units: characters are
    /// punched or kicked, other Punchable objects get OnPunch.
    /// </summary>
    public void Punch(bool isKick = false)
    {
        if (dead || ragdolling)
        {
            return;
        }

        var objectsToPunch = new List<GameObject>();
        List<TagForwarder> tagForwarders = new List<TagForwarder>();
        for (int i = 0; i < actionVolume.overlappingObjects.Count; i++)
        {
            if (actionVolume.overlappingObjects[i] != null)
            {
                
                tagForwarders = actionVolume.overlappingObjects[i].transform.GetComponentsInChildren<TagForwarder>().ToList();
            }

            if (tagForwarders.Count != 0)
            {
                for (int ii = 0; ii < tagForwarders.Count; ii++)
                {
                    if (tagForwarders[ii].obj == null)
                    {
                        continue;
                    }

                    if (!objectsToPunch.Contains(tagForwarders[ii].obj))
                        objectsToPunch.Add(tagForwarders[ii].obj);
                }
            }
        }

        for (var i = 0; i < objectsToPunch.Count; i++)
        {
            var force = objectsToPunch[i].transform.position - gameObject.transform.position;

            force = new Vector3(force.x, 0, force.z);

            Rigidbody rb = objectsToPunch[i].GetComponent<Rigidbody>();

            // For a kick, each target is hit once per kick; the list is cleared in DoKick.
            if (rb != null && Vector3.Distance(objectsToPunch[i].transform.position, this.transform.position) < 2f)
            {
                if (isKick)
                {
                    if (kickedObjects.Contains(objectsToPunch[i]))
                        continue;
                    kickedObjects.Add(objectsToPunch[i]);
                }
                // Only the horizontal direction is kept: a target at (0.6,0,0.8) relative with a
                // punchForce of (10,5) gets (6,5,8); kicks also use punchForce.
                Vector3 forceVector = new Vector3(force.normalized.x * punchForce.x, 0, force.normalized.z * punchForce.x) + new Vector3(0, punchForce.y, 0);

                if (objectsToPunch[i].GetComponent<NetworkedGooberController>() != null)
                {
                    NetworkedGooberController npcc = objectsToPunch[i].GetComponent<NetworkedGooberController>();

                    if (!isKick)
                    {
                        npcc.Punched(forceVector, false, this.onlineIndex);
                    }
                    else
                    {
                        npcc.Kicked(forceVector, this.onlineIndex);
                    }
                }
                else if (objectsToPunch[i].GetComponent<Punchable>() != null)
                {
                    objectsToPunch[i].GetComponent<Punchable>().OnPunch();
                }
            }
        }
    }

    /// <summary>
    /// Ignored while dead or ragdolling; otherwise reports the hit over the network and, unless
    /// useKnockback is set, ragdolls this character with the punch vector.
    /// </summary>
    public void Punched(Vector3 punch, bool useKnockback = false, int puncher = -1)
    {
        if (dead || ragdolling)
            return;

        //send punch
        SendPunchedEvent(puncher, onlineIndex);

        if (!useKnockback)
        {
            EnterRagdoll(punch);
        }
    }

    public void SendPunchedEvent(int puncher, int punchee)
    {
        BoltConsole.Write("--------------------------------------Sending punched Event");
        PlayerPunchedEvent evnt = PlayerPunchedEvent.Create();
        evnt.onlineIndex = punchee;
        evnt.puncher = puncher;
        evnt.Send();
    }

    /// <summary>
    /// Listeners get the indices on every peer that runs this; only the server updates the hit
    /// counters, indexed by the puncher and punchee online indices.
    /// </summary>
    public void PunchedEventCallback(int puncher, int punchee)
    {
        if (onPunched != null)
        {
            onPunched(puncher, punchee);
        }

        if (BoltNetwork.isServer)
        {
            GamesManager.instance.bgsTimesPunched[puncher]++;
            GamesManager.instance.bgsTimesHit[punchee]++;
        }
    }

    /// <summary>
    /// Uses the wider Immobilized guard, so unlike a punch, a kick also misses characters that are
    /// recovering or getting up.
    /// </summary>
    public void Kicked(Vector3 punch, int puncher = -1)
    {
        if (Immobilized())
            return;

        SendKickedEvent(puncher, onlineIndex);

        EnterRagdoll(punch);
    }

    public void SendKickedEvent(int puncher, int punchee)
    {
        PlayerKickedEvent evnt = PlayerKickedEvent.Create();
        evnt.onlineIndex = punchee;
        evnt.puncher = puncher;
        evnt.Send();
    }

    public void KickedEventCallback(int puncher, int punchee)
    {
        if (onKicked != null)
        {
            onKicked(puncher, punchee);
        }

        if (BoltNetwork.isServer)
        {
            GamesManager.instance.bgsTimesPunched[puncher]++;
            GamesManager.instance.bgsTimesHit[punchee]++;
        }
    }

    /// <summary>
    /// Spawns the impact effect at the head bone and plays a sound there; impactVFXPrefab must be
    /// set.
    /// </summary>
    public void CreatePunchVFX()
    {
        GameObject obj = Instantiate(impactVFXPrefab);
        obj.transform.position = model.headBone.transform.position;

        AudioManager.instance.PlaySillyImpactSound(obj.transform);
    }

    /// <summary>
    /// Routes through the broadcast event, so every peer ragdolls the character via DoEnterRagdoll.
    /// </summary>
    public void EnterRagdoll(Vector3 force, bool showVFX = true)
    {
        SendRagdollEvent(onlineIndex, force, showVFX);
    }

    /// <summary>
    /// Restarts both jump timers, plays sounds (a grunt half the time), clears vertical velocity
    /// and adds the scaled force in Force mode; jumpStrength (0,10,0) at a step of 0.02 and scale
    /// 100 gives a force of (0,20,0) for one step.
    /// </summary>
    public void Jump(Vector3 velocity)
    {
        _jumpDelay = jumpDelay;
        _isGroundedJumpDelay = isGroundedJumpDelay;
        AudioManager.instance.PlayJumpSFX(transform);

        if (UnityEngine.Random.value > 0.5f)
        {
            AudioManager.instance.PlayGrunt(ragdoll.transform.GetChild(0));
        }


        rb.velocity = new Vector3(rb.velocity.x, 0f, rb.velocity.z);

        Vector3 dir = velocity * timeline.fixedDeltaTime * jumpForceScale;

        //add velocity directionally, without messing with gravity, so we get a smoother, more floaty jump.
        rb.AddForce(dir, ForceMode.Force);
    }

    /// <summary>
    /// Replaces all velocity with an upward velocity change of bounceSpeed times the step: 500 at
    /// 0.02 gives 10 upward. Sounds play only when bounceSFXTimer has reached 0.
    /// </summary>
    public void BounceOnPlayer()
    {
        DLog.Log("BounceOnPlayer " + onlineIndex);
        if (!canBounceOnPlayer)
        {
            return;
        }

        if (bounceSFXTimer <= 0)
        {
            AudioManager.instance.PlayGrunt(ragdoll.transform.GetChild(0));
            AudioManager.instance.PlayLandSFX(ragdoll.transform.GetChild(0));
        }

        rb.velocity = Vector3.zero;
        rb.AddForce(Vector3.up * bounceSpeed * timeline.fixedDeltaTime, ForceMode.VelocityChange);
        bouncing = true;
    }

    /// <summary>
    /// Unlike BounceOnPlayer, this ignores canBounceOnPlayer; sounds need playSFX and an expired
    /// timer, and showVFX needs landVFX set.
    /// </summary>
    public void BounceOnPlayerOverride(bool playSFX = false, bool showVFX = false)
    {
        if (onlineIndex == 0)
        {
            DLog.Log("BounceOnPlayerOverride");
        }
        if (bounceSFXTimer <= 0 && playSFX)
        {
            AudioManager.instance.PlayGrunt(ragdoll.transform.GetChild(0));
            AudioManager.instance.PlayLandSFX(ragdoll.transform.GetChild(0));
        }

        rb.velocity = Vector3.zero;
        rb.AddForce(Vector3.up * bounceSpeed * timeline.fixedDeltaTime, ForceMode.VelocityChange);
        bouncing = true;

        if (showVFX)
        {
            landVFX.GetComponent<ParticleSystem>().Emit(30);
        }
    }

    /// <summary>
    /// Compares with the state cached in the last Update, not the animator's live state.
    /// </summary>
    public bool isInState(int state)
    {
        return (info.fullPathHash == state);
    }

    //SFX Event_Footsteps
    public void Event_SFX_Footsteps()
    {
        // A volume of exactly 0 plays no footsteps.
        if (footstepsVolume == 0)
        {
            return;
        }

        AudioManager.instance.PlayFootstepsSound(this.transform, footstepsVolume, -1);
    }

    /// <summary>
    /// Runs the hit check, then allows actions again, which ends the block set by DoPunch.
    /// </summary>
    public void Event_Punch()
    {
        Punch();
        canDoAction = true;
    }

    public void Event_PoundForce()
    {
        DLog.Log("Applying pound force");
        // A downward velocity change of poundForce times the step: 10 at 0.02 gives 0.2 per call.
        rb.AddForce(Vector3.down * poundForce * timeline.fixedDeltaTime, ForceMode.VelocityChange);
    }

    public void PlayPunchSFX()
    {
    }

    public void PlayKickSFX()
    {
    }

    public void Event_Throw()
    {
        
    }

    /// <summary>
    /// Clears the action block set by DoPunch, DoKick or pickup without running a hit check.
    /// </summary>
    public void Reset_CanDoAction()
    {
        canDoAction = true;
    }

    public void _OnPunched(int puncher, int punchee)
    {
        BoltConsole.Write("OnPunched");
    }
    
    public void OnDestroy()
    {

        //Destory detached ragdoll
        UnityEngine.Debug.Log("Destroying NGC, destroying detached ragdoll as well");
        // The ragdoll was unparented on the first Update, so it is not destroyed with this object
        // and has to be destroyed here.
        if (ragdoll != null && ragdoll.gameObject != null)
            Destroy(ragdoll.gameObject);
        BoltConsole.Write("Destroying NGC player: " + onlineIndex);
    }
}
