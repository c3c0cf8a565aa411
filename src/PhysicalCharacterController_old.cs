/*
 * Drives a physics-based player character. Each Update reads movement, jump and item-use input
 * from controller_1 and records what the player wants. Each FixedUpdate turns that into Rigidbody
 * forces, speed caps and rotation, scaled by the Chronos Timeline clock. Ground contact comes from
 * nine downward raycasts, which also carry over a moving platform's velocity and bounce the
 * character off another player's head. Punch and throw are staged: a flag fires an animator
 * trigger, and a countdown then delays the actual hit or the onUseItem action. Each death type
 * launches the ragdoll with a different force.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Chronos;

public class PhysicalCharacterController_old : CharacterControllerBase {
    public float DistanceToTarget;
    public Vector3 direction;
    public Vector3 moveDirection; // The direction we're running in
    public Vector3 currentSpeed;

    public float movingPlatformFriction = 7.7f;

    public Vector3 localDirection;

    //ground
    public float slopeLimit = 40;
    public float slideAmount = 35;

    public Vector3 jumpStrength;
    public Vector3 movingObjSpeed;

    public float slope;


    public float accel;
    public float decel;
    public float airAccel;
    public float airDecel;

    public float curAccel;
    public float curDecel;

    public float maxSpeed;

    public float rotationSpeed;
    public float airRotationSpeed;


    private bool bouncing;
    public float bounceSpeed = 10;

    public bool grounded;

    /// <summary>
    /// Precomputed state hashes, compared against info.fullPathHash, which Update refreshes from
    /// animator layer 0.
    /// </summary>
    public static int fallingState = Animator.StringToHash("Base Layer.falling");
    public static int idleState = Animator.StringToHash("Base Layer.idle");
    public static int runState = Animator.StringToHash("Base Layer.run");
    public static int punchState = Animator.StringToHash("Base Layer.Punch");
    public static int throwState = Animator.StringToHash("Base Layer.Throw");

    public bool punching;
    public bool throwing;

    /// <summary>
    /// Countdown in Timeline seconds. Update decrements it while waitingToTriggerPunch is set, and
    /// FixedUpdate fires the punch once it reaches zero.
    /// </summary>
    float triggerPunchTimer;
    bool waitingToTriggerPunch;

    float triggerThrowTimer;
    bool waitingToTriggerThrow;

    public Vector2 punchForce;

    public LayerMask groundRaycastLayers;

    public bool dancing = true;

    public OverlappingTrigger actionSpace;
    public ControllerLogicBase controller_1;

    public AnimatorStateInfo info;

    //SFX

    public AudioClip jumpSFX;
    public AudioClip landSFX;
    public AudioClip runSFX;
    public AudioClip deathScreamSFX;
    public AudioClip deathFireSFX;

    //Object holding & usage
    public ItemType itemType = ItemType.PROJECTILE;
    
    public Transform holdingPosition;
    public GameObject objectBeingHeld;

    //Particles


    
    public ParticlePlayground.PlaygroundParticlesC groundParticles;

    public bool onFire;
    public ParticleSystem fireParticles;

    /// <summary>
    /// Delayed item action, set when a throw starts and invoked once triggerThrowTimer expires.
    /// </summary>
    public Action onUseItem;
    public bool punched;

    public GameObject snowball;
    public Transform rightHand;

    override protected void Start() {
        base.Start();
    }

    override protected void Update() {

        base.Update();
        info = anim.GetCurrentAnimatorStateInfo(0);
        if(dead || ragdolling) {
            return;
        }
        // Uses the grounded value from the previous FixedUpdate, so a jump is only possible after
        // a ground probe has succeeded.
        if (grounded && controller_1.GetJump()) {
            Jump(jumpStrength);
        }

        if (waitingToTriggerPunch) {
            triggerPunchTimer -= GetComponent<Timeline>().deltaTime ;
        }
        if (waitingToTriggerThrow) {
            triggerThrowTimer -= GetComponent<Timeline>().deltaTime;
        }

        curAccel = grounded ? accel : airAccel;
        curDecel = grounded ? decel : airDecel;

        localDirection = controller_1.GetMovement();

        direction = localDirection;
        // moveDirection is a world point one input vector ahead of the player, and MoveTo pushes
        // toward it. With zero input the distance is 0, below the 0.7 stop distance, so no drive
        // force is added.
        moveDirection = transform.position + direction;

       

        // Starting a throw also swaps onUseItem to ThrowSnowball, so the snowball spawns only when
        // the throw countdown in FixedUpdate runs out.
        if (grounded && !punching && controller_1.GetUseItem() && itemType == ItemType.PROJECTILE) {
            throwing = true;
            onUseItem = ThrowSnowball;
        }



    }

    public void StartDancing() {
        dancing = true;
        anim.SetInteger("Dancing", 1);
        
        // Random.value in [0,1] times 3 and rounded gives 0 to 3, with 1 and 2 twice as likely as
        // 0 and 3.
        anim.SetInteger("DanceAnim", Mathf.RoundToInt(UnityEngine.Random.value * 3));
    }
    public void StopDancing() {
        dancing = false;
        anim.SetInteger("Dancing", 0);
    }

    

    /// <summary>
    /// Spawns the snowball prefab at the right hand, facing the character's forward, and passes the
    /// thrower's playerNum to its Projectile.
    /// </summary>
    public void ThrowSnowball() {
        
        GameObject Snow = Instantiate(snowball);
        Snow.GetComponent<Projectile>().SetPlayer(controller_1.playerNum);
        Snow.transform.position = rightHand.transform.position;
        Snow.transform.forward = transform.forward;
    }

    override protected void FixedUpdate() {

        base.FixedUpdate();
        if (dead || ragdolling) {
            return;
        }
        bool wasGrounded = grounded;
        grounded = IsGrounded();

        // Landing sound plays only on the airborne-to-grounded transition, not on every grounded
        // step.
        if (!wasGrounded && grounded) {
            PlaySFX(landSFX);
        }

        MoveTo(moveDirection, curAccel, 0.7f, true);

        // In the punch state this reduced cap runs, and the else branch of the throw check below
        // also runs with the full cap, so ManageSpeed is applied twice that step.
        if(info.fullPathHash == punchState) {
            float f = 0.4f;
            ManageSpeed(curDecel, maxSpeed * f, true);

        }
        if (info.fullPathHash == throwState) {
            float f = 0.4f;
            ManageSpeed(curDecel, maxSpeed * f, true);

        }
        else if(!dead){

            ManageSpeed(curDecel, maxSpeed, true);
        }
        

        // Rotation is skipped on zero input because Quaternion.LookRotation needs a non-zero
        // vector. The Slerp factor is the step times the rate, so 0.02 × 10 closes 20% of the
        // remaining angle per step.
        if (direction.magnitude != 0) {
            if (grounded) {
                gameObject.transform.rotation = Quaternion.Slerp(gameObject.transform.rotation, Quaternion.LookRotation(localDirection),GetComponent<Timeline>().fixedDeltaTime * rotationSpeed);
            } else {
                gameObject.transform.rotation = Quaternion.Slerp(gameObject.transform.rotation, Quaternion.LookRotation(localDirection), GetComponent<Timeline>().fixedDeltaTime * airRotationSpeed);
            }
        }


        // Each trigger is sent once, and its flag is cleared immediately. The countdown (0.15 s
        // punch, 0.35 s throw) then delays the gameplay effect to match the animation.
        if (anim) {
            if (punching) {
                anim.SetTrigger("Punching");
                punching = false;
                waitingToTriggerPunch = true;
                triggerPunchTimer = 0.15f;
            }
            if (throwing) {
                anim.SetTrigger("Throwing");
                throwing = false;
                waitingToTriggerThrow = true;
                triggerThrowTimer = 0.35f;
            }
            anim.SetFloat("DistanceToTarget", DistanceToTarget);
            // After BounceOnPlayer, the animator is told the character is grounded for exactly one
            // step, then the flag clears.
            if (bouncing) {
                anim.SetBool("IsGrounded", true);
                bouncing = false;
            } else {
                anim.SetBool("IsGrounded", grounded);
            }
            anim.SetFloat("VelocityY", GetComponent<Rigidbody>().velocity.y);
        }

        if (!ragdolling) {
            // Pins the animator's child object to a fixed local offset and rotation every physics
            // step.
            anim.gameObject.transform.localPosition = new Vector3(0, 0.147f, 0);
            anim.gameObject.transform.localRotation = Quaternion.identity;
            if (!GetComponent<CapsuleCollider>().enabled) {

                GetComponent<CapsuleCollider>().enabled = true;
            }

        }else  if (GetComponent<CapsuleCollider>().enabled) {
            GetComponent<CapsuleCollider>().enabled = false;
        }

        if (objectBeingHeld != null) {
            objectBeingHeld.gameObject.transform.position = holdingPosition.position;
        }

        // The waiting flag makes the punch fire once, since the timer stays at or below zero until
        // the next punch resets it.
        if (triggerPunchTimer <= 0) {
            if (waitingToTriggerPunch) {
                waitingToTriggerPunch = false;
                PunchClosestObject();

            }
        }

        if (triggerThrowTimer <= 0) {
            if (waitingToTriggerThrow) {
                waitingToTriggerThrow = false;
                if(onUseItem != null) onUseItem();

            }
        }

        

    }

    /// <summary>
    /// base.Die runs first, then the death type picks the ragdoll launch vector.
    /// </summary>
    public override void Die(DeathType type, float _x = 0, float _y = 0, float _z = 0) {
        base.Die(type, _x,_y,_z);
        switch(type) {
            case DeathType.FIRE:
                onFire = true;

                // x and z are each in [-1,1]. Scaled by 15, they give a small random sideways push
                // under a large upward one of 130 to 190.
                float x = UnityEngine.Random.value * 2 - 1;
                float z = UnityEngine.Random.value * 2 - 1;

                EnterRagdoll(new Vector3(x*15,UnityEngine.Random.Range(130,190),z*15));
                break;
            case DeathType.PUNCH:
                EnterRagdoll(transform.forward * 50 + Vector3.up * 10);
                break;
          
            case DeathType.PROJECTILE_IMPACT:
                // The caller passes the impact direction in _x,_y,_z. For example, (1,0,0) becomes
                // (50,10,0).
                Vector3 force = new Vector3(_x, _y, _z);
                force *= 50;
                force += Vector3.up * 10;
                EnterRagdoll(force);
                break;
        }
    }

    /// <summary>
    /// Casts from nine points at capsule-centre height, and the first non-trigger hit decides the
    /// result, so later rays are not checked. Any hit other than a Player counts as ground. Hitting
    /// a Player returns false, and no hit at all returns false.
    /// </summary>
    public bool IsGrounded() {

        float dist = GetComponent<Collider>().bounds.extents.y;
        Vector3 position = gameObject.transform.position + new Vector3(0, GetComponent<CapsuleCollider>().center.y, 0);
        float radius = GetComponent<Collider>().bounds.extents.x;
        float height = GetComponent<Collider>().bounds.extents.z;

        // These constants replace the bounds-based values above. The probes form a 1.44 × 1.3
        // rectangle (centre, four corners, four edge midpoints), and each ray is 1.94 long.
        radius = 0.72f;
        height = 0.65f;
        dist = 1.89f;
        List<Vector3> rayTargets = new List<Vector3>() { position, position + new Vector3(radius, 0, height), position + new Vector3(-radius, 0, -height), position + new Vector3(-radius, 0, height), position + new Vector3(radius, 0, -height),
                                                          position + new Vector3(radius, 0, 0), position + new Vector3(-radius, 0, 0), position + new Vector3(0, 0, height), position + new Vector3(0, 0, -height)};
        
        foreach (var t in rayTargets) {
            Debug.DrawRay(t, Vector3.down * (dist + 0.05f), Color.red);
            RaycastHit hit;
            if (Physics.Raycast(t, -Vector3.up, out hit, dist + 0.05f, groundRaycastLayers)) {
                if (!hit.collider.isTrigger) {
                    // The slope angle is kept in a field so OnCollisionStay can compare it against
                    // slopeLimit.
                    slope = Vector3.Angle(hit.normal, Vector3.up);

                    if (slope > slopeLimit && hit.transform.tag != "Pushable") {
                        Vector3 slideDirection = new Vector3(0, -slideAmount, 0);
                    }
                    // Only the platform's horizontal velocity is carried over. For example, 2 m/s
                    // × 7.7 × 0.02 adds about 0.31 m/s per step.
                    if (hit.transform.tag == "MovingPlatform" || hit.transform.tag == "Pushable") { //If moving Platfrom, transfer velocity/momentum
                        movingObjSpeed = hit.transform.GetComponent<Rigidbody>().velocity;
                        movingObjSpeed.y = 0;
                        GetComponent<Rigidbody>().AddForce(movingObjSpeed * movingPlatformFriction * Time.fixedDeltaTime, ForceMode.VelocityChange);
                    } else {
                        movingObjSpeed = Vector3.zero;
                    }

                    //If hit players
                    if (hit.transform.tag == "Player") {
                        var dist2 = Vector3.Distance(hit.transform.position, transform.position);

                        if (dist2 < 2.05f) {

                            if (GetComponent<Rigidbody>().velocity.y < 0) {
                                BounceOnPlayer();
                            }

                        }
                        return false;
                    }
                    return (true);
                }
            }
       }
    return (false);
    }

    /// <summary>
    /// Velocity is zeroed before the push, so the bounce height does not depend on the fall speed.
    /// For example, bounceSpeed 10 × 0.02 gives an upward 0.2 m/s.
    /// </summary>
    void BounceOnPlayer() {
        PlaySFX(landSFX, 0.7f, 1.2f);
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().AddForce(Vector3.up * bounceSpeed * GetComponent<Timeline>().fixedDeltaTime, ForceMode.VelocityChange);
        bouncing = true;
    }

    /// <summary>
    /// Only untagged surfaces while grounded qualify. With no input on a slope under slopeLimit,
    /// any velocity below 2 is zeroed so the character does not creep.
    /// </summary>
    public void OnCollisionStay(Collision other) {
        if (other.collider.tag != "Untagged" || !grounded) {
            return;
        }

        if (direction.magnitude == 0 && slope < slopeLimit) {
            if (GetComponent<Rigidbody>().velocity.magnitude < 2) {
                GetComponent<Rigidbody>().velocity = Vector3.zero;
            }

        }
    }

    /// <summary>
    /// Clearing vertical velocity first makes jump height independent of current rise or fall.
    /// AddRelativeForce treats jumpStrength as local to the character.
    /// </summary>
    public void Jump(Vector3 velocity) {
        Debug.Log("Jump");
        PlaySFX(jumpSFX);
        GetComponent<Rigidbody>().velocity = new Vector3(GetComponent<Rigidbody>().velocity.x, 0, GetComponent<Rigidbody>().velocity.z);
        GetComponent<Rigidbody>().AddRelativeForce(velocity, ForceMode.Impulse);
    }


    /// <summary>
    /// Adds a velocity change toward destination, flattened when ignoreY is set. It stores the
    /// distance in DistanceToTarget for the animator and returns true once within stopDistance.
    /// </summary>
    public bool MoveTo(Vector3 destination, float acceleration, float stopDistance, bool ignoreY) {

        Vector3 acc = destination - transform.position;
        if (ignoreY) {
            acc.y = 0;
        }
         DistanceToTarget = acc.magnitude;
        if (DistanceToTarget <= stopDistance) {
            return true;
        }

        GetComponent<Rigidbody>().AddForce(acc.normalized * acceleration * GetComponent<Timeline>().fixedDeltaTime, ForceMode.VelocityChange);
        return false;
    }

    /// <summary>
    /// Drag proportional to horizontal velocity. With speed 10, deceleration 5 and a 0.02 step,
    /// each push removes 1. A second push is added if the Rigidbody's full speed, including y, is
    /// above the cap.
    /// </summary>
    public void ManageSpeed(float deceleration, float maxSpeed, bool ignoreY) {
        currentSpeed = GetComponent<Rigidbody>().velocity;
        if (ignoreY) {
            currentSpeed.y = 0f;
        }

        if (currentSpeed.magnitude > 0) {
            GetComponent<Rigidbody>().AddForce(currentSpeed * -1 * deceleration * Time.deltaTime, ForceMode.VelocityChange);
            if(GetComponent<Rigidbody>().velocity.magnitude > maxSpeed) {
                GetComponent<Rigidbody>().AddForce(currentSpeed * -1 * deceleration * Time.deltaTime, ForceMode.VelocityChange);
            }
        }
    }



    /// <summary>
    /// Randomises pitch on the shared AudioSource, so the overload below resets it to 1 for clips
    /// that need normal pitch.
    /// </summary>
    public void PlaySFX(AudioClip clip, float pitchMin, float pitchMax, float volumeScale = 1) {
        AudioSource A = GetComponent<AudioSource>();
        A.pitch = UnityEngine.Random.Range(pitchMin, pitchMax);
        A.PlayOneShot(clip, volumeScale);
    }
    public void PlaySFX(AudioClip clip, float volumeScale = 1) {
        AudioSource A = GetComponent<AudioSource>();
        A.pitch = 1;
        A.PlayOneShot(clip, volumeScale);
    }

    /// <summary>
    /// Despite the name, this pushes every tagged object in range, not only the closest. It gathers
    /// TagForwarder.obj from all overlapping objects' children and removes duplicates, then
    /// launches each one that has a Rigidbody and is within 2 units.
    /// </summary>
    public void PunchClosestObject() {
        List<GameObject> pushList = new List<GameObject>();
        List<TagForwarder> tags = new List<TagForwarder>();

        for (int i = 0; i < actionSpace.overlappingObjects.Count; i++) {
            if (actionSpace.overlappingObjects[i] != null) {
                tags = actionSpace.overlappingObjects[i].transform.GetComponentsInChildren<TagForwarder>().ToList();

            }
            if (tags.Count != 0) {
                for (int j = 0; j < tags.Count; j++) {
                    if (!pushList.Contains(tags[j].obj)) {

                        pushList.Add(tags[j].obj);
                    }
                }
            }
        }

        Debug.Log("tagged punchable length: " + pushList.Count);


        for (int j = 0; j < pushList.Count; j++) {
            Vector3 vec = pushList[j].transform.position - gameObject.transform.position;
            vec = new Vector3(vec.x, 0, vec.z);
            Rigidbody rigd = pushList[j].GetComponent<Rigidbody>();
            if (rigd != null && Vector3.Distance(pushList[j].transform.position, transform.position) < 2) {

               

                // For a target straight ahead on +x with punchForce (10,5), total is (10,5,0). A
                // character then gets (14,3.25,0) and anything else gets (2,2.5,0).
                Vector3 total = new Vector3(vec.normalized.x * punchForce.x,0,vec.normalized.z * punchForce.x) + new Vector3(0, punchForce.y, 0);
                

                pushList[j].GetComponent<Rigidbody>().velocity = total;
                

                // EnterRagdoll and Punched run before the velocity is assigned, so this final
                // assignment replaces the velocity the Rigidbody held at that point.
                if (pushList[j].GetComponent<PhysicalCharacterController_old>() != null) {
                    pushList[j].GetComponent<PhysicalCharacterController_old>().EnterRagdoll();
                    pushList[j].GetComponent<PhysicalCharacterController_old>().Punched();
                    pushList[j].GetComponent<Rigidbody>().velocity = new Vector3(total.x*1.4f, total.y * 0.65f, total.z * 1.4f);
                } else {
                    pushList[j].GetComponent<Rigidbody>().velocity = new Vector3(total.x * 0.2f, total.y*0.5f ,total.z * 0.2f);
                }

            }
        }
    }

    /// <summary>
    /// Goes through Die with PUNCH, which ragdolls the character, and then sets the uppercut
    /// reaction trigger.
    /// </summary>
    public void Punched() {
        punched = true;
        Die(DeathType.PUNCH);
        anim.SetTrigger("UppercutReaction");
        Debug.Log("Punched");
    }

    /// <summary>
    /// Linear scan over the action trigger's overlaps. It returns null when empty, and on equal
    /// distances the earliest entry wins.
    /// </summary>
    public GameObject GetClosestObject() {
        List<GameObject> hitList = new List<GameObject>();

        for (int i = 0; i < actionSpace.overlappingObjects.Count; i++) {
            hitList.Add(actionSpace.overlappingObjects[i]);
        }

        if (hitList.Count == 0) {
            Debug.Log("Null");
            return null;
        }

        float max = float.MaxValue;
        int num = 0;

        for (int j = 0; j < hitList.Count; j++) {

            float dist = Vector3.Distance(gameObject.transform.position, hitList[j].gameObject.transform.position);
            if (dist < max) {
                num = j;
                max = dist;
            }
        }
        return (hitList[num]);
    }


    /// <summary>
    /// Same nearest search, limited to overlaps whose tag matches the argument.
    /// </summary>
    public GameObject GetClosestObject(string tag) {

        List<GameObject> hitList = new List<GameObject>();

        for (int i = 0; i < actionSpace.overlappingObjects.Count; i++) {

            if (actionSpace.overlappingObjects[i].CompareTag(tag)){
            hitList.Add(actionSpace.overlappingObjects[i]);
            }
        }

        if (hitList.Count == 0) {
            return null;
        }

        float max = float.MaxValue;
        int num = 0;

        for (int j = 0; j < hitList.Count; j++) {

            float dist = Vector3.Distance(gameObject.transform.position, hitList[j].gameObject.transform.position);
            if (dist < max) {
                num = j;
                max = dist;
            }
        }
        return (hitList[num]);
    }

    /// <summary>
    /// Reads the state info cached in the last Update, so it can lag the animator by up to one
    /// frame.
    /// </summary>
    public bool isInIdle() {
        return info.fullPathHash == idleState;
    }
    public bool isInRun() {
        return info.fullPathHash == runState;
    }

}
