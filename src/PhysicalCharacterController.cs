/*
 * Runs a physics-driven player character. Each Update reads the controller's input, counts down
 * timers, and while grounded turns button presses into queued requests such as item use, pickup,
 * punch and kick. Each FixedUpdate detects ground with raycasts, moves and turns the Rigidbody,
 * and turns those queued flags into Animator triggers. The canDoAction flag is the shared lock for
 * actions: starting an action clears it, and it is set again either in FixedUpdate or by
 * animation-event methods such as Event_Punch, Event_Throw and Reset_CanDoAction. Punch finds
 * targets in actionVolume and calls Punched or Kicked on other characters, which send them into
 * ragdoll or knockback.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Uses anim, controller, ragdoll, model and the dead, ragdolling and ragdollRecovering flags from
/// the base class. All timing comes from the Timeline component's deltaTime and fixedDeltaTime
/// rather than Unity's Time.
/// </summary>
public class PhysicalCharacterController : CharacterControllerBase
{
    // Movement
    [Header("Movement ---------")]
    public bool grounded;
    public bool lastGrounded;
    /// <summary>
    /// MoveTo sets this to the horizontal distance to moveDirection, and it is zeroed while
    /// movement is blocked. FixedUpdate sends it to the Animator float of the same name.
    /// </summary>
    public float DistanceToTarget;
    /// <summary>
    /// Update sets this and localDirection to the raw movement vector from the controller.
    /// moveDirection is the world point one such vector ahead of the character, and MoveTo steers
    /// toward it.
    /// </summary>
    public Vector3 direction;
    public Vector3 moveDirection;
    public Vector3 currentSpeed;
    public Vector3 localDirection;
    /// <summary>
    /// Passed to Jump, which scales it by fixedDeltaTime and jumpForceScale. For example, (0,10,0)
    /// with a 0.02 step and a scale of 100 gives AddForce (0,20,0) in Force mode.
    /// </summary>
    public Vector3 jumpStrength;
    public float jumpDelay = 0.16f;
    /// <summary>
    /// A countdown that Jump resets to jumpDelay. A jump only starts once it reaches 0, so jumps
    /// are at least jumpDelay seconds apart, and the starting value also blocks jumping briefly
    /// after spawn.
    /// </summary>
    private float _jumpDelay = 0.16f;
    /// <summary>
    /// Used only when grounded with no movement input and overrideFacingDirection set. The
    /// character then turns toward this vector at rotationSpeed.
    /// </summary>
    public Vector3 facingDirectionOverride;
    public bool overrideFacingDirection;
    public LayerMask groundRaycastLayers;
    /// <summary>
    /// Shared lock for punch, kick, item use, pickup and dancing. While the character holds an
    /// object it stays false until DropObject sets it back.
    /// </summary>
    public bool canDoAction = true;

    // Movement
    public float accel;
    public float decel;
    public float airAccel;
    public float airDecel;
    /// <summary>
    /// curAccel and curDecel are chosen each Update: accel and decel on the ground, airAccel and
    /// airDecel in the air.
    /// </summary>
    public float curAccel;
    public float curDecel;
    /// <summary>
    /// This is not compared to velocity directly. ManageSpeed scales it by 100 * fixedDeltaTime, so
    /// with maxSpeed 5 and a 0.02 step the threshold is a speed of 10.
    /// </summary>
    public float maxSpeed;
    public float rotationSpeed;
    public float airRotationSpeed;
    /// <summary>
    /// A copy of the Rigidbody velocity taken at the start of every FixedUpdate. Die reads it for
    /// MAINTAIN_VELOCITY so the ragdoll keeps the motion the character had.
    /// </summary>
    public Vector3 rigidbodyVelocity;
    public float jumpForceScale = 100f;
    private bool doJump;
    public float manageSpeedScale = 1f;
    public float moveToScale = 1f;
    public float footstepsVolume = 2f;

    // Moving Platforms
    [Header("Moving platforms ---------")]
    public GameObject platform;
    public Vector3 movingObjSpeed;
    /// <summary>
    /// The angle in degrees between the ground normal and up. OnCollisionStay only stops the
    /// character when the angle is below slopeLimit.
    /// </summary>
    public float slope;
    public float slopeLimit;
    public float slideAmount;
    public float movingPlatformFriction;
    /// <summary>
    /// Set by BounceOnPlayer. For one FixedUpdate it makes the Animator see IsGrounded as true,
    /// then it is cleared.
    /// </summary>
    public bool bouncing;
    public float bounceSpeed;

    // State info
    AnimatorStateInfo info;

    /// <summary>
    /// Full-path hashes of Animator states, compared with fullPathHash in isInState.
    /// </summary>
    public static int throwState = Animator.StringToHash("Base Layer.Throw");
    public static int punchState = Animator.StringToHash("Base Layer.Punch");
    public static int kickState = Animator.StringToHash("Base Layer.Kick");
    public static int getUpProneState = Animator.StringToHash("Base Layer. GetUpProne");
    public static int getUpSupineState = Animator.StringToHash("Base Layer. GetUpSupine");

    /// <summary>
    /// Multiplies maxSpeed in ManageSpeed while an object is held. With 0.8, a threshold of 10
    /// becomes 8.
    /// </summary>
    public float holdingSlowAmount = 0.8f;

    [Header("Misc ----------")]
    // Attach
    public OverlappingTrigger actionVolume;
    public Transform objectAttach;
    public Transform rightHandAttach;
    public Transform feetAttach;
    public Transform objectHoldPosition;
    public GameObject feetDustPrefab;
    /// <summary>
    /// Start creates this from feetDustPrefab and puts it under feetAttach. Update turns its
    /// emission on only while the character is moving on the ground.
    /// </summary>
    public GameObject feetDust;
    /// <summary>
    /// Emits a burst of 30 particles each time the character lands.
    /// </summary>
    public GameObject landVFX;

    // Item use
    public bool usingItem;
    public System.Action onUseItem;
    public ItemType itemType;
    public GameObject projectilePrefab;

    // Dance
    public bool dancing;

    // Pickup object
    public GameObject holdingObject;
    public Vector3 holdingObjectOffset;

    // Weapon
    public GameObject weapon;
    public GameObject weaponToAttach;
    public int weaponAttack;
    public bool swingingWeapon;
    /// <summary>
    /// Counts Updates while the Animator integer "Swinging" equals 1. On the second such Update it
    /// moves "Swinging" to 2. Starting a punch or kick resets it.
    /// </summary>
    int swingDelay;

    // Item attachment
    public SubStateMonitor swingStateMonitor;

    // Punch
    public bool punching;
    /// <summary>
    /// In Punch, x is the horizontal push along the direction to the target and y is the upward
    /// push. Kicks use the same values.
    /// </summary>
    public Vector2 punchForce;
    public GameObject impactVFXPrefab;
    public System.Action onPunch;

    public bool kicking;
    /// <summary>
    /// Objects already hit during the current kick. It is cleared when a kick starts, so each
    /// object is hit at most once per kick even though Punch(true) runs every physics step.
    /// </summary>
    private List<GameObject> kickedObjects = new List<GameObject>();
    public Vector2 kickForce;
    public System.Action onKick;
    public AnimationCurve kickMovementForce = new AnimationCurve();
    public float kickMovementScale = 1f;

    /// <summary>
    /// When enabled, Update puts the character into ragdoll as soon as any velocity axis goes past
    /// the matching threshold in either direction.
    /// </summary>
    public bool enableRagdollWhenPastThreshold;
    public Vector3 ragdollVelocityThreshold;

    /// <summary>
    /// The minimum and maximum seconds between random vocal sounds. A new wait is drawn uniformly
    /// from this range after each sound and in Start.
    /// </summary>
    public Vector2 randomVocalOutburstRange = new Vector2(10.0f, 25.0f);
    public float randomVocalOutburstTimer;
    public bool playHeadImpactSound;

    /// <summary>
    /// Skips the landing sound for the first landing only, such as touching the ground after
    /// spawning.
    /// </summary>
    private bool ignoreFirstLandSFX = true;
    /// <summary>
    /// Limits head impact sounds to one per second. Update counts it down and ProcessCollision
    /// resets it to 1.
    /// </summary>
    public float playHeadImpactSoundTimer = 1f;

    private Rigidbody rb;

    public bool useKnockback;

    /// <summary>
    /// Punched sets this to 0.4 s for a knockback hit. While it is above 0, input is ignored and
    /// MoveTo is skipped so the push can play out.
    /// </summary>
    public float knockbackDelay = 0f;

    /// <summary>
    /// Both callbacks receive (attacker playerNum, this character's playerNum). The attacker is -1
    /// when the caller gives none.
    /// </summary>
    public System.Action<int, int> onPunched;
    public System.Action<int, int> onKicked;

    protected override void Start()
    {
        // Runs first so the base class can set up anim before GetBehaviours is called on it below.
        base.Start();

        if (feetDustPrefab != null)
        {
            feetDust = Instantiate(feetDustPrefab);
        }
        if (feetDust != null)
        {
            feetDust.transform.parent = feetAttach.transform;
            // Places the dust 0.3 up and 0.5 behind the feet attach point, in its local space.
            feetDust.transform.localPosition = new Vector3(0, 0.3f, -0.5f);
        }

        SubStateMonitor[] subStateMonitors = anim.GetBehaviours<SubStateMonitor>();
        for (int i = 0; i < subStateMonitors.Length; i++)
        {
            if (subStateMonitors[i].stateName == "SwingWeapon")
            {
                swingStateMonitor = subStateMonitors[i];
                break;
            }
        }

        rb = GetComponent<Rigidbody>();
        randomVocalOutburstTimer = Random.Range(randomVocalOutburstRange.x, randomVocalOutburstRange.y);
    }

    protected override void Update()
    {
        base.Update();

        // Uses the Timeline's scaled delta, so every timer here slows down or speeds up with that
        // component.
        float deltaTime = GetComponent<Chronos.Timeline>().deltaTime;

        playHeadImpactSoundTimer -= deltaTime;

        // The outburst timer pauses while dead or ragdolling. A timer that has already expired
        // still fires below.
        if (!dead && !ragdolling)
            randomVocalOutburstTimer -= deltaTime;

        if (randomVocalOutburstTimer <= 0f)
        {
            randomVocalOutburstTimer = Random.Range(randomVocalOutburstRange.x, randomVocalOutburstRange.y);
            AudioManager.instance.PlayRandomVocal(ragdoll.transform.GetChild(0));
        }

        // currentSpeed is the horizontal velocity stored by ManageSpeed. A squared magnitude of
        // 0.5 means about 0.71 units per second.
        if (grounded && currentSpeed.sqrMagnitude > .5f && !dead && !ragdolling)
        {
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



        _jumpDelay -= deltaTime;

        info = anim.GetCurrentAnimatorStateInfo(0);
        curAccel = grounded ? accel : airAccel;
        curDecel = grounded ? decel : airDecel;

        localDirection = controller.GetMovement();
        direction = localDirection;
        moveDirection = transform.position + direction;

        // Moves the swing from phase 1 to phase 2 on the second Update after it starts.
        if (anim.GetInteger("Swinging") == 1)
        {
            swingDelay++;
            if (swingDelay == 2)
            {
                anim.SetInteger("Swinging", 2);
            }
        }

        knockbackDelay -= deltaTime;

        // Movement is blocked while dead, ragdolling, recovering, getting up or being knocked
        // back. During knockback the delay is still positive, so velocity is left alone. In the
        // other states velocity is zeroed once the delay has run out.
        if (dead || ragdolling || ragdollRecovering || isInState(getUpProneState) || isInState(getUpSupineState) || knockbackDelay > 0f)
        {
            moveDirection = Vector3.zero;
            if (knockbackDelay < 0f)
                rb.velocity = Vector3.zero;
            DistanceToTarget = 0;

            anim.SetFloat("DistanceToTarget", DistanceToTarget);
        }
        else if (grounded)
        {
            // Only PROJECTILE and BOMB queue a callback here. Any other item type leaves
            // canDoAction untouched.
            if (controller.GetUseItem())
            {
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
                }
            }
            // Works as a toggle. A held object is always dropped, even when canDoAction is false,
            // while picking up needs canDoAction.
            if (controller.GetPickupObject())
            {
                if (holdingObject != null)
                {
                    DropObject();
                }
                else if (canDoAction)
                {
                    PickupObject();
                }
            }

            if (controller.GetPunch() && canDoAction && !punching)
            {
                if (onPunch != null)
                    onPunch();
                punching = true;
                canDoAction = false;
                swingDelay = 0;
            }

            if (controller.GetKick() && canDoAction && !kicking)
            {
                if (onKick != null)
                    onKick();
                kicking = true;
                kickedObjects.Clear();
                canDoAction = false;
                swingDelay = 0;
            }

            // StartDancing sets "Dancing" to 1, and this moves it to 2 on the next grounded
            // Update.
            if (anim.GetInteger("Dancing") == 1)
            {
                anim.SetInteger("Dancing", 2);
            }
        }

        // While the ragdoll is in charge, the root is moved to the IgnoreEverything layer and its
        // capsule height is set to 0. The normal layer and a height of 2.05 are restored every
        // Update otherwise.
        if (ragdolling && !ragdollRecovering)
        {
            gameObject.layer = LayerMask.NameToLayer("IgnoreEverything");
            GetComponent<CapsuleCollider>().height = 0;
        }
        else
        {
            gameObject.layer = LayerMask.NameToLayer("CharacterPhysics");
            GetComponent<CapsuleCollider>().height = 2.05f;
        }

        // Each axis is checked on its own. For example, with a threshold of (10,15,10), a velocity
        // of (0,-16,0) passes -15 on y and triggers a ragdoll.
        if (enableRagdollWhenPastThreshold)
        {
            var velocity = rb.velocity;
            if (velocity.x < -ragdollVelocityThreshold.x || velocity.y < -ragdollVelocityThreshold.y || velocity.z < -ragdollVelocityThreshold.z ||
                velocity.x > ragdollVelocityThreshold.x || velocity.y > ragdollVelocityThreshold.y || velocity.z > ragdollVelocityThreshold.z)
            {
                EnterRagdoll();
            }
        }
    }

    public void SetItemType(ItemType type, GameObject itemPrefab)
    {
        itemType = type;
        // For other item types projectilePrefab keeps whatever it held before.
        if (type == ItemType.BOMB || type == ItemType.PROJECTILE)
            projectilePrefab = itemPrefab;
    }

    /// <summary>
    /// Returns true unless the cached Animator state is one of the two get-up states. The base
    /// call's return value does not affect the result.
    /// </summary>
    public override bool RagdollDone()
    {
        base.RagdollDone();
        if (isInState(getUpProneState) || isInState(getUpSupineState))
        {
            return false;
        }
        return true;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        // Storing velocity
        rigidbodyVelocity = rb.velocity;

        // If dead, ignore physics
        if (dead || ragdolling || ragdollRecovering || isInState(getUpProneState) || isInState(getUpSupineState))
        {
            return;
        }

        // Jump
        if (_jumpDelay <= 0f && grounded
            && !ragdolling && !ragdollRecovering && !isInState(getUpProneState) && !isInState(getUpSupineState)
            && controller.GetJump())
        {
            Jump(jumpStrength);
        }

        // Checking if Grounded
        bool wasGrounded = grounded;
        grounded = IsGrounded();

        if (!wasGrounded && grounded)
        {
            if (ignoreFirstLandSFX)
                ignoreFirstLandSFX = false;
            else
                AudioManager.instance.PlayLandSFX(gameObject.transform);

            if (landVFX != null)
            {
                landVFX.GetComponent<ParticleSystem>().Emit(30);
            }
        }

        // Move
        if (knockbackDelay <= 0f)
            MoveTo(moveDirection, curAccel, .7f, true);
        // Throwing, punching and swinging cap speed at 10% of maxSpeed. Holding an object caps it
        // at holdingSlowAmount of maxSpeed.
        if (isInState(throwState))
        {
            float multiplier = 0.1f;
            ManageSpeed(curDecel, maxSpeed * multiplier, true);
        }
        else if (isInState(punchState) || swingStateMonitor.isInState)
        {
            float multiplier = 0.1f;
            ManageSpeed(curDecel, maxSpeed * multiplier, true);
        }
        else if (!dead)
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

        // Rotation
        if (!isInState(kickState))
        {
            if (direction.magnitude != 0)
            {
                if (grounded)
                {
                    if (localDirection != Vector3.zero)
                        gameObject.transform.rotation = Quaternion.Slerp(gameObject.transform.rotation, Quaternion.LookRotation(localDirection), GetComponent<Chronos.Timeline>().fixedDeltaTime * rotationSpeed);
                }
                else
                {
                    if (localDirection != Vector3.zero)
                        gameObject.transform.rotation = Quaternion.Slerp(gameObject.transform.rotation, Quaternion.LookRotation(localDirection), GetComponent<Chronos.Timeline>().fixedDeltaTime * airRotationSpeed);
                }
            }
            else if (grounded && overrideFacingDirection && facingDirectionOverride != Vector3.zero)
            {
                gameObject.transform.rotation = Quaternion.Slerp(gameObject.transform.rotation, Quaternion.LookRotation(facingDirectionOverride), GetComponent<Chronos.Timeline>().fixedDeltaTime * rotationSpeed);
            }
        }

        if (anim)
        {
            // A bomb is dropped here right away and canDoAction is freed. A projectile only fires
            // the Throwing trigger, and Event_Throw does the rest.
            if (usingItem)
            {
                if (itemType == ItemType.PROJECTILE)
                {
                    anim.SetTrigger("Throwing");
                    usingItem = false;
                }
                else if (itemType == ItemType.BOMB)
                {
                    usingItem = false;

                    if (onUseItem != null)
                        onUseItem();
                    canDoAction = true;
                }
            }
            // With a weapon the request becomes a swing with SwingAnim 2. The hit itself is
            // resolved when Event_Punch is called.
            if (punching)
            {
                if (weapon == null)
                {
                    anim.SetTrigger("Punching");
                    punching = false;
                }
                else
                {
                    anim.SetTrigger("Swing");
                    anim.SetInteger("SwingAnim", 2);
                    punching = false;
                }
            }

            // With a weapon a kick request is dropped and canDoAction is freed at once.
            if (kicking)
            {
                if (weapon == null)
                {
                    anim.SetTrigger("Kicking");
                    kicking = false;
                }
                else
                {
                    kicking = false;
                    canDoAction = true;
                }
            }

            anim.SetFloat("DistanceToTarget", DistanceToTarget);
            if (bouncing)
            {
                anim.SetBool("IsGrounded", true);
                bouncing = false;
            }
            else
            {
                anim.SetBool("IsGrounded", grounded);
            }
            anim.SetFloat("VelocityY", rb.velocity.y);
        }

        // Each step the object covers 35% of the remaining distance to holdingObjectOffset, so
        // after five steps about 11.6% of the gap is left (0.65^5).
        if (holdingObject != null)
        {
            if (holdingObject.transform.localPosition != holdingObjectOffset)
                holdingObject.transform.localPosition = Vector3.Lerp(holdingObject.transform.localPosition, holdingObjectOffset, 0.35f);
        }

        // The hit test repeats every step of the kick, but each object is hit at most once per kick
        // (kickedObjects, cleared as the kick starts). For the first 70% of each loop the body
        // is driven forward at kickMovementScale, then it is stopped.
        if (isInState(kickState))
        {
            Punch(true);
            // normalizedTime % 1 is the fraction of the current loop. For example, 1.4 gives 0.4,
            // which is below 0.7, so the body is still driven forward.
            var progress = info.normalizedTime % 1f;
            float movementForce = kickMovementForce.Evaluate(progress);
            if (progress < 0.7f)
            {
                rb.velocity = rb.transform.forward * kickMovementScale;

            }
            else
            {
                rb.velocity = Vector3.zero;
            }
        }

        PostFixedUpdate();
    }

    public override void Die(DeathType type, float _x = 0f, float _y = 0f, float _z = 0f)
    {
        // A second call after death does nothing, so the death handling runs only once.
        if (dead)
            return;

        base.Die(type, _x, _y, _z);

        // The held object is released before the ragdoll starts so it does not stay attached to
        // the body.
        if (holdingObject != null)
        {
            DropObject();
        }

        switch (type)
        {
            case DeathType.FIRE:
                // x and z fall in [-1, 1). After scaling by 15, the root gets a sideways push of
                // up to 15 and an upward push between 100 and 180.
                float x = (Random.value * 2f - 1f);
                float z = (Random.value * 2f - 1f);
                EnterRagdoll(new Vector3(x * 15f, Random.Range(100f, 180f), z * 15f));
                AudioManager.instance.PlayLavaSplash(transform);
                break;
            case DeathType.PUNCH:
                // The force comes straight from the _x, _y and _z arguments. Death types without a
                // case here get no ragdoll force from this method.
                EnterRagdoll(new Vector3(_x, _y, _z));
                break;
            case DeathType.MAINTAIN_VELOCITY:
                EnterRagdoll(rigidbodyVelocity);
                break;
        }
    }

    public override void EnterRagdoll(Vector3 additionalForceOnRoot)
    {
        base.EnterRagdoll(additionalForceOnRoot);

        // The scream plays at the first child of the ragdoll, so the sound follows the body rather
        // than the hidden root.
        AudioManager.instance.PlayScream(ragdoll.transform.GetChild(0));
    }

    // Punching and Kicking
    public void Punch(bool isKick = false)
    {
        // A character that is dead or ragdolling cannot hit anything.
        if (dead || ragdolling)
        {
            return;
        }
        List<GameObject> overlappingObjects = new List<GameObject>();

        List<TagForwarder> results = new List<TagForwarder>();
        for (int i = 0; i < actionVolume.overlappingObjects.Count; i++)
        {
            if (actionVolume.overlappingObjects[i] != null)
            {
                // Every TagForwarder under an overlapping object points to the object that takes
                // the hit. They are gathered into a list without duplicates so an object with
                // several colliders is hit only once.
                results = actionVolume.overlappingObjects[i].transform.GetComponentsInChildren<TagForwarder>().ToList();
            }
            if (results.Count != 0) //There are colliders
            {
                for (int j = 0; j < results.Count; j++)
                {
                    if (!overlappingObjects.Contains(results[j].obj))
                    {
                        overlappingObjects.Add(results[j].obj);
                    }
                }
            }
        }
        for (int i = 0; i < overlappingObjects.Count; i++)
        {
            // The direction is flattened to the ground plane, but the 2-unit range check below
            // uses full 3D distance.
            Vector3 direction = (overlappingObjects[i].transform.position - gameObject.transform.position);
            direction = new Vector3(direction.x, 0, direction.z);
            Rigidbody rigidBody = overlappingObjects[i].GetComponent<Rigidbody>();
            if (rigidBody != null)
            {
                if (Vector3.Distance(overlappingObjects[i].transform.position, transform.position) < 2f)
                {
                    if (isKick)
                    {
                        if (kickedObjects.Contains(overlappingObjects[i]))
                            continue;
                        kickedObjects.Add(overlappingObjects[i]);
                    }
                    // For example, a target at an offset of (3,0,4) has a flat direction of
                    // (0.6,0,0.8). With punchForce (10,5) the force is (6,5,8).
                    Vector3 force = new Vector3(direction.normalized.x * punchForce.x, 0f, direction.normalized.z * punchForce.x) + new Vector3(0f, punchForce.y, 0f);
                    if (overlappingObjects[i].GetComponent<PhysicalCharacterController>() != null)
                    {
                        PhysicalCharacterController target = overlappingObjects[i].GetComponent<PhysicalCharacterController>();
                        Debug.Log("this player: " + controller.playerNum);
                        // Punches always take the ragdoll path of Punched. Kicks go to Kicked with
                        // the same force.
                        if(!isKick)
                            target.Punched(force, false, controller.playerNum);
                        else
                            target.Kicked(force, controller.playerNum);
                    }
                    else if (overlappingObjects[i].GetComponent<Punchable>() != null)
                    {
                        // Punchable objects get only the OnPunch call, with no force applied.
                        overlappingObjects[i].GetComponent<Punchable>().OnPunch();
                    }
                    else
                    {
                        // Plain rigidbodies get a quarter of the force as an impulse, so (6,5,8)
                        // becomes (1.5,1.25,2).
                        float strength = 0.25f;
                        overlappingObjects[i].GetComponent<Rigidbody>().AddForce(new Vector3(force.x * strength, force.y * strength, force.z * strength), ForceMode.Impulse);
                        Debug.Log("Punched something");
                    }
                }
            }
        }
    }

    public void CreatePunchVFX()
    {
        // The impact effect and sound are placed at this character's head bone. Punched and Kicked
        // call it on the character being hit.
        GameObject impactVFX = Instantiate(impactVFXPrefab);
        impactVFX.transform.position = model.headBone.transform.position;

        AudioManager.instance.PlaySillyImpactSound(impactVFX.transform);
    }
    


    public void Punched(Vector3 punch, bool useKnockback = false, int puncher = -1)
    {
        if (dead || ragdolling)
        {
            return;
        }
        // Listeners are notified before the VFX and the ragdoll, and only if the hit was not
        // ignored by the guard above.
        if(onPunched != null)
            onPunched(puncher, controller.playerNum);
        CreatePunchVFX();

        if (holdingObject != null)
        {
            DropObject(true);
        }
        // Ragdolling stuff
        if(!useKnockback)
            EnterRagdoll(punch);
        else
        {
            // Knockback drops the vertical part and multiplies the rest by 10 as a velocity
            // change. For example, (6,5,8) adds (60,0,80). It also blocks input for 0.4 s.
            var force = punch;
            force.y = 0;
            knockbackDelay = 0.4f;
            GetComponent<Rigidbody>().AddForce(force * 10f, ForceMode.VelocityChange);
        }
    }

    /// <summary>
    /// Unlike Punched, this always starts a ragdoll, then spawns the VFX and drops any held object
    /// with a random push.
    /// </summary>
    public void Kicked(Vector3 punch, int puncher = -1)
    {
        if (dead || ragdolling)
        {
            return;
        }
        if (onKicked != null)
            onKicked(puncher, controller.playerNum);

        EnterRagdoll(punch);
        CreatePunchVFX();

        if (holdingObject != null)
        {
            DropObject(true);
        }
    }

    public void DropObject(bool randomForce = false)
    {
        // Undoes what PickupObject did. The caller must make sure holdingObject is set.
        holdingObject.transform.parent = null;
        holdingObject.GetComponent<Collider>().enabled = true;
        holdingObject.GetComponent<Rigidbody>().isKinematic = false;
        holdingObject.GetComponent<HoldableObject>().holder = null;
        holdingObject.GetComponent<Rigidbody>().detectCollisions = true;

        if (holdingObject.GetComponent<HoldableObject>() != null)
        {
            holdingObject.GetComponent<HoldableObject>().DropObject();
        }

        if (randomForce)
        {
            float strength = 10f;
            // Each axis gets a random speed in [-5, 5).
            holdingObject.GetComponent<Rigidbody>().velocity = new Vector3((Random.value - 0.5f) * strength, (Random.value - 0.5f) * strength, (Random.value - 0.5f) * strength);
        }

        holdingObject = null;
        // Animator layer 1 is turned on while holding and off after dropping.
        anim.SetLayerWeight(1, 0);

        canDoAction = true;
    }
    /// <summary>
    /// Ragdolling blocks pickup. So does an object already in hand.
    /// </summary>
    public void PickupObject()
    {
        // Cannot pickup an object if we are already holding on
        if (holdingObject != null)
        {
            return;
        }

        // Ragdolling
        if (ragdolling)
        {
            return;
        }

        // Gets the closest object to try and pick up
        int closestOverlappingObject = -1;
        float closestLength = float.MaxValue;
        if (actionVolume.overlappingObjects.Count > 0)
        {
            for (int i = 0; i < actionVolume.overlappingObjects.Count; i++)
            {
                // Candidates must be tagged "Holdable", have a HoldableObject that is holdable and
                // has no holder, and be closer than 2 units. The nearest one wins. For example, of
                // objects at 1.5 and 0.8 the one at 0.8 is chosen, and one at 2.3 is ignored.
                if (actionVolume.overlappingObjects[i] != null && actionVolume.overlappingObjects[i].CompareTag("Holdable"))
                {
                    float distance = Vector3.Distance(gameObject.transform.position, actionVolume.overlappingObjects[i].transform.position);
                    if (actionVolume.overlappingObjects[i].GetComponent<HoldableObject>() != null
                        && distance < closestLength
                        && distance < 2f
                        && actionVolume.overlappingObjects[i].GetComponent<HoldableObject>().holder == null
                        && actionVolume.overlappingObjects[i].GetComponent<HoldableObject>().holdable)
                    {
                        closestOverlappingObject = i;
                        closestLength = Vector3.Distance(gameObject.transform.position, actionVolume.overlappingObjects[i].transform.position);
                    }
                }
            }
        }

        if (closestOverlappingObject != -1)
        {
            holdingObject = actionVolume.overlappingObjects[closestOverlappingObject];

            holdingObject.transform.parent = rightHandAttach;
            // With its collider off, kinematic on and collision detection off, the object simply
            // follows the hand without pushing the carrier.
            holdingObject.GetComponent<Collider>().enabled = false;
            holdingObject.GetComponent<Rigidbody>().isKinematic = true;
            holdingObject.GetComponent<HoldableObject>().holder = gameObject;
            holdingObject.GetComponent<Rigidbody>().detectCollisions = false;

            if (holdingObject.GetComponent<HoldableObject>() != null)
            {
                holdingObject.GetComponent<HoldableObject>().PickupObject();
            }

            anim.SetLayerWeight(1, 1);

            // Stays false while holding, so punches, kicks and item use are blocked until
            // DropObject.
            canDoAction = false;

            AudioManager.instance.PlayLift(ragdoll.transform.GetChild(0));
        }
    }

    /// <summary>
    /// Stops the weapon from colliding with this character's collider and with every collider under
    /// its parent, then places it at the given local offset and rotation.
    /// </summary>
    private void ConnectWeapon(GameObject weapon, Transform parent, Vector3 positionOffset, Vector3 rotationOffset)
    {
        IgnoreCollisions(weapon.GetComponent<Collider>());
        weapon.transform.parent = parent;
        weapon.transform.localPosition = positionOffset;
        weapon.transform.localRotation = Quaternion.Euler(rotationOffset);
    }

    public void AttachWeapon(GameObject weaponPrefab)
    {
        AttachWeapon(weaponPrefab, Vector3.zero);
    }

    public void AttachWeapon(GameObject weaponPrefab, Vector3 localPosition)
    {
        if (weaponPrefab == null)
        {
            Debug.Log("Cant attach a weapon to the player if the weapon is null!");
            return;
        }

        // A new instance is made on each call, and weapon then points to the newest one.
        GameObject g = Instantiate(weaponPrefab);

        weapon = g;

        ConnectWeapon(g, rightHandAttach, localPosition, Vector3.zero);

        // Closes the right hand around the weapon.
        SetRightHand(false);

        Weapon weaponScript = g.GetComponent<Weapon>();
    }

    #region Set Hands
    /// <summary>
    /// The curl stays at 0.9 in both cases. Only the motor weight switches the pose on (closed, 1)
    /// or off (open, 0).
    /// </summary>
    public void SetLeftHand(bool open)
    {
        if (!open)
        {
            GetComponent<com.ootii.Actors.BoneControllers.BoneController>().GetMotor<com.ootii.Actors.BoneControllers.FingerPoseMotor>().LeftCurl = .9f;
            GetComponent<com.ootii.Actors.BoneControllers.BoneController>().GetMotor<com.ootii.Actors.BoneControllers.FingerPoseMotor>().LeftWeight = 1f;
        }
        else
        {
            GetComponent<com.ootii.Actors.BoneControllers.BoneController>().GetMotor<com.ootii.Actors.BoneControllers.FingerPoseMotor>().LeftCurl = .9f;
            GetComponent<com.ootii.Actors.BoneControllers.BoneController>().GetMotor<com.ootii.Actors.BoneControllers.FingerPoseMotor>().LeftWeight = 0f;
        }
    }

    public void SetRightHand(bool open)
    {
        if (!open)
        {
            GetComponent<com.ootii.Actors.BoneControllers.BoneController>().GetMotor<com.ootii.Actors.BoneControllers.FingerPoseMotor>().RightCurl = .9f;
            GetComponent<com.ootii.Actors.BoneControllers.BoneController>().GetMotor<com.ootii.Actors.BoneControllers.FingerPoseMotor>().RightWeight = 1f;
        }
        else
        {
            GetComponent<com.ootii.Actors.BoneControllers.BoneController>().GetMotor<com.ootii.Actors.BoneControllers.FingerPoseMotor>().RightCurl = .9f;
            GetComponent<com.ootii.Actors.BoneControllers.BoneController>().GetMotor<com.ootii.Actors.BoneControllers.FingerPoseMotor>().RightWeight = 0f;
        }
    }
    #endregion

    /// <summary>
    /// Bat hits count only while the swing state is active. A character is ragdolled with the
    /// weapon's velocity times its velocityScale, and a pinata drops candy.
    /// </summary>
    public void ProcessCollisionEvent(Collision other)
    {
        if (other.gameObject.GetComponent<PhysicalCharacterController>() != null)
        {
            if (swingStateMonitor.isInState && weapon.GetComponent<Weapon>().weapon == "Bat")
            {
                other.gameObject.GetComponent<PhysicalCharacterController>().EnterRagdoll(weapon.GetComponent<Weapon>().velocity * weapon.GetComponent<Weapon>().velocityScale);
            }
        }

        if (other.gameObject.GetComponent<Pinata>() != null)
        {
            if (swingStateMonitor.isInState && weapon.GetComponent<Weapon>().weapon == "Bat")
            {
                other.gameObject.GetComponent<Pinata>().DropCandy();
            }
        }
    }

    public void ProcessCollision(Collision c, string id = "")
    {
        // Only collisions tagged "HeadImpactSound" make a sound. They need playHeadImpactSound to
        // be set and the one-second timer to have run out.
        if (id == "HeadImpactSound")
        {
            if (playHeadImpactSound)
            {
                if (playHeadImpactSoundTimer <= 0f)
                {
                    float velocity = ragdoll.muscles[11].joint.GetComponent<Rigidbody>().velocity.sqrMagnitude;
                    // The squared speed is remapped from 0–200 onto 0–1 and then divided by 4 to
                    // give the impact sound value.
                    AudioManager.instance.PlayImpactSound(ragdoll.transform.GetChild(0).position, velocity.Remap(0f, 200f, 0f, 1f) / 4f);
                    playHeadImpactSoundTimer = 1f;
                }
            }
        }
    }

    /// <summary>
    /// Spawns the bomb 0.25 units in front of the right hand, facing the way the character faces,
    /// and tags it with this player's number.
    /// </summary>
    public void DropBomb()
    {
        GameObject bomb = Instantiate(projectilePrefab);
        bomb.GetComponent<PaintBomb>().SetPlayer(controller.playerNum);

        bomb.transform.position = rightHandAttach.transform.position + transform.forward * 0.25f;
        bomb.transform.forward = transform.forward;
    }

    /// <summary>
    /// Placed and tagged the same way as DropBomb, but uses the Projectile component.
    /// </summary>
    public void ThrowProjectile()
    {
        GameObject projectile = Instantiate(projectilePrefab);
        projectile.GetComponent<Projectile>().SetPlayer(controller.playerNum);

        projectile.transform.position = rightHandAttach.transform.position + transform.forward * 0.25f;
        projectile.transform.forward = transform.forward;
    }

    public void StartDancing()
    {
        if (!canDoAction)
            return;

        controller.movementDisabled = true;
        dancing = true;
        anim.SetInteger("Dancing", 1);
        // RoundToInt(Random.value * 3) gives 0 to 3, but 0 and 3 each have about a 1/6 chance
        // while 1 and 2 have about 1/3 each.
        anim.SetInteger("DanceAnim", Mathf.RoundToInt(Random.value * 3));
        canDoAction = false;
    }

    /// <summary>
    /// Undoes StartDancing with no checks, so it also frees canDoAction even if dancing never
    /// started.
    /// </summary>
    public void StopDancing()
    {
        controller.movementDisabled = false;
        dancing = false;
        anim.SetInteger("Dancing", 0);
        canDoAction = true;
    }

    public void Jump(Vector3 velocity)
    {
        _jumpDelay = jumpDelay;

        AudioManager.instance.PlayJumpSFX(transform);
        if(Random.value > 0.5f)
            AudioManager.instance.PlayGrunt(ragdoll.transform.GetChild(0));

        // Vertical velocity is cleared first, so every jump reaches the same height however fast
        // the character was falling.
        rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
        Vector3 jump = velocity * GetComponent<Chronos.Timeline>().fixedDeltaTime * jumpForceScale;
        rb.AddForce(jump, ForceMode.Force);
    }

    public bool IsGrounded()
    {
        // Casts five rays down from the capsule's centre height: one at the centre and four at
        // corners offset ±0.72 in x and ±0.65 in z. Each ray is 1.94 long.
        Vector3 pos = gameObject.transform.position + new Vector3(0, GetComponent<CapsuleCollider>().center.y, 0);
        float charRadiusX = GetComponent<Collider>().bounds.extents.x;
        float charRadiusZ = GetComponent<Collider>().bounds.extents.z;
        charRadiusX = 0.72f;
        charRadiusZ = 0.65f;
        float charHeight = 1.89f;

        List<Vector3> startPoints = new List<Vector3>()
        {
            pos,
            pos + new Vector3(charRadiusX, 0, charRadiusZ),
            pos + new Vector3(-charRadiusX, 0, -charRadiusZ),
            pos + new Vector3(-charRadiusX, 0, charRadiusZ),
            pos + new Vector3(charRadiusX, 0, -charRadiusZ),
        };

        foreach (Vector3 point in startPoints)
        {
            RaycastHit hitInfo;
            if (Physics.Raycast(point, Vector3.down, out hitInfo, charHeight + 0.05f, groundRaycastLayers))
            {
                platform = hitInfo.transform.gameObject;
                // Trigger hits only set platform, and the loop goes on to the next ray. The first
                // ray that hits a solid collider decides the result.
                if (!hitInfo.collider.isTrigger)
                {
                    slope = Vector3.Angle(hitInfo.normal, Vector3.up);
                    if (slope > slopeLimit && hitInfo.transform.tag != "Pushable")
                    {
                        Vector3 slideDirection = new Vector3(0, -slideAmount, 0);
                    }
                    // A MovingPlatform or Pushable must have a Rigidbody. Its horizontal velocity,
                    // scaled by movingPlatformFriction and fixedDeltaTime, is added to the
                    // character so it is carried along.
                    if (hitInfo.transform.tag == "MovingPlatform" || hitInfo.transform.tag == "Pushable")
                    {
                        movingObjSpeed = hitInfo.transform.GetComponent<Rigidbody>().velocity;
                        movingObjSpeed.y = 0;
                        rb.AddForce(movingObjSpeed * movingPlatformFriction * GetComponent<Chronos.Timeline>().fixedDeltaTime, ForceMode.VelocityChange);
                    }
                    else
                    {
                        movingObjSpeed = Vector3.zero;
                    }
                    // Standing on a player never counts as grounded. Falling onto one within 2.05
                    // units bounces this character up.
                    if (hitInfo.transform.tag == "Player")
                    {
                        float dist = Vector3.Distance(hitInfo.transform.position, transform.position);
                        if (dist < 2.05f)
                        {
                            if (rb.velocity.y < 0)
                            {
                                BounceOnPlayer();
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

    void BounceOnPlayer()
    {
        AudioManager.instance.PlayGrunt(ragdoll.transform.GetChild(0));
        AudioManager.instance.PlayLandSFX(ragdoll.transform.GetChild(0));
        rb.velocity = Vector3.zero;
        // Vertical speed is replaced outright. For example, a bounceSpeed of 500 at a 0.02 step
        // gives an upward speed of 10.
        rb.AddForce(Vector3.up * bounceSpeed * GetComponent<Chronos.Timeline>().fixedDeltaTime, ForceMode.VelocityChange);
        bouncing = true;
    }

    /// <summary>
    /// Returns true and adds no force when within stopDistance. Otherwise the push is always
    /// acceleration * fixedDeltaTime in size, whatever the distance. DistanceToTarget is written in
    /// both cases.
    /// </summary>
    public bool MoveTo(Vector3 destination, float acceleration, float stopDistance, bool ignoreY)
    {
        Vector3 force = destination - transform.position;

        if (ignoreY)
        {
            force.y = 0;
        }

        DistanceToTarget = force.magnitude;
        if (force.magnitude <= stopDistance)
        {
            return true;
        }

        rb.AddForce(force.normalized * acceleration * GetComponent<Chronos.Timeline>().fixedDeltaTime, ForceMode.VelocityChange);

        return false;
    }

    /// <summary>
    /// Removes deceleration * fixedDeltaTime of the horizontal velocity each step. With decel 10
    /// and a 0.02 step that is 20%. If the full speed, including y, is over the threshold, the same
    /// amount is removed again, for 40% in total.
    /// </summary>
    public void ManageSpeed(float deceleration, float maxSpeed, bool ignoreY)
    {
        currentSpeed = rb.velocity;

        if (ignoreY)
        {
            currentSpeed.y = 0;
        }

        Chronos.Timeline timeline = GetComponent<Chronos.Timeline>();

        if (currentSpeed.magnitude > 0)
        { 
            rb.AddForce(currentSpeed * -1 * deceleration * timeline.fixedDeltaTime, ForceMode.VelocityChange);

            if (rb.velocity.magnitude > maxSpeed * (100 * timeline.fixedDeltaTime))
            {
                rb.AddForce(currentSpeed * -1 * deceleration * timeline.fixedDeltaTime, ForceMode.VelocityChange);
            }
        }
    }

    /// <summary>
    /// The character must have a parent transform. Collisions are switched for the root collider
    /// and for every collider under that parent.
    /// </summary>
    public void IgnoreCollisions(Collider other, bool ignore = true)
    {
        Physics.IgnoreCollision(other, GetComponent<Collider>(), ignore);
        Collider[] colliders = transform.parent.GetComponentsInChildren<Collider>();
        for (int i = 0; i < colliders.Length; i++)
        {
            Physics.IgnoreCollision(other, colliders[i], ignore);
        }
    }

    /// <summary>
    /// Compares against info as cached in the latest Update, not the live Animator state.
    /// </summary>
    public bool isInState(int state)
    {
        return (info.fullPathHash == state);
    }

    public void Event_SFX_Footsteps()
    {
        AudioManager.instance.PlayFootstepsSound(transform, footstepsVolume);
    }

    /// <summary>
    /// Resolves the punch's hits, then unlocks actions for the next press.
    /// </summary>
    public void Event_Punch()
    {
        Punch();
        canDoAction = true;
    }

    public void PlayPunchSFX()
    {
    }

    public void PlayKickSFX()
    {
    }

    /// <summary>
    /// Runs the queued item callback, which spawns the projectile, and then frees canDoAction.
    /// </summary>
    public void Event_Throw()
    {
        Debug.Log("Triggered Event - Event_Throw");
        usingItem = false;

        if (onUseItem != null)
            onUseItem();
        canDoAction = true;
    }

    public void Reset_CanDoAction()
    {
        Debug.Log("Triggered Event - Reset_CanDoAction");
        canDoAction = true;
    }

    /// <summary>
    /// Touching an untagged collider while grounded, with no input and on a gentle slope, zeroes
    /// any speed under 2 so the character does not keep pushing into walls.
    /// </summary>
    public void OnCollisionStay(Collision other)
    {
        // Sticking to walls bug
        if (other.collider.tag == "Untagged" && grounded)
        {
            if (direction.magnitude == 0 && slope < slopeLimit)
            {
                // To stop the "magettic" walk and push against the walls
                if (rb.velocity.magnitude < 2f)
                {
                    rb.velocity = Vector3.zero;
                }
            }
        }
    }
}
