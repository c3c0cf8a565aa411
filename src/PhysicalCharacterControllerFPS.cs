/*
 * Drives a physics-based first-person character on a Rigidbody, with all timing taken from its
 * Chronos Timeline so the character follows its own time scale. Update runs once per frame: it
 * reads controller input, counts down timers, caches the animator state and turns button presses
 * into pending-action flags while clearing canDoAction. FixedUpdate does the physics work:
 * grounding raycasts, acceleration toward the input direction, speed capping, camera look and
 * turning, and turning the pending flags into animator triggers. Animation-event methods then
 * finish each action and set canDoAction again. Punches and kicks knock back nearby rigidbodies
 * and ragdoll other characters through Die and EnterRagdoll, and held objects and weapons are
 * parented to the right hand.
 */
using Chronos;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using com.ootii.Actors.BoneControllers;
using com.ootii.Helpers;

public class PhysicalCharacterControllerFPS : CharacterControllerBase
{
    /// <summary>
    /// Full-path animator state hashes, compared against the cached state's fullPathHash by
    /// isInState.
    /// </summary>
    public static int throwState = Animator.StringToHash ("Base Layer.Throw");
    public static int punchState = Animator.StringToHash ("Base Layer.Punch");
    public static int kickState = Animator.StringToHash ("Base Layer.Kick");
    public static int getUpProneState = Animator.StringToHash("Base Layer. GetUpProne");
    public static int getUpSupineState = Animator.StringToHash("Base Layer. GetUpSupine");

    [Header ("Movement ---------")]
    public bool grounded = false;
    public bool lastGrounded = false;
    /// <summary>
    /// Seconds between jumps; Jump copies it into _jumpDelay, which Update counts down and
    /// FixedUpdate requires to be at or below zero before the next jump.
    /// </summary>
    public float jumpDelay = 0.16f;
    public float DistanceToTarget = 0;
    public Vector3 direction;
    public Vector3 moveDirection;
    public Vector3 currentSpeed;
    public Vector3 localDirection;
    public Vector3 jumpStrength;
    public Vector3 facingDirectionOverride;
    public bool overrideFacingDirection;
    public LayerMask groundRaycastLayers;
    public float accel;
    public float decel;
    public float airAccel;
    public float airDecel;
    public float curAccel = 0;
    public float curDecel = 0;
    public float maxSpeed;
    public float rotationSpeed;
    public float airRotationSpeed;
    /// <summary>
    /// Rigidbody velocity captured at the start of each FixedUpdate, before any forces are added;
    /// Die with MAINTAIN_VELOCITY passes it on as the ragdoll force.
    /// </summary>
    public Vector3 rigidbodyVelocity = Vector3.zero;
    private bool doJump = false;
    private float _jumpDelay = .16f;
    public float jumpForceScale = 100;
    public float manageSpeedScale = 1;
    public float moveToScale = 1;
    /// <summary>
    /// Extra factor on the platform-following step in PostFixedUpdate, on top of the Timeline's
    /// fixedDeltaTime.
    /// </summary>
    public float timescale = 1;
    public bool canDoAction = true;
    public float holdingSlowAmount = .8f;
    public AnimationCurve kickMovementForce = new AnimationCurve();
    public float kickMovementScale = 1;

    [Header ("Moving platforms ---------")]
    public Vector3 movingObjSpeed;
    public GameObject platform;
    public float slope;
    public float slopeLimit;
    public float slideAmount;
    public float movingPlatformFriction;
    public bool bouncing;
    public float bounceSpeed;
    /// <summary>
    /// Base-layer animator state cached in Update; isInState and the kick timing in FixedUpdate
    /// read this copy, so they see the state as of the most recent Update.
    /// </summary>
    AnimatorStateInfo info;

    [Header ("Misc ----------")]
    public OverlappingTrigger actionVolume;
    public Transform objectAttach;
    public Transform rightHandAttach;
    public Transform feetAttach;
    public Transform objectHoldPosition;
    public GameObject feetDustPrefab;
    public GameObject feetDust;
    public GameObject landVFX;
    public bool usingItem = false;
    public System.Action onUseItem;
    public ItemType itemType;
    public GameObject projectilePrefab;
    public Vector2 randomVocalOutburstRange = new Vector2(10, 25);
    public bool dancing = false;
    bool ignoreFirstLandSFX = true;
    public GameObject holdingObject;
    public Vector3 holdingObjectOffset;
    public GameObject weapon;
    public GameObject weaponToAttach;
    public int weaponAttack;
    public bool swingingWeapon = false;
    /// <summary>
    /// Frames counted while the animator's "Swinging" integer is 1; reset to zero when a punch or
    /// kick starts.
    /// </summary>
    int swingDelay = 0;
    public SubStateMonitor swingStateMonitor;
    public bool punching = false;
    public Vector2 punchForce;
    public GameObject impactVFXPrefab;
    public System.Action onPunch;
    public System.Action onPunched;
    public bool kicking = false;
    /// <summary>
    /// Objects already hit by the current kick; cleared when a kick starts so each object is hit
    /// once per kick.
    /// </summary>
    private List<GameObject> kickedObjects = new List<GameObject> ();
    public Vector2 kickForce;
    public System.Action onKick;
    public System.Action onKicked;
    public bool enableRagdollWhenPastThreshold = false;
    /// <summary>
    /// Per-axis speed limit; any velocity component beyond plus or minus the matching component
    /// triggers a ragdoll when enableRagdollWhenPastThreshold is set.
    /// </summary>
    public Vector3 ragdollVelocityThreshold;
    Rigidbody rb;
    public float randomVocalOutburstTimer;
    /// <summary>
    /// Limits TakeDamage and TakeMaxDamage to one hit per frame; Update clears it at the top of
    /// every frame.
    /// </summary>
    bool takenDmgThisFrame;
    /// <summary>
    /// Cooldown in Timeline seconds between head impact sounds; ProcessCollision resets it to 1
    /// after each sound.
    /// </summary>
    public float playHeadImpactSoundTimer = 1;
    public bool playHeadImpactSound = false;

    public int health = 100;
    public float ragdollForceMultiplier = 1.5f;
    public bool doLookControls = true;


    /// <summary>
    /// Spawns the foot dust particles under feetAttach, finds the SubStateMonitor watching
    /// "SwingWeapon" and starts the first random vocal countdown.
    /// </summary>
    protected override void Start ()
    {
        base.Start ();
        if (feetDustPrefab != null)
        {
            feetDust = (GameObject)Instantiate (feetDustPrefab);
        }
        if (feetDust != null)
        {
            feetDust.transform.parent = feetAttach.transform;
            feetDust.transform.localPosition = new Vector3 (0, .3f, -.5f);
        }
        // Only the first behaviour whose stateName is "SwingWeapon" is kept; FixedUpdate and
        // ProcessCollisionEvent read swingStateMonitor.isInState, so the animator needs such a
        // behaviour.
        var behaviors=anim.GetBehaviours<SubStateMonitor>();
        for(int i=0;i<behaviors.Length;i++)
        {
            if (behaviors[i].stateName == "SwingWeapon")
            {
                swingStateMonitor=behaviors[i];
                break;
            }
        }
        rb = GetComponent<Rigidbody> ();
        randomVocalOutburstTimer = Random.Range (randomVocalOutburstRange.x, randomVocalOutburstRange.y);
    }

    /// <summary>
    /// Returns true only on the hit that brings health to zero or below. For example, with 100
    /// health and 30 damage per hit on separate frames, health goes 70, 40, 10, -20, and the fourth
    /// call returns true. The force parts are multiplied by ragdollForceMultiplier before Die
    /// receives them.
    /// </summary>
    public bool TakeDamage (int dmg, float _x = 0, float _y = 0, float _z = 0)
    {
        // A second hit in the same frame, or a hit on a dead character, is ignored and leaves
        // health unchanged.
        if (takenDmgThisFrame)
        {
            return false;
        }
        if (dead)
        {
            return false;
        }
        takenDmgThisFrame = true;
        health -= dmg;
        if (health <= 0)
        {
            Die (DeathType.PROJECTILE_IMPACT, _x * ragdollForceMultiplier, _y * ragdollForceMultiplier, _z * ragdollForceMultiplier);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same guards as TakeDamage, but removes a flat 100 health and ragdolls through the PUNCH
    /// death type. Health above 100 survives the hit.
    /// </summary>
    public void TakeMaxDamage (float _x = 0, float _y = 0, float _z = 0)
    {
        if (takenDmgThisFrame)
        {
            return;
        }
        if (dead)
        {
            return;
        }
        takenDmgThisFrame = true;
        health -= 100;
        if (health <= 0)
        {
            Die (DeathType.PUNCH, _x * ragdollForceMultiplier, _y * ragdollForceMultiplier, _z * ragdollForceMultiplier);
        }
    }
    /// <summary>
    /// Per-frame input and state pass. It must run before the next FixedUpdate so moveDirection,
    /// the action flags and the cached animator state are current when physics reads them.
    /// </summary>
    protected override void Update ()
    {
        base.Update ();

        // Cleared here so the next frame can take one new hit.
        takenDmgThisFrame = false;
        // Frame time comes from the Chronos Timeline rather than Time.deltaTime, so slowed or
        // paused timelines also slow these timers.
        float deltaTime=GetComponent<Chronos.Timeline> ().deltaTime;
        playHeadImpactSoundTimer -= deltaTime;
        if (!dead && !ragdolling)
        {
            randomVocalOutburstTimer -= deltaTime;
        }
        // The countdown only advances while alive and not ragdolling. When it runs out it restarts
        // at a random value in the range, for example 10 to 25 seconds with the default range.
        if (randomVocalOutburstTimer <= 0)
        {
            randomVocalOutburstTimer = Random.Range (randomVocalOutburstRange.x, randomVocalOutburstRange.y);
            AudioManager.instance.PlayRandomVocal (ragdoll.transform.GetChild (0));
        }
        // currentSpeed is the horizontal velocity written by ManageSpeed, so dust shows only above
        // a speed of about 0.71 (squared 0.5) while grounded and upright.
        if ( grounded && currentSpeed.sqrMagnitude > .5f && !dead && !ragdolling)
        {
            if (feetDust != null)
            {
                feetDust.GetComponent<ParticleSystem> ().enableEmission = true;
            }
        }
        else
        {
            if (feetDust != null)
            {
                feetDust.GetComponent<ParticleSystem> ().enableEmission = false;
            }
        }
        _jumpDelay -= deltaTime;
        // Layer 0 is cached once per frame for isInState.
        info = anim.GetCurrentAnimatorStateInfo (0);
        curAccel = (grounded) ? accel : airAccel;
        curDecel = (grounded) ? decel : airDecel;

        // moveDirection is a world point one input-vector away from the character; MoveTo in
        // FixedUpdate measures its distance to that point, so the input's horizontal length
        // decides whether a push happens.
        localDirection = controller.GetMovement ();
        direction = localDirection;
        moveDirection = transform.position + direction;
        // Once "Swinging" has been 1 for two frames it is moved to 2.
        if (anim.GetInteger ("Swinging") == 1)
        {
            swingDelay++;
            if (swingDelay == 2)
            {
                anim.SetInteger ("Swinging", 2);
            }
        }
        // While dead, ragdolling, recovering or playing a get-up state, the Rigidbody velocity is
        // zeroed every frame and no input is read.
        if (dead || ragdolling || ragdollRecovering || isInState(getUpProneState) || isInState(getUpSupineState))
        {
            moveDirection = Vector3.zero;
            rb.velocity = Vector3.zero;
            DistanceToTarget = 0;
            anim.SetFloat ("DistanceToTarget", DistanceToTarget);
        }
        else
        {
            // All actions below need the character to be grounded.
            if (grounded)
            {
                if (controller.GetUseItem ())
                {
                    // The item is not used here: this only records which callback to run and sets
                    // usingItem. FixedUpdate turns it into a throw trigger, an immediate bomb drop
                    // or a hammer swing. canDoAction stays false until an animation event or that
                    // branch sets it again.
                    if (canDoAction && !isInState(throwState))
                    {
                        Debug.Log("using item");
                        if (itemType == ItemType.PROJECTILE)
                        {
                            usingItem = true;
                            canDoAction = false;
                            onUseItem = ThrowProjectile;
                        }
                        if (itemType == ItemType.BOMB)
                        {
                            usingItem = true;
                            canDoAction = false;
                            onUseItem = DropBomb;
                        }
                        if (itemType == ItemType.HAMMER)
                        {
                            usingItem = true;
                            canDoAction = false;
                            onUseItem = SwingHammer;
                        }
                    }
                }
                // The pickup button toggles. With something held it drops it even if canDoAction
                // is false, which holding itself causes; otherwise it tries a pickup.
                if (controller.GetPickupObject ())
                {
                    if (holdingObject != null)
                    {
                        DropObject ();
                    }
                    else if (canDoAction)
                    {
                        PickupObject ();
                    }
                }
                // Punch and kick only set flags and block further actions. The animator triggers
                // fire in FixedUpdate, and the hit itself happens in Event_Punch or, for kicks,
                // during the kick state.
                if (controller.GetPunch () && canDoAction && !punching)
                {
                    if (onPunch != null)
                    {
                        onPunch ();
                    }
                    punching = true;
                    canDoAction = false;
                    swingDelay = 0;
                }
                if (controller.GetKick () && canDoAction && !kicking)
                {
                    if (onKick != null)
                    {
                        onKick ();
                    }
                    kicking = true;
                    kickedObjects.Clear ();
                    canDoAction = false;
                    swingDelay = 0;
                }

                // A dance started by StartDancing sets "Dancing" to 1; the first grounded frame
                // after that moves it to 2.
                if (anim.GetInteger ("Dancing") == 1)
                {
                    anim.SetInteger ("Dancing", 2);
                }
            }
        }
        
        // The layer and capsule height are written every frame. A ragdoll not yet recovering uses
        // a zero-height capsule on the "IgnoreEverything" layer; otherwise the character uses full
        // 2.05 height on "CharacterPhysics".
        if (ragdolling && !ragdollRecovering)
        {
            gameObject.layer = LayerMask.NameToLayer ("IgnoreEverything");
            GetComponent<CapsuleCollider> ().height = 0;
        } else
        {
            gameObject.layer = LayerMask.NameToLayer ("CharacterPhysics");
            GetComponent<CapsuleCollider> ().height = 2.05f;
        }
        if (enableRagdollWhenPastThreshold)
        {
            Vector3 velocity = rb.velocity;
            // Each axis is checked in both directions. For example, a threshold of (10, 15, 10)
            // and a velocity y of -16 enter ragdoll.
            if (velocity.x < -ragdollVelocityThreshold.x || velocity.y < -ragdollVelocityThreshold.y || velocity.z < -ragdollVelocityThreshold.z || velocity.x > ragdollVelocityThreshold.x || velocity.y > ragdollVelocityThreshold.y || velocity.z > ragdollVelocityThreshold.z)
            {
                EnterRagdoll ();
            }
        }
    }
    /// <summary>
    /// Only bomb and projectile types store the prefab, since DropBomb and ThrowProjectile spawn
    /// it; a hammer keeps the previous prefab.
    /// </summary>
    public void SetItemType (ItemType type, GameObject itemPrefab)
    {
        itemType = type;
        if (type == ItemType.BOMB || type == ItemType.PROJECTILE)
        {
            projectilePrefab = itemPrefab;
        }
    }

    /// <summary>
    /// Reports the ragdoll as done only once neither get-up animation is the cached state.
    /// </summary>
    public override bool RagdollDone()
    {
        if(isInState(getUpProneState)||isInState(getUpSupineState)){
            return false;
        }
        return true;
    }

    /// <summary>
    /// Physics step. The order matters: velocity snapshot, jump, grounding, movement force, speed
    /// cap, look and turning, animator triggers, held-object easing, kick, and finally platform
    /// following.
    /// </summary>
    protected override void FixedUpdate ()
    {
        base.FixedUpdate ();


        rigidbodyVelocity = rb.velocity;
        // This early return also skips PostFixedUpdate, so a downed character does not ride a
        // platform.
        if (dead || ragdolling || ragdollRecovering || isInState(getUpProneState)||isInState(getUpSupineState))
        {
            return;
        }
        if (_jumpDelay <= 0 && grounded && !ragdolling && !ragdollRecovering&&!isInState(getUpProneState)&&!isInState(getUpSupineState) && controller.GetJump ())
        {
            Jump (jumpStrength);
        }
        // Grounding is refreshed after the jump check, so the jump uses the previous step's
        // result.
        bool wasGrounded = grounded;
        grounded = IsGrounded ();
        if (!wasGrounded && grounded)
        {
            // The first landing after spawn plays no sound; later landings play the sound and emit
            // 30 dust particles when landVFX is set.
            if (ignoreFirstLandSFX)
            {
                ignoreFirstLandSFX = false;
            } else
            {
                AudioManager.instance.PlayLandSFX (gameObject.transform);
            }
            if (landVFX != null)
            {
                landVFX.GetComponent<ParticleSystem> ().Emit (30);
            }
        }
        // With a stop distance of 0.7, an input of (0.5, 0, 0.5), about 0.707 long, still pushes,
        // while (0.4, 0, 0.4), about 0.566 long, adds no force.
        MoveTo (moveDirection, curAccel, .7f, true);
        // The speed cap is chosen by state: 10% of maxSpeed while throwing, punching or swinging,
        // holdingSlowAmount of it while carrying, and full maxSpeed otherwise.
        if (isInState(throwState))
        {
            float throwDecelScale = .1f;
            ManageSpeed (curDecel, maxSpeed * throwDecelScale, true);
        }
        else if( isInState(punchState) ||swingStateMonitor.isInState)
        {
            float slowAmount = .1f;
            ManageSpeed(curDecel, maxSpeed * slowAmount, true);
        }
        else if(!dead)
        {
            if (holdingObject != null)
            {
                ManageSpeed (curDecel, maxSpeed * holdingSlowAmount, true);
            } else
            {
                ManageSpeed (curDecel, maxSpeed, true);
            }
        }

        // Look input pitches the camera and yaws the body. Pitch is scaled by 0.6 and by -1 when
        // the player's invert option is set, then clamped to -40..44. For example, look z = 10
        // adds 6 degrees. Yaw turns the body by 2 degrees per unit of look x each physics step.
        if (doLookControls)
        {
            Vector3 direction = controller.GetLookDirection ();
            float lookScale = .6f;
            float invertValue = 1;
            int _playerNum = controller.playerNum;
            if(OptionsManager.instance.GetInvert(_playerNum)){
                invertValue = -1;
            }
            CameraFollower cam = camera.GetComponent<CameraFollower> ();
            cam.lookAngle += direction.z * lookScale * invertValue;
            if (cam.lookAngle > 44)
            {
                cam.lookAngle = 44;
            } else if (cam.lookAngle < -40)
            {
                cam.lookAngle = -40;
            }
            base.gameObject.transform.rotation = base.gameObject.transform.rotation * Quaternion.AngleAxis (direction.x * 2, Vector3.up);
        } else
        {
            // Without look controls, the body turns toward the input direction using rotationSpeed
            // on the ground and airRotationSpeed in the air; with no input it turns toward
            // facingDirectionOverride when grounded. Kicks do not turn the body.
            if (!isInState (kickState))
            {
                if (direction.magnitude != 0)
                {
                    if (grounded)
                    {
                        if (localDirection != Vector3.zero)
                        {
                            base.gameObject.transform.rotation = Quaternion.Slerp (base.gameObject.transform.rotation, Quaternion.LookRotation (localDirection), GetComponent<Chronos.Timeline> ().fixedDeltaTime * rotationSpeed);
                        }
                    } else
                    {
                        if (localDirection != Vector3.zero)
                        {
                            base.gameObject.transform.rotation = Quaternion.Slerp (base.gameObject.transform.rotation, Quaternion.LookRotation (localDirection), GetComponent<Chronos.Timeline> ().fixedDeltaTime * airRotationSpeed);
                        }
                    }
                } else
                {
                    if (grounded && overrideFacingDirection && facingDirectionOverride != Vector3.zero)
                    {
                        base.gameObject.transform.rotation = Quaternion.Slerp (base.gameObject.transform.rotation, Quaternion.LookRotation (facingDirectionOverride), GetComponent<Chronos.Timeline> ().fixedDeltaTime * rotationSpeed);
                    }
                }
            }
        }


        // direction here is the field set in Update, not the look vector declared inside the block
        // above.
        if (direction.magnitude != 0)
        {
            if (!doLookControls)
            {
                
                if (grounded)
                {
                    if (localDirection != Vector3.zero)
                    {
                        base.gameObject.transform.rotation = Quaternion.Slerp (base.gameObject.transform.rotation, Quaternion.LookRotation (localDirection), GetComponent<Chronos.Timeline> ().fixedDeltaTime * rotationSpeed);
                    }
                } else
                {
                    if (localDirection != Vector3.zero)
                    {
                        base.gameObject.transform.rotation = Quaternion.Slerp (base.gameObject.transform.rotation, Quaternion.LookRotation (localDirection), GetComponent<Chronos.Timeline> ().fixedDeltaTime * airRotationSpeed);
                    }
                }
            }
        } else
        {
            if (grounded && overrideFacingDirection && facingDirectionOverride != Vector3.zero)
            {
                base.gameObject.transform.rotation = Quaternion.Slerp (base.gameObject.transform.rotation, Quaternion.LookRotation (facingDirectionOverride), GetComponent<Chronos.Timeline> ().fixedDeltaTime * rotationSpeed);
            }
        }

        if (anim)
        {
            // A projectile only triggers "Throwing", and Event_Throw runs the callback later. A
            // bomb runs DropBomb at once and sets canDoAction again here. A hammer runs
            // SwingHammer and starts swing animation 3; Event_HammerStop sets canDoAction again.
            if (usingItem)
            {
                if (itemType == ItemType.PROJECTILE)
                { 
                    anim.SetTrigger ("Throwing");
                    usingItem = false;
                } else if (itemType == ItemType.BOMB)
                {
                    usingItem = false;
                    if (onUseItem != null)
                    {
                        onUseItem ();
                    }
                    canDoAction = true;
                } else if (itemType == ItemType.HAMMER)
                {
                    usingItem = false;
                    if (onUseItem != null)
                    {
                        onUseItem ();
                    }

                    anim.SetTrigger ("Swing");
                    anim.SetInteger ("SwingAnim", 3);
                }
            }
            if (punching)
            {
                anim.SetTrigger ("Punching");
                punching = false;
            }
            if (kicking)
            {
                anim.SetTrigger ("Kicking");
                kicking = false;
            }
            anim.SetFloat ("DistanceToTarget", DistanceToTarget);
            // A bounce reports grounded to the animator for one step, then bouncing is cleared.
            if (bouncing)
            {
                anim.SetBool ("IsGrounded", true);
                bouncing = false;
            } else
            {
                anim.SetBool ("IsGrounded", grounded);
            }
            anim.SetFloat ("VelocityY", rb.velocity.y);
        }
        // The held object eases toward its offset by 35% of the remaining gap per step. A gap of 1
        // unit becomes 0.65, then about 0.42.
        if(holdingObject!=null){
            if(holdingObject.transform.localPosition!=holdingObjectOffset){
                holdingObject.transform.localPosition=Vector3.Lerp(holdingObject.transform.localPosition,holdingObjectOffset,.35f);
            }
        }
		
        // Punch(true) runs on every physics step of the kick, but each object is hit at most once
        // per kick (kickedObjects, cleared as the kick starts).
        if (isInState (kickState))
        {
            Punch (true);
            Debug.Log (info.normalizedTime % 1);
			
            // The kick uses the fractional part of normalizedTime, so a value of 1.35 reads as
            // 0.35. For the first 70% of each loop the body moves forward at kickMovementScale;
            // after that it stops.
            float movement = kickMovementForce.Evaluate (info.normalizedTime % 1);
            if ((info.normalizedTime % 1f) < .7f)
            {
                rb.velocity = rb.transform.forward * kickMovementScale;
            } else
            {
                rb.velocity = Vector3.zero;
            }
        }
        PostFixedUpdate();
    }

    /// <summary>
    /// Moves the body by the platform velocity that IsGrounded sampled, times fixedDeltaTime and
    /// timescale, so the character is carried along. movingObjSpeed is zero off platforms, so the
    /// move then adds nothing.
    /// </summary>
    protected override void PostFixedUpdate ()
    {
        base.PostFixedUpdate ();
        Chronos.Timeline timeline = GetComponent<Chronos.Timeline> ();
        rb.MovePosition(rb.transform.position + movingObjSpeed * (timeline.fixedDeltaTime * timescale) * 1);
    }

    /// <summary>
    /// A second call after death does nothing. A held object is dropped before the ragdoll starts.
    /// </summary>
    public override void Die (DeathType type, float _x = 0, float _y = 0, float _z = 0)
    {
        if (dead)
        {
            return;
        }
        base.Die (type, _x, _y, _z);
        if (holdingObject != null)
        {
            DropObject ();
        }
        switch (type)
        {
            // Fire picks a random horizontal force of up to ±15 per axis and an integer upward
            // force from 75 to 119.
            case DeathType.FIRE:
                {
                    float x = Random.value * 2 - 1;
                    float z = Random.value * 2 - 1;
                    EnterRagdoll (new Vector3 (x * 15, Random.Range (75, 120), z * 15));
                    break;
                }
            case DeathType.PUNCH:
                {
                    EnterRagdoll (new Vector3 (_x, _y, _z));
                    break;
                }
            case DeathType.PROJECTILE_IMPACT:
                {
                    EnterRagdoll (new Vector3 (_x, _y, _z));
                    break;
                }
            // Reuses the velocity captured at the start of the last FixedUpdate, so the ragdoll
            // keeps the body's momentum.
            case DeathType.MAINTAIN_VELOCITY:
                {
                    EnterRagdoll (rigidbodyVelocity);
                    break;
                }
        }
    }


    /// <summary>
    /// Adds a scream at the ragdoll's first child after the base ragdoll setup.
    /// </summary>
    public override void EnterRagdoll (Vector3 additionalForceOnRoot)
    {
        base.EnterRagdoll (additionalForceOnRoot);
        AudioManager.instance.PlayScream(ragdoll.transform.GetChild(0));
    }

    /// <summary>
    /// Hits everything inside actionVolume: each overlapping object's TagForwarder children name
    /// the real targets, and duplicates are removed. Kicks pass isKick so kickedObjects can skip
    /// targets already hit.
    /// </summary>
    public void Punch (bool isKick = false)
    {
        var possibleTargets = new List<GameObject> ();
        var validTargets = new List<TagForwarder> ();
        for (int i = 0; i < actionVolume.overlappingObjects.Count; i++)
        {
            if (actionVolume.overlappingObjects [i] != null)
            {
                validTargets = actionVolume.overlappingObjects [i].transform.GetComponentsInChildren<TagForwarder> ().ToList ();
            }
            if (validTargets.Count != 0)
            {
                for (int j = 0; j < validTargets.Count; j++)
                {
                    if (!possibleTargets.Contains (validTargets [j].obj))
                    {
                        possibleTargets.Add (validTargets [j].obj);
                    }
                }
            }
        }
        // Targets need a Rigidbody and a position within 4 units.
        for (int i = 0; i < possibleTargets.Count; i++)
        {
            Vector3 direction = possibleTargets [i].transform.position - gameObject.transform.position;
            // The knockback direction ignores height, so the vertical part comes only from
            // punchForce.y.
            direction = new Vector3 (direction.x, 0, direction.z);
            Rigidbody targetRb = possibleTargets [i].GetComponent<Rigidbody> ();
            if (targetRb != null && Vector3.Distance (possibleTargets [i].transform.position, transform.position) < 4)
            {
                if (isKick)
                {
                    if (kickedObjects.Contains (possibleTargets [i]))
                        continue;
                    kickedObjects.Add (possibleTargets [i]);
                }
                // The horizontal strength is punchForce.x along the flattened direction, plus
                // punchForce.y upward. For example, a target 3 units along +x with punchForce (20,
                // 8) gives (20, 8, 0).
                Vector3 punch = new Vector3 (direction.normalized.x * punchForce.x, 0, direction.normalized.z * punchForce.x) + new Vector3 (0, punchForce.y, 0);
                if (possibleTargets [i].GetComponent<PhysicalCharacterControllerFPS> () != null)
                {
                    PhysicalCharacterControllerFPS target = possibleTargets [i].GetComponent<PhysicalCharacterControllerFPS> ();
                    // A point is scored only if the target is still up and the game manager's
                    // exact type is GameManager_Arena.
                    if (!target.ragdolling && !target.dead && GameManagerBase.instance.GetType () == typeof (GameManager_Arena))
                    {
                        ((GameManager_Arena)GameManagerBase.instance).AddScore (controller.playerNum, target.controller.playerNum, 1);
                    }
					

                    if (!isKick)
                    {
                        target.Punched (punch);
                    } else
                    {
                        target.Kicked (punch);
                    }
                }
                else if (possibleTargets [i].GetComponent<Punchable> () != null)
                {
                    // Punchable objects handle the hit themselves and get no force.
                    possibleTargets [i].GetComponent<Punchable> ().OnPunch ();
                } else
                {
                    // Other rigidbodies get a quarter of the punch as an impulse, so (20, 8, 0)
                    // becomes (5, 2, 0).
                    float punchScale = .25f;
                    possibleTargets [i].GetComponent<Rigidbody> ().AddForce (new Vector3 (punch.x * punchScale, punch.y * punchScale, punch.z * punchScale), ForceMode.Impulse);
                    Debug.Log ("Punched something");
                }
            }
        }
    }

    /// <summary>
    /// Spawns the impact effect at the head bone and plays an impact sound there.
    /// </summary>
    public void CreatePunchVFX ()
    {
        GameObject vfx = (GameObject)Instantiate (impactVFXPrefab);
        vfx.transform.position = model.headBone.transform.position;
        AudioManager.instance.PlaySillyImpactSound (vfx.transform);
    }

    /// <summary>
    /// Knocks this character into a ragdoll with the given force through Die(PUNCH). Characters
    /// already dead or ragdolling ignore it.
    /// </summary>
    public void Punched (Vector3 punch)
    {
        if (dead || ragdolling)
        {
            return;
        }
        if (onPunched != null)
        {
            onPunched ();
        }
        Die (DeathType.PUNCH, punch.x, punch.y, punch.z);
        CreatePunchVFX ();
        if (holdingObject != null)
        {
            DropObject (true);
        }
    }

    /// <summary>
    /// Same as Punched except it raises onKicked.
    /// </summary>
    public void Kicked (Vector3 punch)
    {
        if (dead || ragdolling)
        {
            return;
        }
        if (onKicked != null)
        {
            onKicked ();
        }
        Die (DeathType.PUNCH, punch.x, punch.y, punch.z);
        CreatePunchVFX ();
        if (holdingObject != null)
        {
            DropObject (true);
        }
    }

    /// <summary>
    /// Undoes PickupObject: unparents the object and gives back its collider, physics and
    /// collisions. The caller must ensure holdingObject is not null. With randomForce, each
    /// velocity axis is set between -5 and 5.
    /// </summary>
    public void DropObject (bool randomForce = false)
    {
        holdingObject.transform.parent = null;
        holdingObject.GetComponent<Collider> ().enabled = true;
        holdingObject.GetComponent<Rigidbody> ().isKinematic = false;
        holdingObject.GetComponent<HoldableObject> ().holder = null;
        holdingObject.GetComponent<Rigidbody> ().detectCollisions = true;
        if (holdingObject.GetComponent<HoldableObject> () != null)
        {
            holdingObject.GetComponent<HoldableObject> ().DropObject ();
        }
        if (randomForce)
        {
            float randomScale = 10;
            holdingObject.GetComponent<Rigidbody> ().velocity = new Vector3 (((Random.value - .5f) * randomScale), ((Random.value - .5f) * randomScale), ((Random.value - .5f) * randomScale));
        }
        holdingObject = null;
        // Turns off animator layer 1, the carrying layer that PickupObject turns on, and allows
        // actions again.
        anim.SetLayerWeight (1, 0);
        canDoAction = true;
    }

    /// <summary>
    /// Picks the nearest overlapping object tagged "Holdable" that is closer than 2 units, has a
    /// HoldableObject, has no holder and is marked holdable.
    /// </summary>
    public void PickupObject ()
    {
        Debug.Log ("Pickup Item");
        if (holdingObject != null)
        {
            return;
        }
        int toPickup = -1;
        // Starts at float.MaxValue so the first qualifying object always wins; toPickup stays -1
        // if none qualify.
        float shortestDist = float.MaxValue;
        if (actionVolume.overlappingObjects.Count > 0)
        {
            for (int i = 0; i < actionVolume.overlappingObjects.Count; i++)
            {
                if (actionVolume.overlappingObjects [i].CompareTag ("Holdable"))
                {
                    float thisDist = Vector3.Distance (gameObject.transform.position, actionVolume.overlappingObjects [i].transform.position);
                    if (actionVolume.overlappingObjects [i].GetComponent<HoldableObject> () != null && thisDist < shortestDist && thisDist < 2 && actionVolume.overlappingObjects [i].GetComponent<HoldableObject> ().holder == null && actionVolume.overlappingObjects [i].GetComponent<HoldableObject> ().holdable)
                    {
                        toPickup = i;
                        shortestDist = Vector3.Distance (gameObject.transform.position, actionVolume.overlappingObjects [i].transform.position);
                    }
                }
            }
        }
        if (toPickup != -1)
        {
            holdingObject = actionVolume.overlappingObjects [toPickup];
            // While held, the object follows the hand as a kinematic, non-colliding child, and
            // canDoAction stays false until DropObject.
            holdingObject.transform.parent = rightHandAttach;
            holdingObject.GetComponent<Collider> ().enabled = false;
            holdingObject.GetComponent<Rigidbody> ().isKinematic = true;
            holdingObject.GetComponent<HoldableObject> ().holder = gameObject;
            holdingObject.GetComponent<Rigidbody> ().detectCollisions = false;

            if (holdingObject.GetComponent<HoldableObject> () != null)
            {
                holdingObject.GetComponent<HoldableObject> ().PickupObject ();
            }
            anim.SetLayerWeight (1, 1);
            canDoAction = false;
            AudioManager.instance.PlayLift (ragdoll.transform.GetChild (0));
        }
    }

    /// <summary>
    /// Stops the weapon's own collider and every child collider from colliding with this character,
    /// then parents the weapon to the given bone with the given local offsets.
    /// </summary>
    void ConnectWeapon (GameObject weapon, Transform parent, Vector3 positionOffset, Vector3 rotationOffset)
    {
        if (weapon.GetComponent<Collider> () != null)
        {
            IgnoreCollisions(weapon.GetComponent<Collider> ());
        }
        Collider[] colliders = weapon.GetComponentsInChildren<Collider> ();
        for (int c = 0; c < colliders.Length; c++)
        {
            IgnoreCollisions(colliders [c]);
        }
        weapon.transform.parent = parent;
        weapon.transform.localPosition = positionOffset;
        weapon.transform.localRotation = Quaternion.Euler (rotationOffset);
    }

    /// <summary>
    /// Spawns a weapon at an explicit hand offset, closes the right hand around it and marks it
    /// with this controller's player number. The prefab needs a Weapon component.
    /// </summary>
    public void AttachWeapon (GameObject weaponPrefab, Vector3 localPosition)
    {
        if (weaponPrefab == null)
        {
            Debug.Log ("Cant attach a weapon to the player if the weapon is null!");
            return;
        }
        GameObject weapon = (GameObject)Instantiate (weaponPrefab);
        this.weapon = weapon;
        ConnectWeapon (weapon, rightHandAttach, localPosition, Vector3.zero);
        SetRightHand (false);
        Weapon w = weapon.GetComponent<Weapon> ();
        w.owner = this.controller.playerNum;
    }


    /// <summary>
    /// Like the overload above, but takes the hand offset from the prefab's
    /// Weapon.attachLocalPosition.
    /// </summary>
    public void AttachWeapon (GameObject weaponPrefab)
    {
        if (weaponPrefab == null)
        {
            Debug.Log ("Cant attach a weapon to the player if the weapon is null!");
            return;
        }
        GameObject weapon = (GameObject)Instantiate (weaponPrefab);
        this.weapon = weapon;
        ConnectWeapon (weapon, rightHandAttach, weapon.GetComponent<Weapon> ().attachLocalPosition, Vector3.zero);
        SetRightHand (false);
        Weapon w = weapon.GetComponent<Weapon> ();
        w.owner = this.controller.playerNum;
    }

    /// <summary>
    /// Opens the right hand and destroys the weapon instance.
    /// </summary>
    public void DestroyWeapon ()
    {
        if (weapon == null)
        {
            return;
        }
        SetRightHand (true);
        Destroy (weapon);
    }

    /// <summary>
    /// Curl is 0.9 in both branches; the weight alone opens the hand (0) or closes it (1).
    /// </summary>
    public void SetLeftHand (bool open)
    {
        if (!open)
        {
            GetComponent<BoneController>().GetMotor<FingerPoseMotor>().LeftCurl = .9f;
            GetComponent<BoneController>().GetMotor<FingerPoseMotor>().LeftWeight=1;
        } else
        {
            GetComponent<BoneController>().GetMotor<FingerPoseMotor>().LeftCurl=.9f;
            GetComponent<BoneController>().GetMotor<FingerPoseMotor>().LeftWeight=0;
        }
    }

    public void SetRightHand (bool open)
    {
        if (!open)
        {
            GetComponent<BoneController> ().GetMotor<FingerPoseMotor> ().RightCurl = .9f;
            GetComponent<BoneController> ().GetMotor<FingerPoseMotor> ().RightWeight = 1;
        } else
        {
            GetComponent<BoneController> ().GetMotor<FingerPoseMotor> ().RightCurl = .9f;

            GetComponent<BoneController> ().GetMotor<FingerPoseMotor> ().RightWeight = 0;
        }
    }

    /// <summary>
    /// A hit only counts while the swing state is active and the weapon is named "Bat". A
    /// PhysicalCharacterController is ragdolled with the weapon's velocity times its velocityScale,
    /// and a Pinata drops candy.
    /// </summary>
    public void ProcessCollisionEvent (Collision other)
    {
        if (other.gameObject.GetComponent<PhysicalCharacterController> () != null)
        {
            if (swingStateMonitor.isInState && weapon.GetComponent<Weapon> ().weapon == "Bat")
            {
                other.gameObject.GetComponent<PhysicalCharacterController> ().EnterRagdoll (weapon.GetComponent<Weapon> ().velocity * weapon.GetComponent<Weapon> ().velocityScale);
            }
        }
        if (other.gameObject.GetComponent<Pinata> () != null)
        {
            if (swingStateMonitor.isInState && weapon.GetComponent<Weapon> ().weapon == "Bat")
            {
                other.gameObject.GetComponent<Pinata> ().DropCandy ();
            }
        }
    }


    /// <summary>
    /// Routes collisions by id. "HeadImpactSound" plays only when playHeadImpactSound is set and
    /// the cooldown has run out. Its volume comes from ragdoll muscle 11's squared speed, remapped
    /// from 0–200 to 0–1 and then divided by 4.
    /// </summary>
    public void ProcessCollision (Collision c, string id = "")
    {
        switch (id)
        {
            case "HeadImpactSound":
                {
                    if (playHeadImpactSound && playHeadImpactSoundTimer <= 0)
                    {
                        float magnitude=ragdoll.muscles [11].joint.GetComponent<Rigidbody> ().velocity.sqrMagnitude;
                        AudioManager.instance.PlayImpactSound (ragdoll.transform.GetChild (0).position, ListExtensions.Remap (magnitude,0f, 200f, 0f,1f)/4);
                        playHeadImpactSoundTimer = 1;
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Spawns the bomb a quarter unit ahead of the right hand, facing the body's forward, and tags
    /// it with this player's number.
    /// </summary>
    public void DropBomb ()
    {
        GameObject bomb = (GameObject)Instantiate (projectilePrefab);
        bomb.GetComponent<PaintBomb> ().SetPlayer (controller.playerNum);
        bomb.transform.position = rightHandAttach.transform.position + base.transform.forward * .25f;
        bomb.transform.forward = base.transform.forward;
    }

    /// <summary>
    /// The throw aims along the camera forward, turned -10 degrees about its right axis so it
    /// leaves a little above the view line. The camera pitch is passed as a height modifier.
    /// </summary>
    public void ThrowProjectile ()
    {
        GameObject projectile = (GameObject)Instantiate (projectilePrefab);
        projectile.GetComponent<ProjectileBase> ().SetPlayer (controller.playerNum);
        projectile.transform.position = rightHandAttach.transform.position + base.transform.forward * .25f;
        projectile.transform.forward = Quaternion.LookRotation (camera.transform.forward) * Quaternion.AngleAxis(-10,Vector3.right) * Vector3.forward;
        projectile.GetComponent<ProjectileBase> ().SetThrowHeightMod (camera.GetComponent<CameraFollower> ().lookAngle);
    }

    public void SwingHammer ()
    {
        Debug.Log ("Swinging hammer");
    }

    /// <summary>
    /// Unless forced, dancing needs canDoAction. Repeated calls while dancing are ignored.
    /// DanceAnim is a rounded random in 0..3, where the ends come up half as often as 1 and 2.
    /// </summary>
    public void StartDancing (bool force = false)
    {
        if (!force &&!canDoAction)
        {
            return;
        }
        if (dancing)
        {
            return;
        }
        controller.movementDisabled = true;
        dancing = true;
        anim.SetInteger ("Dancing", 1);
        anim.SetInteger ("DanceAnim", Mathf.RoundToInt (Random.value * 3));
        canDoAction = false;
    }

    /// <summary>
    /// Ends the dance whatever its state and unlocks movement and actions.
    /// </summary>
    public void StopDancing ()
    {
        controller.movementDisabled = false;
        dancing = false;
        anim.SetInteger ("Dancing", 0);
        canDoAction = true;
    }

    /// <summary>
    /// Clears vertical velocity first so jump height does not depend on how fast the body was
    /// falling.
    /// </summary>
    public void Jump (Vector3 velocity)
    {
        _jumpDelay = jumpDelay;
        AudioManager.instance.PlayJumpSFX (transform);
        if (Random.value > .5f)
        {
            AudioManager.instance.PlayGrunt (ragdoll.transform.GetChild (0));
        }
        rb.velocity = new Vector3 (rb.velocity.x, 0, rb.velocity.z);
        // The force is scaled by fixedDeltaTime and jumpForceScale. For example, jumpStrength (0,
        // 500, 0) at 0.02 with scale 100 gives 1000 along y, applied as ForceMode.Force for one
        // step.
        Vector3 movement = velocity * GetComponent<Chronos.Timeline> ().fixedDeltaTime * jumpForceScale;
        rb.AddForce (movement, ForceMode.Force);
    }


    /// <summary>
    /// Casts five rays down from the collider centre height: one at the centre and four at offsets
    /// of ±0.72 on x and ±0.65 on z. Each ray is 1.94 long. The first ray that hits a non-trigger
    /// decides the result; trigger hits only update platform and the search continues.
    /// </summary>
    public bool IsGrounded ()
    {
        Vector3 capsuleBottom = gameObject.transform.position + new Vector3 (0, GetComponent<CapsuleCollider> ().center.y, 0);
        float xOff = GetComponent<Collider> ().bounds.extents.x;
        float zOff = GetComponent<Collider> ().bounds.extents.z;
        xOff = .72f;
        zOff = .65f;
        float distanceBelowCenter = 1.89f;

        RaycastHit hitInfo;
        List<Vector3> possibleOrigins = new List<Vector3> (){
			capsuleBottom,
			(capsuleBottom + new Vector3 (xOff, 0, zOff)),
			(capsuleBottom + new Vector3 (-xOff, 0, -zOff)),
			(capsuleBottom + new Vector3 (-xOff, 0, zOff)),
			(capsuleBottom + new Vector3 (xOff, 0, -zOff))
		};
        for (int i = 0; i < possibleOrigins.Count; i++)
        {
            bool canDoRay = Physics.Raycast (possibleOrigins [i], Vector3.down, out hitInfo, distanceBelowCenter + .05f, groundRaycastLayers);
            if (canDoRay)
            {
                // platform holds the last hit object, trigger or not.
                platform = hitInfo.transform.gameObject;
                if (!hitInfo.collider.isTrigger)
                {
                    slope = Vector3.Angle (hitInfo.normal, Vector3.up);
                    if (slope > slopeLimit && hitInfo.transform.tag != "Pushable")
                    {
                        Vector3 slideDirection = new Vector3 (0, -slideAmount, 0);
                    }
                    // On objects tagged "MovingPlatform" or "Pushable", the Rigidbody velocity at
                    // the contact point is stored for PostFixedUpdate. Those objects need a
                    // Rigidbody. Any other ground clears the stored velocity.
                    if (hitInfo.transform.tag == "MovingPlatform" || hitInfo.transform.tag == "Pushable")
                    {
                        Debug.Log ("On moving platform");
                        movingObjSpeed = hitInfo.transform.GetComponent<Rigidbody> ().GetPointVelocity (hitInfo.point);
                    } else
                    {
                        movingObjSpeed = Vector3.zero;
                    }
                    // Standing on another player never counts as grounded. If falling within 2.05
                    // units of them, this character bounces instead.
                    if (hitInfo.transform.tag == "Player")
                    {
                        float distance = Vector3.Distance (hitInfo.transform.position, transform.position);
                        if (distance < 2.05f)
                        {
							
                            if (rb.velocity.y < 0)
                            {
                                BounceOnPlayer ();
                            }
                        }
                        return false;
                    }
                    return true;
                }
            }
        }
        return false;

    }

    /// <summary>
    /// Replaces all velocity with an upward velocity change of bounceSpeed × bounceScale ×
    /// fixedDeltaTime. For example, 500 at 0.02 gives 10 units per second.
    /// </summary>
    public void BounceOnPlayer (float bounceScale = 1)
    {
        AudioManager.instance.PlayGrunt (ragdoll.transform.GetChild (0));
        AudioManager.instance.PlayLandSFX (ragdoll.transform.GetChild (0));
        rb.velocity = Vector3.zero;
        rb.AddForce (Vector3.up * bounceSpeed * bounceScale * GetComponent<Chronos.Timeline> ().fixedDeltaTime, ForceMode.VelocityChange);
        bouncing = true;
    }

    /// <summary>
    /// Returns true, with no force added, once within stopDistance. Otherwise it adds a velocity
    /// change of acceleration × fixedDeltaTime toward the destination and returns false.
    /// DistanceToTarget is updated either way for the animator.
    /// </summary>
    public bool MoveTo (Vector3 destination, float acceleration, float stopDistance, bool ignoreY)
    {
        Vector3 direction = destination - transform.position;
        if (ignoreY)
        {
            direction.y = 0;
        }
        DistanceToTarget = direction.magnitude;
        if (DistanceToTarget <= stopDistance)
        {
            return true;
        }
        rb.AddForce (direction.normalized * acceleration * GetComponent<Chronos.Timeline> ().fixedDeltaTime, ForceMode.VelocityChange);
        return false;
    }

    /// <summary>
    /// Brakes by subtracting deceleration × fixedDeltaTime of the current horizontal velocity, as a
    /// fraction. A second equal brake is added when the speed after the first push is still above
    /// maxSpeed × 100 × fixedDeltaTime; for example, maxSpeed 5 at 0.02 gives a threshold of 10.
    /// </summary>
    public void ManageSpeed (float deceleration, float maxSpeed, bool ignoreY)
    {
        currentSpeed = rb.velocity;
        if (ignoreY)
        {
            currentSpeed.y = 0;
        }

        Timeline timeline = GetComponent<Chronos.Timeline> ();

        if (currentSpeed.magnitude > 0)
        {
            rb.AddForce (currentSpeed * -1 * deceleration * timeline.fixedDeltaTime, ForceMode.VelocityChange);
            if (rb.velocity.magnitude > maxSpeed * (100 * timeline.fixedDeltaTime))
            {
                // The second brake reuses the velocity read before the first one.
                rb.AddForce (currentSpeed * -1 * deceleration * timeline.fixedDeltaTime, ForceMode.VelocityChange);
            }
        }
    }

    /// <summary>
    /// Sets collision ignoring between the given collider and this object's collider, plus every
    /// collider under this object's parent, so the object must have a parent.
    /// </summary>
    public void IgnoreCollisions (Collider other, bool ignore=true)
    {
        Physics.IgnoreCollision (other, GetComponent<Collider> (), ignore);
        Collider[] childrenColliders = transform.parent.GetComponentsInChildren<Collider> ();
        for (int i = 0; i < childrenColliders.Length; i++)
        {
            Physics.IgnoreCollision (other, childrenColliders [i], ignore);
        }
    }

    /// <summary>
    /// When grounded on untagged ground with no input and a slope under the limit, a speed below 2
    /// is snapped to zero so the body does not creep.
    /// </summary>
    public void OnCollisionStay (Collision other)
    {
        if (other.collider.tag != "Untagged")
        {
            return;
        }
        if (!grounded)
        {
            return;
        }
        if (direction.magnitude == 0 && slope < slopeLimit)
        {
            if (rb.velocity.magnitude < 2)
            {
                rb.velocity = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Compares against the state cached in the last Update, not the animator's live state.
    /// </summary>
    public bool isInState(int state){
        return (info.fullPathHash==state);
    }

    public void Event_SFX_Footsteps(){
        AudioManager.instance.PlayFootstepsSound (transform, 1, controller.playerNum);
    }

    /// <summary>
    /// Punch animation event: applies the hit at the right moment in the animation, then allows
    /// actions again.
    /// </summary>
    public void Event_Punch(){
        Debug.Log("Triggered Event - Event_Punch");
        Punch (false);
        canDoAction = true;
    }

    /// <summary>
    /// Throw animation event: runs the stored item callback at the release frame, plays the
    /// matching throw sound and allows actions again.
    /// </summary>
    public void Event_Throw(){
        Debug.Log("Triggered Event - Event_Throw");
        usingItem = false;
        if (onUseItem != null)
        {
            onUseItem ();
        }
        canDoAction = true;
        PlayThrowSFX ();
    }


    public void PlayThrowSFX(){
        if (itemType == ItemType.PROJECTILE)
        {
            AudioManager.instance.PlayThrowSnowball (transform);
        } else if (itemType == ItemType.BOMB)
        {
            AudioManager.instance.PlayThrowBomb (transform);
        }
    }

    /// <summary>
    /// Animation event that unlocks actions for animations that set no other flag.
    /// </summary>
    public void Reset_CanDoAction(){
        Debug.Log("Triggered Event - Reset_CanDoAction");
        canDoAction = true;
    }

    public void PlayPunchSFX(){
        AudioManager.instance.PlayPunch (transform);
    }

    public void PlayKickSFX(){
        AudioManager.instance.PlayKick (transform);
    }

    /// <summary>
    /// Hammer swing animation events: weapon colliders are on only between HammerStart and
    /// HammerStop, and HammerStop also unlocks actions.
    /// </summary>
    public void Event_HammerStart(){
        Debug.Log("Triggered Event - Event_HammerStart");
        if (weapon != null)
        {
            Collider[] cols = weapon.GetComponentsInChildren<Collider> ();
            for (int i = 0; i < cols.Length; i++)
            {
                cols [i].enabled = true;
            }
        }
    }

    public void Event_PlayHammerSFX(){
        AudioManager.instance.PlaySwingHammer (transform);
    }

    public void Event_HammerStop(){
        Debug.Log("Triggered Event - Event_HammerStop");
        Collider[] cols = weapon.GetComponentsInChildren<Collider> ();
        for (int i = 0; i < cols.Length; i++)
        {
            cols [i].enabled = false;
        }
        canDoAction=true;
    }
}
