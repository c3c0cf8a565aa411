/*
 * Drives one networked player character in the eating minigame. Attached reads the online index
 * from the CharacterCustomization attach token, and the owner copies it into replicated state and
 * takes control. It then registers the object with GameManagerBase and, on the owner, sends
 * InitializePlayerDataUnready. Start, which depends on that index, finds the local input slot,
 * applies colour and costume, and adds a controller cloned from the game manager's template. Each
 * owner tick, SimulateOwner runs the AI for AI players and copies its button choices into the
 * controller, unless the character is immobilized. OnDestroy also removes the ragdoll object.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using UnityEngine;
using Bolt;
using System;
using RootMotion.Dynamics;
using Random = UnityEngine.Random;

public class NetworkedGooberEatingController : EntityBehaviour<INetworkedGooberEatingController>
{
    /// <summary>
    /// Stays -1 when this peer has no local input slot for the character. Start forces it back to
    /// -1 on non-owners.
    /// </summary>
    public int localIndex = -1;
    
    [Header("----- Refs -----")]
    public PuppetMaster ragdoll;

    public CharacterModel model;

    public ControllerLogicBase controller;

    public BehaviorTree behaviourTree;

    public Animator anim;

    public OverlappingTrigger actionVolume;

    public int onlineIndex;
    public Vector3 movement;
    
    private Rigidbody rb;
    
    /// <summary>
    /// Full-path hashes of animator states. isInState compares one of them against
    /// info.fullPathHash.
    /// </summary>
    public static int throwState = Animator.StringToHash("Base Layer.Throw");
    public static int punchState = Animator.StringToHash("Base Layer.Punch");
    public static int kickState = Animator.StringToHash("Base Layer.Kick");
    public static int getUpProneState = Animator.StringToHash("Base Layer. GetUpProne");
    public static int getUpSupineState = Animator.StringToHash("Base Layer. GetUpSupine");
    
    [Header("----- Animator -----")]
    AnimatorStateInfo info;
    public SubStateMonitor swingStateMonitor;
    
    [Header("----- Ragdoll -----")]
    public bool hasRagdoll;
    public bool ragdolling;
    public bool ragdollRecovering;
    public bool lastRagdolling;
    public float ragdollingTime;
    public float ragdollingGetUpDelay;
    public Vector3 lastVelocity;
    public Vector3 additionalForceOnRagdoll;
    public bool doSpinRagdoll;
    private float _delayBetweenSpinTest;
    public Vector3 spinVelMin;
    public Vector3 spinVelMax;

    public bool enableRagdollWhenPastThreshold;
    public Vector3 ragdollVelocityThreshold;

    private float ragdollDisableDelay = 2f;

    public float pinWeightRecoverSpeed = 0.1f;
    public float muscleSpringRecoverSpeed = 1f;
        
    public List<Vector3> spinAngle = new List<Vector3>();
    public float delayBetweenSpinTest = 0.1f;

    [Header("----- Dissolve -----")]
    public bool dead = false;
    public float dissolveTime;
    public float dissolveSpeed;
    public float dissolveStartTime;

    [Header("----- Movement -----")]
    public bool grounded;
    public bool lastGrounded;

    public Vector3 direction;
    public Vector3 moveDirection;
    public Vector3 currentSpeed;
    public Vector3 localDirection;
    public float DistanceToTarget;
    public float jumpDelay = 0.16f;
    private float _jumpDelay = 0.16f;


    public float accel;
    public float decel;
    public float airAccel;
    public float airDecel;
    public float curAccel;
    public float curDecel;
    public float maxSpeed;
    public float rotationSpeed;
    public float airRotationSpeed;
    public float jumpForceScale = 100f;
    
    public bool canBounceOnPlayer = true;
    
    public LayerMask groundRaycastLayers;

    public Vector3 facingDirectionOverride;
    public bool overrideFacingDirection;
    
    public Vector3 jumpStrength;
    public Vector3 externalForces;

    public int swingDelay;

    [Header("----- Actions -----")] 
    public bool canDoAction = true;

    [Header("----- Punching -----")] 
    public bool punching = false;
    public Vector2 punchForce;
    public GameObject impactVFXPrefab;

    public Action onPunch;
    public Action<int, int> onPunched;

    public bool kicking = false;
    public Vector2 kickForce;
    public AnimationCurve kickMovementForce = new AnimationCurve();
    public float kickMovementScale = 1f;

    public Action onKick;
    public Action<int, int> onKicked;

    public GameObject holdingObject;
    [Header("----- Holding -----")]
    public int holdingObjectIndex = -1;
    public Vector3 holdingObjectOffset;
    public Quaternion holdingObjectPickupRotation;
    public Quaternion playerPickupRotation;
    public float holdingSlowAmount = 0.8f;

    [Header("----- Moving Platforms -----")]
    public Vector3 movingObjSpeed;
    public float movingPlatformFriction;

    public float slope;
    public GameObject platform;

    public float slopeLimit;
    public float slideAmount;

    public bool bouncing;
    public float bounceSpeed;
    
    public GameObject weapon;
    public GameObject weaponToAttach;
    
    public int weaponAttack;
    public bool swingingWeapon;

    [Header("----- Attach Points -----")]
    public Transform feetAttach;
    public Transform rightHandAttach;

    [Header("----- VFX -----")] 
    public GameObject feetDustPrefab;
    public GameObject feetDust;
    public GameObject landVFX;

    [Header("----- SFX -----")]
    public bool ignoreFirstLandSFX = true;
    public float footstepsVolume = 1f;

    private bool firstUpdate = true;
    
    [HideInInspector]
    public bool pretendPlayer;
    
    private int danceDelay = 2;

    public override void Attached()
    {
        base.Attached();

        // Runs before the owner copies the token value into state below, so it sees whatever state
        // held at attach time.
        if (state.onlineIndex == -1)
        {
            Debug.LogError("Trying to create a NPCC with an invalid (-1) online index " + name);
        }

        // The cast requires the entity to have been instantiated with a CharacterCustomization
        // token. Its onlineIndex is the source of truth for this peer's onlineIndex field.
        var token = (CharacterCustomization) entity.attachToken;
        Debug.Log("Attached NGC eating: ");
        BoltConsole.Write("state: " + state.onlineIndex + " token: " + token.onlineIndex);
        Debug.Log("state: " + state.onlineIndex + " token: " + token.onlineIndex);
        onlineIndex = token.onlineIndex;
        
        // Only the owner writes state.onlineIndex. Other peers read the replicated value on the
        // registration line below.
        if (entity.isOwner)
        {
            state.onlineIndex = token.onlineIndex;
            entity.TakeControl();
        }
        
        BoltConsole.Write("NPCC::Attached() state.onlineIndex: " + state.onlineIndex);
        // Used directly as an array index, so a -1 or out-of-range online index throws here.
        GameManagerBase.instance.characters[state.onlineIndex] = (gameObject);
        
        rb = GetComponent<Rigidbody>();
        anim = GetComponent<Animator>();

        if (entity.isOwner)
        {
            // Only the owning peer sends the event, so it goes out once per character rather than
            // once per peer.
            InitializePlayerDataUnready pdu = InitializePlayerDataUnready.Create();
            pdu.onlineIndex = onlineIndex;
            pdu.Send();
        }
    }

    public void Start()
    {
        // A linear search over local slots. If several slots match, the last one wins; if none
        // match, localIndex keeps its previous value. Example: localToOnline [3, 5] and
        // onlineIndex 5 gives localIndex 1.
        for (int i = 0; i < PlayerManager.instance.localToOnline.Count; i++)
        {
            if (PlayerManager.instance.localToOnline[i] == onlineIndex)
            {
                localIndex = i;
            }
        }
        
        model = GetComponent<CharacterModel>();

        // The colour is found indirectly: the player's PlayerColorIndex selects an entry in the
        // shared colors palette.
        model.characterColor = PlayerManager.instance.colors[PlayerManager.instance.players[onlineIndex].PlayerColorIndex].color;
        model.costumeToLoad[0] = PlayerManager.instance.players[onlineIndex].playerCostume[0];
        model.costumeToLoad[1] = PlayerManager.instance.players[onlineIndex].playerCostume[1];
        model.costumeToLoad[2] = PlayerManager.instance.players[onlineIndex].playerCostume[2];
        
        model.Initialize(onlineIndex);
        
        // Overrides any match found above, so only the owning peer binds a local input slot.
        if (!entity.isOwner)
        {
            localIndex = -1;
        }
        
        // Adds a component of the template's runtime type, so a subclass of ControllerLogicBase is
        // kept. Copy then transfers the template's settings before Setup binds the slot.
        controller = (gameObject.AddComponent(GameManagerBase.instance.playerController.GetType()) as ControllerLogicBase);
        controller.Copy(GameManagerBase.instance.playerController);
        controller.Setup(localIndex);
        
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

        // When immobilized, the tick returns early and skips both the AI run and controller.Reset.
        if (Immobilized())
        {
            return;
        }

        bool ai = false;
        if (PlayerManager.instance.players[onlineIndex].isAI)
        {
            ai = true;
            if (behaviourTree != null)
            {
                behaviourTree.SetVariableValue("difficulty", GameManagerBase.instance.GetAICurve(onlineIndex));
                behaviourTree.SetVariableValue("jump", false);
                behaviourTree.SetVariableValue("movement", Vector3.zero);
                behaviourTree.SetVariableValue("punch", false);
                behaviourTree.SetVariableValue("kick", false);
                behaviourTree.SetVariableValue("useItem", false);
                behaviourTree.SetVariableValue("pickupObject", false);
                behaviourTree.SetVariableValue("playerIndex", onlineIndex);
                
                GameManagerBase.instance.RunAI(gameObject);
                
                // Each cast assumes the tree variable holds a bool. A missing variable or another
                // type throws.
                controller._jump = (bool)behaviourTree.GetVariable("jump").GetValue();
                controller._punch = (bool)behaviourTree.GetVariable("punch").GetValue();
                controller._kick = (bool)behaviourTree.GetVariable("kick").GetValue();
                controller._useItem = (bool)behaviourTree.GetVariable("useItem").GetValue();
                controller._pickupObject = (bool)behaviourTree.GetVariable("pickupObject").GetValue();
            }
            else
            {
                GameManagerBase.instance.RunAI(gameObject);
            }
        }

        if (pretendPlayer)
        {
            ai = false;
        }
        
        controller.Reset();
    }

    public bool Immobilized()
    {
        // True while dead, ragdolling, recovering, or in either get-up animator state. Any one of
        // these blocks SimulateOwner.
        return dead || ragdolling || ragdollRecovering || isInState(getUpProneState) || isInState(getUpSupineState);
    }

    public void FixedUpdate()
    {
        // Only the owner runs fixed-step AI, which matches SimulateOwner running only on the
        // owner.
        if (entity.isOwner)
        {
            GameManagerBase.instance.RunFixedUpdateAI(gameObject);
        }
    }

    public bool isInState(int state)
    {
        return info.fullPathHash == state;
    }

    /// <summary>
    /// The ragdoll is destroyed explicitly here. Both the reference and its gameObject are checked
    /// first, so a missing ragdoll is skipped.
    /// </summary>
    public void OnDestroy() {
        Debug.Log("Destroying NGC, destroying detached ragdoll as well");
        if (ragdoll != null && ragdoll.gameObject != null) {
            Destroy(ragdoll.gameObject);
        }
    }
}
