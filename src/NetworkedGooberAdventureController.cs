/*
 * A networked player character driven by a Bolt entity. On the owner, SimulateOwner reads input
 * from a controller component (or from a behaviour tree for AI slots) and turns it into networked
 * events for jumping, pounding, picking up, dropping, kicking and punching. The Do* handlers and
 * the state callbacks bound in Attached then change this character on every peer. Update runs the
 * ragdoll lifecycle: the launch force, the timed get-up, the pin weight and muscle spring ramp,
 * and snapping a drifted ragdoll back. It also copies ragdoll joint targets into the networked
 * state on the owner and back out of it on proxies. FixedUpdate handles ground checks, force-based
 * movement with speed caps, facing, animator triggers, pound gravity and the held object, and ends
 * with PostFixedUpdate applying the accumulated external forces. Start relies on the onlineIndex
 * that Attached copies from the attach token, and isInState reads the animator snapshot that
 * Update takes.
 */
using UnityEngine;
using System;
using System.Linq;
using Bolt;
using System.Collections.Generic;
using Chronos;
using RootMotion.Dynamics;
using RootMotion.FinalIK;
using com.ootii.Actors.BoneControllers;

/// <summary>
/// Bolt entity behaviour over the INetworkedGooberAdventureController state. Most Send*Event
/// methods broadcast to GlobalTargets.Everyone, and pickup requests go only to the server; the
/// matching Do* methods then apply the action to this character locally.
/// </summary>
public class NetworkedGooberAdventureController : Bolt.EntityBehaviour<INetworkedGooberAdventureController>, INetworkedGooberCallbacks {
	/// <summary>
	/// The PuppetMaster ragdoll. The first Update unparents its object, which is why OnDestroy
	/// destroys it on its own.
	/// </summary>
	[Header("----- Refs -----")]
	public PuppetMaster ragdoll;
	public CharacterModel model;
	/// <summary>
	/// Per-character copy of GameManagerBase.playerController, added in Start. SimulateOwner
	/// returns early until it exists.
	/// </summary>
	public ControllerLogicBase controller;
	/// <summary>
	/// Created in Start only for AI slots, and only when GameManagerBase supplies a behaviour tree.
	/// SimulateOwner writes its input variables and reads its outputs on every tick.
	/// </summary>
	public BehaviorDesigner.Runtime.BehaviorTree behaviourTree;

	public Animator anim;
	/// <summary>
	/// Trigger whose overlappingObjects list is the candidate set for pickups, car entry and punch
	/// or kick targets. Entries can be null and are skipped.
	/// </summary>
	public OverlappingTrigger actionVolume;
	/// <summary>
	/// Copied from the attach token in Attached. It indexes PlayerManager.players and
	/// GameManagerBase.characters and tags every outgoing event.
	/// </summary>
	public int onlineIndex;
	/// <summary>
	/// -1 means this character has no local input slot. Start finds it in
	/// PlayerManager.localToOnline (the last match wins), forces -1 on non-owners, and a -1 makes
	/// the controller a proxy.
	/// </summary>
	public int localIndex = -1;

	/// <summary>
	/// Input vector, kept in sync on every peer by the "movement" state callback. Update copies it
	/// into localDirection and direction, so the move target becomes position plus movement.
	/// </summary>
	public Vector3 movement;

	Rigidbody rb;

	/// <summary>
	/// The annotated field is the animator layer-0 state snapshot refreshed in Update. isInState
	/// compares its fullPathHash, so checks in FixedUpdate use the state from the latest Update.
	/// </summary>
	[Header("----- Animator -----")]
	AnimatorStateInfo info;

	/// <summary>
	/// Found in Start as the SubStateMonitor named "SwingWeapon". FixedUpdate reads it every step,
	/// so the animator controller needs that behaviour.
	/// </summary>
	public SubStateMonitor swingStateMonitor;

	/// <summary>
	/// The annotated field hasRagdoll gates both DoEnterRagdoll and RecoverFromRagdoll; when false,
	/// both return without doing anything.
	/// </summary>
	[Header("----- Ragdoll -----")]
	public bool hasRagdoll;
	/// <summary>
	/// Set by DoEnterRagdoll and cleared when Update finishes recovery. While it is set,
	/// SimulateOwner and FixedUpdate treat the character as immobilized and ragdoll poses are
	/// synced.
	/// </summary>
	public bool ragdolling = false;
	/// <summary>
	/// True from RecoverFromRagdoll until the pin weight reaches 1 and ragdollDisableDelay has run
	/// out.
	/// </summary>
	public bool ragdollRecovering = false;
	/// <summary>
	/// The previous Update's ragdolling value. Comparing the two lets Update apply the launch force
	/// exactly once, on the frame ragdolling turns on.
	/// </summary>
	public bool lastRagdolling = false;
	/// <summary>
	/// Accumulates game time while the character is limp. When it reaches ragdollingGetUpDelay it
	/// resets to 0 and RecoverFromRagdoll runs.
	/// </summary>
	public float ragdollingTime = 0;
	/// <summary>
	/// Minimum recovery time in seconds, reset to 2 by RecoverFromRagdoll. Recovery ends only when
	/// this reaches 0 and the pin weight is also 1.
	/// </summary>
	float ragdollDisableDelay = 2;
	/// <summary>
	/// Seconds spent limp before getting up. The countdown requires !dead, so a dead character
	/// stays limp until DoRespawn.
	/// </summary>
	public float ragdollingGetUpDelay;
	/// <summary>
	/// Pin weight added per second during recovery. DoEnterRagdoll sets the pin weight to 0, so at
	/// 0.1 it takes 10 seconds to reach 1, longer than the 2 second minimum.
	/// </summary>
	public float pinWeightRecoverSpeed = 0.1f;
	/// <summary>
	/// Muscle spring added per second during recovery. It starts from the 5 set on entry and is
	/// clamped to 0..50.
	/// </summary>
	public float muscleSpringRecoverSpeed = 1f;

	/// <summary>
	/// Body rigidbody velocity sampled each Update. It is added to the launch force so the ragdoll
	/// keeps the body's momentum.
	/// </summary>
	public Vector3 lastVelocity;
	/// <summary>
	/// Force handed to DoEnterRagdoll. It is applied to the root muscle as a velocity change on the
	/// first Update after ragdolling turns on.
	/// </summary>
	public Vector3 additionalForceOnRagdoll;
	
	/// <summary>
	/// Enables DoSpinCheck. When it is on, Start primes the sample countdown.
	/// </summary>
	public bool doSpinRagdoll = false;
	/// <summary>
	/// Countdown in seconds to the next forward-vector sample in DoSpinCheck.
	/// </summary>
	float _delayBetweenSpinTest = 0;
	/// <summary>
	/// Per-axis bounds for the random velocity used when spinning knocks the character over.
	/// </summary>
	public Vector3 spinVelMin, spinVelMax;
	public float delayBetweenSpinTest = 0.1f;
	/// <summary>
	/// Recent forward vectors, trimmed to the newest 60. Consecutive angles are summed to detect
	/// spinning.
	/// </summary>
	public List<Vector3> spinAngle = new List<Vector3>();

	public bool enableRagdollWhenPastThreshold = false;
	public Vector3 ragdollVelocityThreshold;

	/// <summary>
	/// Invoked with onlineIndex whenever DoEnterRagdoll actually enters the ragdoll.
	/// </summary>
	public Action<int> onRagdoll;

	/// <summary>
	/// The annotated field dead is set by DoDie and cleared by DoRespawn. It blocks Die, Punch and
	/// Punched, stops the get-up timer and drives the dissolve in FixedUpdate.
	/// </summary>
	[Header("----- Dissolve -----")]
	public bool dead = false;
	/// <summary>
	/// Accumulates fixed time while dead. The dissolve amount is Clamp01((dissolveTime -
	/// dissolveStartTime) * dissolveSpeed); for example, with a start of 1 and a speed of 0.5, it
	/// is 0.5 at 2 s and full at 3 s.
	/// </summary>
	public float dissolveTime;
	public float dissolveSpeed;
	public float dissolveStartTime;


	/// <summary>
	/// The annotated field grounded is recomputed by IsGrounded in each FixedUpdate that is not
	/// immobilized. A false-to-true change counts as a landing.
	/// </summary>
	[Header("----- Movement -----")]
	public bool grounded = false;
	public bool lastGrounded = false;
	/// <summary>
	/// Same as localDirection. A zero vector means there is no input, which switches facing to the
	/// override branch.
	/// </summary>
	public Vector3 direction;
	/// <summary>
	/// World-space move target, position + direction. MoveTo pushes toward it ignoring height.
	/// </summary>
	public Vector3 moveDirection;
	/// <summary>
	/// Horizontal distance to moveDirection measured by MoveTo. It is snapped to 0 below 0.0001
	/// before the owner syncs it to the state.
	/// </summary>
	public float DistanceToTarget;
	/// <summary>
	/// Horizontal velocity captured in ManageSpeed. Update shows feet dust when its squared length
	/// exceeds 0.5, which is about 0.71 units per second.
	/// </summary>
	public Vector3 currentSpeed;


	/// <summary>
	/// Ground and air pairs; Update copies the pair matching grounded into curAccel and curDecel
	/// each frame.
	/// </summary>
	public float accel;
	public float decel;
	public float airAccel;
	public float airDecel;
	public float curAccel;
	public float curDecel;
	/// <summary>
	/// Base speed cap for ManageSpeed. Throw, punch and swing states use 10% of it, and carrying a
	/// non-sword object uses holdingSlowAmount of it.
	/// </summary>
	public float maxSpeed;
	/// <summary>
	/// Slerp factor per second toward the input direction, scaled by the fixed step. For example,
	/// 10 at 0.02 closes 20% of the remaining angle each step.
	/// </summary>
	public float rotationSpeed;
	public float airRotationSpeed;

	/// <summary>
	/// Layers the IsGrounded rays can hit.
	/// </summary>
	public LayerMask groundRaycastLayers;
	/// <summary>
	/// Facing used only while grounded, with no input, when overrideFacingDirection is set and the
	/// vector is non-zero.
	/// </summary>
	public Vector3 facingDirectionOverride;
	public bool overrideFacingDirection = false;

	public Vector3 localDirection;
	
	/// <summary>
	/// Passed to Jump by DoJump. After vertical velocity is zeroed, it becomes a ForceMode.Force
	/// push.
	/// </summary>
	public Vector3 jumpStrength;
	/// <summary>
	/// Jump cooldown. Jump resets _jumpDelay to this value, Update counts it down, and the owner
	/// sends a jump event only once it is at or below 0.
	/// </summary>
	public float jumpDelay = 0.16f;
	private float _jumpDelay = 0.16f;
	/// <summary>
	/// Multiplier in Jump's force. With jumpStrength.y of 10, a 0.02 step and 100, the force is 20
	/// along y.
	/// </summary>
	public float jumpForceScale = 100f;

	/// <summary>
	/// Counts Updates while the animator's Swinging is 1. On the second one Swinging becomes 2.
	/// DoPunch and DoKick reset it.
	/// </summary>
	public int swingDelay = 0;

	/// <summary>
	/// Displacement accumulated by other code during a step. PostFixedUpdate applies it through
	/// MovePosition and clears it.
	/// </summary>
	public Vector3 externalForces;

	/// <summary>
	/// The annotated field punching is set by DoPunch. FixedUpdate turns it into the networked
	/// Punching or Swing trigger and clears it, except while a non-sword object is held with no
	/// weapon, when it stays set.
	/// </summary>
	[Header("----- Punching -----")]
	public bool punching = false;
	/// <summary>
	/// x scales the horizontal push away from this character and y is the upward push in Punch.
	/// Kicks use these values too.
	/// </summary>
	public Vector2 punchForce;
	/// <summary>
	/// When false, BounceOnPlayer returns before changing velocity. BounceOnPlayerOverride ignores
	/// it.
	/// </summary>
	public bool canBounceOnPlayer = true;

	/// <summary>
	/// Spawned at the head bone by CreatePunchVFX when a ragdoll is entered with VFX.
	/// </summary>
	public GameObject impactVFXPrefab;

	public Action onPunch;
	/// <summary>
	/// Receives (puncher, punchee) from PunchedEventCallback; onKicked does the same for kicks.
	/// </summary>
	public Action<int, int> onPunched;

	public bool kicking = false;
	public Vector2 kickForce;
	public Action onKick;
	public Action<int, int> onKicked;

	/// <summary>
	/// The annotated field canDoAction is cleared by DoPunch, DoKick and picking up a non-sword.
	/// Event_Punch, Reset_CanDoAction, DropObject and sword pickups restore it. While it is false,
	/// SimulateOwner stops before reading kick and punch input.
	/// </summary>
	[Header("----- Actions -----")]
	public bool canDoAction = true;

	public AnimationCurve kickMovementForce = new AnimationCurve();
	/// <summary>
	/// Forward speed forced on the rigidbody during the first 70% of each kick cycle.
	/// </summary>
	public float kickMovementScale = 1f;

	/// <summary>
	/// The annotated field is the held HoldableObject index, -1 for none. On the owner it is
	/// mirrored into state.holdingObject, which PositionHoldingObject and FixedUpdate read on every
	/// peer.
	/// </summary>
	[Header("----- Holding -----")]
	public int holdingObjectIndex = -1;

	/// <summary>
	/// The held object on this peer. DropObject uses it and the Pickup methods refuse to run while
	/// it is set.
	/// </summary>
	public GameObject holdingObject;
	/// <summary>
	/// Offset in player-local space, rotated by the player's current rotation and added to the
	/// right hand attach point for non-sword objects.
	/// </summary>
	public Vector3 holdingObjectOffset;
	/// <summary>
	/// This rotation and playerPickupRotation are captured at pickup so the object keeps its
	/// rotation relative to the player as the player turns.
	/// </summary>
	public Quaternion holdingObjectPickupRotation;
	public Quaternion playerPickupRotation;
	/// <summary>
	/// Fraction of maxSpeed allowed while carrying anything other than a sword.
	/// </summary>
	public float holdingSlowAmount = 0.8f;

	/// <summary>
	/// The annotated field stores the horizontal velocity of a MovingPlatform or Pushable under the
	/// character, written by IsGrounded on the owner, and zero for other ground.
	/// </summary>
	[Header("----- Moving Platforms -----")]
	public Vector3 movingObjSpeed;
	/// <summary>
	/// Scales the platform velocity added each step. For example, 1 at a 0.02 step adds 2% of the
	/// platform velocity as a velocity change.
	/// </summary>
	public float movingPlatformFriction;

	// Slope Handling
	public float slope = 0f;

	// Platform Handling

	public GameObject platform;

	public float slopeLimit;
	public float slideAmount;

	/// <summary>
	/// Set true by both bounce methods.
	/// </summary>
	public bool bouncing;
	public float bounceSpeed;

	/// <summary>
	/// The annotated field makes the first landing after spawn silent; it is then cleared for good.
	/// </summary>
	[Header("----- SFX -----")]
	public bool ignoreFirstLandSFX = true;
	public float footstepsVolume = 1f;

	//Inventory
	public  GameObject weapon;
	public GameObject weaponToAttach;
	public int weaponAttack;
	public bool swingingWeapon; 

	/// <summary>
	/// feetAttach parents the feet dust and rightHandAttach anchors non-sword held objects.
	/// </summary>
	[Header("----- Attach Points -----")]
	public Transform feetAttach;
	public Transform rightHandAttach;

	/// <summary>
	/// The annotated prefab is instantiated once in Start into feetDust, which Update toggles by
	/// speed and grounded state.
	/// </summary>
	[Header("----- VFX -----")]
	public GameObject feetDustPrefab;
	public GameObject feetDust;
	/// <summary>
	/// Emits 30 particles on landing and in BounceOnPlayerOverride when VFX are requested.
	/// </summary>
	public GameObject landVFX;

	/// <summary>
	/// The annotated flag pretendPlayer makes an AI slot read controller input as non-AI after the
	/// behaviour tree has run.
	/// </summary>
	[HideInInspector]
	public bool pretendPlayer = false;

	/// <summary>
	/// Makes the first Update detach the ragdoll from this hierarchy.
	/// </summary>
	bool firstUpdate = true;

	/// <summary>
	/// Copied into the state by the owner every Update.
	/// </summary>
	public bool mirrorThrow;
	
	/// <summary>
	/// Gates SendPoundEvent and the head IK override during the pound state.
	/// </summary>
	public bool canDoGroundpound = false;
	/// <summary>
	/// Fixed steps a dance waits at Dancing 1 before FixedUpdate moves it to 2. It resets to 2
	/// whenever Dancing is 0.
	/// </summary>
	int danceDelay = 2;

	/// <summary>
	/// Car currently occupied. On the owner, SimulateOwner parks the body at y 500 frozen; on
	/// proxies, Update freezes it.
	/// </summary>
	public GameObject driving;

	public GameObject spawnVfx;

	/// <summary>
	/// LateUpdate countdown set to 2 by DoRespawn. When it reaches 0 the PuppetMaster is switched
	/// back to Active for two or fewer players. -1 means idle.
	/// </summary>
	public int enablePuppetmasterNextFrame = -1;

	/// <summary>
	/// Decremented each Update; bounce sounds play only while it is at or below 0.
	/// </summary>
	public float bounceSFXTimer = 2f;

	/// <summary>
	/// Written to both rigidbody wrappers every FixedUpdate. When false, FixedUpdate applies 9.81 *
	/// gravityScale downward as acceleration instead.
	/// </summary>
	public bool useGravity = true;
	/// <summary>
	/// The owner sets it each FixedUpdate to 10 in Pound, to 0 or 5 in frontflip depending on
	/// GravityMultiplier, and to 5 otherwise. It only affects movement while useGravity is false.
	/// </summary>
	public float gravityScale = 1f;
	/// <summary>
	/// Compared with a squared distance, so 10 lets the ragdoll drift about 3.16 units before it is
	/// snapped back.
	/// </summary>
	public float teleportRagdollThreshold = 10f;

	/// <summary>
	/// Runs when Bolt attaches the entity. It reads onlineIndex from the attach token; the owner
	/// writes it into the state and takes control. It then registers the object under
	/// state.onlineIndex, binds transforms, animator and callbacks, and sets default animator
	/// speeds.
	/// </summary>
	public override void Attached() {
		// Get Bolt required variables here
		base.Attached();

		base.GetComponent<Timeline>().rigidbody.useGravity = useGravity;

		if (state.onlineIndex == -1) {
			Debug.LogError("Trying to create a NPCC with an invalid (-1) online index " + name);
		}
		// The attach token must be a CharacterCustomization; the explicit cast throws for any
		// other token type.
		CharacterCustomization characterCustomizationCaching = ((CharacterCustomization)entity.attachToken);
		onlineIndex = characterCustomizationCaching.onlineIndex;
		DLog.Log("Token: " + characterCustomizationCaching.onlineIndex);

		if (entity.isOwner) {
			state.onlineIndex = characterCustomizationCaching.onlineIndex;
			entity.TakeControl();
		}

		// Indexed by state.onlineIndex, which on proxies is the replicated value rather than the
		// token's.
		GameManagerBase.instance.characters[state.onlineIndex] = gameObject;

		rb = GetComponent<Rigidbody>();
		anim = GetComponent<Animator>();

		state.SetTransforms(state.transform, transform);
		// The ragdoll has its own transform binding because it is detached from this object after
		// the first Update.
		state.SetTransforms(state.PuppetmasterTransform, ragdoll.transform);
		
		
		// Every peer keeps the local movement field equal to the networked one, so movement
		// simulation runs everywhere.
		state.AddCallback("movement", () => {
			movement = state.movement;
		});
		state.AddCallback("velocity", VelocityChanged);
		state.SetAnimator(anim);
		state.AddCallback("ragdollRootPosition", RagdollRootPositionChanged);
		state.AddCallback("expressionFace", ChangedExpression);
		// These state triggers fire on all peers and only set animator triggers; the owner fires
		// them from FixedUpdate.
		state.OnPunching += PunchingTrigger;
		state.OnKicking += KickingTrigger;
		state.OnSwing += SwingTrigger;
		state.OnFrontflip += FlipTrigger;

		state.GetUpSpeed = 2;
		state.ThrowSpeed = 2;
		state.SwingAnim = 3;

		if (entity.isOwner) {
			state.holdingObject = -1;
		}
		

		if (entity.isOwner) {
			// Only the owner announces its player data, once per attach.
			InitializePlayerDataUnready req = InitializePlayerDataUnready.Create();
			req.onlineIndex = onlineIndex;
			req.Send();
		}

		if(spawnVfx != null) {
			Instantiate(spawnVfx, transform.position, transform.rotation);
		}

		// With more than two players the ragdoll starts kinematic. DoEnterRagdoll switches it to
		// Active, and recovery returns it to kinematic.
		if(PlayerManager.instance.totalPlayers > 2) {
			ragdoll.mode = PuppetMaster.Mode.Kinematic;
		}
	}
	
	/// <summary>
	/// Sets Dancing to 1. FixedUpdate advances it to 2 after danceDelay fixed steps.
	/// </summary>
	public void StartDancing(){
		anim.SetInteger ("Dancing" , 1);
		anim.SetInteger ("DanceAnim" , 0);
	}

	public void StopDancing(){
		anim.SetInteger ("Dancing" , 0);
	}
	
	/// <summary>
	/// State callback for expressionFace. Proxies apply the face the owner picked in Update.
	/// </summary>
	public void ChangedExpression() {
		model.ChangeExpression(state.expressionFace);
	}

	void PunchingTrigger() {
		anim.SetTrigger("Punching");
	}
	
	void KickingTrigger() {
		anim.SetTrigger("Kicking");
	}

	void FlipTrigger(){
		anim.SetTrigger("Frontflip");
	}

	/// <summary>
	/// While ragdolling, copies the networked ragdoll velocity onto the root muscle's rigidbody.
	/// </summary>
	public void RagdollVelocityChanged() {
		if(ragdolling) {
			ragdoll.muscles[0].joint.GetComponent<Rigidbody>().velocity = state.ragdollVelocity;
		}
	}
	
	/// <summary>
	/// Moves the root muscle halfway toward the networked root position on each change. For
	/// example, local x 0 and networked x 2 gives 1, so the gap halves every update instead of
	/// jumping.
	/// </summary>
	public void RagdollRootPositionChanged() {
		if(ragdolling) {
			ragdoll.muscles[0].joint.GetComponent<Rigidbody>().MovePosition(Vector3.Lerp(ragdoll.muscles[0].joint.transform.position, state.ragdollRootPosition, 0.5f));
		}
	}
	
	/// <summary>
	/// Muscle 0 is the ragdoll root here; the chest handlers below use muscle 7, and the chest
	/// position is applied in local space.
	/// </summary>
	public void RagdollRootRotationChanged() {
		if(ragdolling) {
			ragdoll.muscles[0].joint.transform.rotation = state.ragdollRootRotation;
		}
	}
	
	public void RagdollChestPositionChanged() {
		if(ragdolling) {
			ragdoll.muscles[7].joint.transform.localPosition = state.ragdollChestPosition;
		}
	}

	public void RagdollChestRotationChanged() {
		if(ragdolling) {
			ragdoll.muscles[7].joint.transform.rotation = state.ragdollChestRotation;
		}
	}

	public void VelocityChanged() {
	}

	/// <summary>
	/// Plays the swing and sets ThrowSpeed by the held sword's weapon type. Other types and
	/// non-sword objects leave it unchanged.
	/// </summary>
	public void SwingTrigger() {
		anim.SetTrigger("Swing");
		if(holdingObject != null) {
			if(holdingObject.GetComponent<HoldableSword>() != null) {
				switch(holdingObject.GetComponent<HoldableSword>().type) {
					case WeaponType.HAMMER:
						state.ThrowSpeed = 1;
						break;
					case WeaponType.MASTER_SWORD:
						state.ThrowSpeed = 1.5f;
						break;
					case WeaponType.WOODEN_SWORD:
						state.ThrowSpeed = 1.4f;
						break;
					default:
						break;
				}
			}
		}
	}
	
	public int GetOnlineIndex() {
		return onlineIndex;
	}

	/// <summary>
	/// Builds the per-character pieces after attachment. It resolves the local input slot, applies
	/// color and costume, clones the controller, adds a behaviour tree for AI, attaches feet dust
	/// and finds the swing monitor, then registers this object as the player.
	/// </summary>
	public void Start() {
		for(int i = 0; i < PlayerManager.instance.localToOnline.Count; i++) {
			if(PlayerManager.instance.localToOnline[i] == onlineIndex) {
				localIndex = i;
			}
		}

		model = GetComponent<CharacterModel>();
		model.characterColor = PlayerManager.instance.colors[PlayerManager.instance.players[onlineIndex].PlayerColorIndex].color;

		model.costumeToLoad[0] = PlayerManager.instance.players[onlineIndex].playerCostume[0];
		model.costumeToLoad[1] = PlayerManager.instance.players[onlineIndex].playerCostume[1];
		model.costumeToLoad[2] = PlayerManager.instance.players[onlineIndex].playerCostume[2];

		model.Initialize(onlineIndex);

		if(!entity.isOwner) {
			localIndex = -1;
		}
		
		// Adds a component of the prototype's runtime type so subclasses are preserved, then Copy
		// moves its settings across.
		controller = gameObject.AddComponent(GameManagerBase.instance.playerController.GetType()) as ControllerLogicBase;
		controller.Copy(GameManagerBase.instance.playerController);
		controller.Setup(localIndex);

		if(PlayerManager.instance.players[onlineIndex].isAI) {
			if(GameManagerBase.instance.behaviourTree != null) {
				var logic = gameObject.AddComponent<BehaviorDesigner.Runtime.BehaviorTree>();
				behaviourTree = logic;
				// Auto-start is off and EnableBehavior is called explicitly once ExternalBehavior
				// is assigned.
				logic.StartWhenEnabled = false;
				logic.RestartWhenComplete = true;
				logic.ExternalBehavior = (BehaviorDesigner.Runtime.ExternalBehavior)GameManagerBase.instance.behaviourTree;
				logic.EnableBehavior();
			}
		}

		// Non-owners, and owners with no local slot, get a proxy controller.
		if(localIndex == -1) {
			controller.isProxy = true;
		}
		
		if(feetDustPrefab != null) {
			feetDust = Instantiate(feetDustPrefab) as GameObject;
		}
		if(feetDust != null) {
			feetDust.transform.parent = feetAttach.transform;
			feetDust.transform.localPosition = new Vector3(0, 0.3f, -0.5f);
		}

		// Takes the first SubStateMonitor whose stateName is "SwingWeapon".
		SubStateMonitor[] subStates =  anim.GetBehaviours<SubStateMonitor>();

		for(int i = 0; i < subStates.Length; i++) {
			if(subStates[i].stateName == "SwingWeapon") {
				swingStateMonitor = subStates[i];
				break;
			}
		}

		anim.SetInteger("SwingAnim", 3);

		if(doSpinRagdoll) {
			_delayBetweenSpinTest = delayBetweenSpinTest;
		}

		//Set player object
		PlayerManager.instance.players[onlineIndex].player = gameObject;
		GameManagerBase.instance.SetupPlayer(onlineIndex);
	}
	
	/// <summary>
	/// Moves every muscle joint onto IgnoreEverything, or back onto CharacterRagdoll when ignore is
	/// false.
	/// </summary>
	public void SetRagdollIgnore(bool ignore = true) {
		for(int i = 0; i < ragdoll.muscles.Length; i++) {
			if(ignore) {
				ragdoll.muscles[i].joint.gameObject.layer = LayerMask.NameToLayer("IgnoreEverything");
			} else {
				ragdoll.muscles[i].joint.gameObject.layer = LayerMask.NameToLayer("CharacterRagdoll");
			}
		}
	}

	/// <summary>
	/// Bolt owner tick. It does nothing without a controller or while immobilized. In a car it only
	/// watches for the kick that exits. Otherwise it gathers input (AI first), sends movement,
	/// handles jump or pound and pickup or drop, and then kick and punch only while canDoAction is
	/// set.
	/// </summary>
	public override void SimulateOwner() {
		base.SimulateOwner();
		
		
		if(controller == null) {
			return;
		}

		if(Immobilized()) {
			return;
		}

		if(driving != null) {
			// While driving, the body is parked at y 500, frozen, and the ragdoll is disabled and
			// moved off the physics layers. The car handles movement.
			transform.position = new Vector3(transform.position.x, 500, transform.position.z);
			rb.constraints = RigidbodyConstraints.FreezeAll;
			
			ragdoll.mode = PuppetMaster.Mode.Disabled;
			SetRagdollIgnore();
				if(controller.GetKick()) {
		
					driving.GetComponent<GooberCarController>().GetOut(onlineIndex);
					// Leaving the car restores rotation-only constraints and an Active ragdoll.
					rb.constraints = RigidbodyConstraints.FreezeRotationX  | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
			
					ragdoll.mode = PuppetMaster.Mode.Active;
					driving = null;
				}
			
		} else {

		rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
			
		SetRagdollIgnore(false);
		
		// Becomes true for AI slots, which makes the controller read the values written below
		// instead of device input.
		bool ai = false;

		if(PlayerManager.instance.players[onlineIndex].isAI) {
			ai = true;
			if(behaviourTree != null) {
				// Inputs are reset to neutral each tick before RunAI evaluates, so the tree must
				// request an action again every tick.
				behaviourTree.SetVariableValue("difficulty", GameManagerBase.instance.GetAICurve(onlineIndex));
				behaviourTree.SetVariableValue("jump", false);
				behaviourTree.SetVariableValue("movement", Vector3.zero);
				behaviourTree.SetVariableValue("punch", false);
				behaviourTree.SetVariableValue("kick", false);
				behaviourTree.SetVariableValue("useItem", false);
				behaviourTree.SetVariableValue("pickupObject", false);
				behaviourTree.SetVariableValue("playerIndex", onlineIndex);

				GameManagerBase.instance.RunAI(gameObject);


				// Outputs are copied into the controller's input fields, which GetJump(ai) and the
				// other getters then return.
				controller._jump = ((bool)behaviourTree.GetVariable("jump").GetValue());
				controller._punch = ((bool)behaviourTree.GetVariable("punch").GetValue());
				controller._kick = ((bool)behaviourTree.GetVariable("kick").GetValue());
				controller._useItem = ((bool)behaviourTree.GetVariable("useItem").GetValue());
				controller._pickupObject = ((bool)behaviourTree.GetVariable("pickupObject").GetValue());
			} else {
				GameManagerBase.instance.RunAI(gameObject);
			}
		}

		// If we are local controlled, override the control scheme
		if(pretendPlayer) {
			ai = false;
		}

		state.movement = controller.GetMovement(ai);
		bool jump = controller.GetJump(ai);

		// Jump input means a jump when grounded and off cooldown. In the air it means a pound
		// unless the character is already in the pound state, and SendPoundEvent drops it when
		// canDoGroundpound is false.
		if(jump) {
			if(grounded) {
				if(_jumpDelay <= 0) {
					SendJumpEvent(onlineIndex);
				}
			} else {
				if(!isInState(poundState)) {
				SendPoundEvent(onlineIndex);}
			}
		}

		bool pickupObject = controller.GetPickupObject(ai);
		// Pickup is predicted locally first. The request carries the predicted holdingObjectIndex,
		// or -1 if nothing was found, so the server can confirm or override it. When already
		// holding something, the same input drops it.
		if(pickupObject) {
			if(state.holdingObject == -1) {
				DoPickup();
				SendPickupRequestEvent(onlineIndex, holdingObjectIndex);
			} else {
				SendDropEvent(onlineIndex);
			}
		}

		if(!canDoAction) {
			return;
		}

		
		bool kick = controller.GetKick(ai);
		// A kick near any car sends a GetInRequest to every car root found in the action volume
		// instead of a kick event. Cars are only looked for while not already driving.
		if(kick) {
			bool driveCar = false;
			if(driving == null) {
				for(int i = 0; i < actionVolume.overlappingObjects.Count; i++) {
					if(actionVolume.overlappingObjects[i] == null) {continue;}
					if(actionVolume.overlappingObjects[i].gameObject.transform.root.GetComponent<GooberCarController>() != null) {
						driveCar = true;
						actionVolume.overlappingObjects[i].gameObject.transform.root.GetComponent<GooberCarController>().GetInRequest(onlineIndex);
					}
				}
			}
			if(!driveCar) {
				SendKickEvent(onlineIndex);
			}
		}

		bool punch = controller.GetPunch(ai);
		if(punch) {
			SendPunchEvent(onlineIndex);
		}

		// Reached only when canDoAction was true; the early return above skips this call.
		controller.Reset();
		
		}
	}

	/// <summary>
	/// prediction is the object index picked locally, -1 for none. Only the server receives it.
	/// </summary>
	public void SendPickupRequestEvent(int onlineIndex, int prediction = -1) {
		DLog.Log("SendPickupRequestEvent player[" + onlineIndex + "] prediction[" + prediction + "]");
		PlayerPickupRequestEvent req = PlayerPickupRequestEvent.Create(GlobalTargets.OnlyServer);
		req.onlineIndex = onlineIndex;
		req.prediction = prediction;
		req.Send();
	}

	public void SendPickupEvent(int onlineIndex, int objectIndex) {
		DLog.Log("SendPickupEvent : " + onlineIndex + " : " + objectIndex);
		PlayerPickupEvent req = PlayerPickupEvent.Create(GlobalTargets.Everyone);
		req.onlineIndex = onlineIndex;
		req.objectIndex = objectIndex;
		req.Send();
	}	

	public void SendDropEvent(int onlineIndex) {
		PlayerDropEvent req = PlayerDropEvent.Create(GlobalTargets.Everyone);
		req.onlineIndex = onlineIndex;
		req.Send();
	}	

	public void DoDrop() {
		DropObject();
	}

	public void SendJumpEvent(int onlineIndex) {
		PlayerJumpEvent req = PlayerJumpEvent.Create(GlobalTargets.Everyone);
		req.onlineIndex = onlineIndex;
		req.Send();
	}

	/// <summary>
	/// Silently does nothing unless canDoGroundpound is set.
	/// </summary>
	public void SendPoundEvent(int onlineIndex) {
		if(!canDoGroundpound) {
			return;
		}
		PlayerPoundEvent req = PlayerPoundEvent.Create(GlobalTargets.Everyone);
		req.onlineIndex = onlineIndex;
		req.Send();
	}

	/// <summary>
	/// Ignored once dead. Otherwise it broadcasts the die event with no force, and DoDie does the
	/// work on each peer.
	/// </summary>
	public void Die() {
		if(dead) {
			return;
		}
		SendDieEvent(onlineIndex, new Vector3(0,0,0));
	}

	public void Die(Vector3 ragdollForce) {
		if(dead) {
			return;
		}
		SendDieEvent(onlineIndex, ragdollForce);
	}

	public void SendPunchEvent(int onlineIndex) {
		PlayerPunchEvent req = PlayerPunchEvent.Create(GlobalTargets.Everyone);
		req.onlineIndex = onlineIndex;
		req.Send();
	}

	public void SendKickEvent(int onlineIndex) {
		PlayerKickEvent req = PlayerKickEvent.Create(GlobalTargets.Everyone);
		req.onlineIndex = onlineIndex;
		req.Send();
	}

	/// <summary>
	/// force defaults to zero. showVFX decides whether DoEnterRagdoll spawns the impact effect.
	/// </summary>
	public void SendRagdollEvent(int onlineIndex, Vector3 force = default(UnityEngine.Vector3), bool showVFX = true) {
		PlayerRagdollEvent req = PlayerRagdollEvent.Create(GlobalTargets.Everyone);
		req.onlineIndex = onlineIndex;
		req.force = force;
		req.vfx = showVFX;
		req.Send();
	}

	/// <summary>
	/// Flags a punch for FixedUpdate to turn into a networked trigger and blocks further actions
	/// until Event_Punch or Reset_CanDoAction. A second call before then does nothing.
	/// </summary>
	public void DoPunch() {
		if(canDoAction && !punching) {
			if(onPunch != null)
				onPunch();
			punching = true;
			canDoAction = false;
			swingDelay = 0;
		}
	}
	
	/// <summary>
	/// Same flow as DoPunch for kicks. FixedUpdate fires the Kicking trigger and clears the flag.
	/// </summary>
	public void DoKick() {
		if(canDoAction && !kicking) {
			if(onKick != null)
				onKick();
			kicking = true;
			canDoAction = false;
			swingDelay = 0;
		}
	}

	/// <summary>
	/// Ignored while immobilized or while actions are blocked. With no prediction it searches
	/// nearby objects; otherwise it tries the predicted index first.
	/// </summary>
	public void DoPickup(int prediction = -1) {
		if(Immobilized()) {
			return;
		}
		if(canDoAction) {
			if(prediction == -1) {
				PickupObject();
			} else {
				PickupObject(prediction);
			}
		}
	}

	/// <summary>
	/// Reconciles with the server's choice. If nothing is held it picks up the given index; if a
	/// different object is held it drops that one first; if it is the same object nothing changes.
	/// </summary>
	public void DoPickupServerResponse(int objectIndex) {
		if(state.holdingObject == -1) {
			PickupObjectFromIndex(objectIndex);
		} else if (state.holdingObject != objectIndex) {
			DropObject();
			PickupObjectFromIndex(objectIndex);
		}
	}

	/// <summary>
	/// Returns the held object to physics: collider and collisions on, non-kinematic, no holder.
	/// Swords also get collisions with this body and ragdoll restored. All holding indices are
	/// cleared and actions re-enabled.
	/// </summary>
	public void DropObject() {
		if(state.holdingObject == -1 && holdingObject == null) {
			return;
		}
		if(holdingObject == null) {
			return;
		}
		holdingObject.GetComponent<Collider>().enabled = true;
		holdingObject.GetComponent<Rigidbody>().isKinematic = false;
		holdingObject.GetComponent<HoldableObject>().holder = null;

		holdingObject.GetComponent<Rigidbody>().detectCollisions = true;

		if(holdingObject.GetComponent<HoldableObject>() != null) {
			holdingObject.GetComponent<HoldableObject>().DropObject();
		}

		if(holdingObject.GetComponent<HoldableSword>() != null) {
			holdingObject.GetComponent<Rigidbody>().detectCollisions = true;
			List<Collider> cols = holdingObject.GetComponentsInChildren<Collider>().ToList();
			for(int i = 0; i < cols.Count; i++) {
				IgnoreCollisions(cols[i], false);
			}
		}

		holdingObject = null;
		canDoAction = true;

		if(entity.isOwner) {
			state.holdingObject = -1;
		}
		holdingObjectIndex = -1;
	}

	/// <summary>
	/// Prefers the predicted object when it exists, is tagged Holdable, has no holder and is
	/// holdable. Otherwise it falls back to the nearest free Holdable in the action volume within 2
	/// units.
	/// </summary>
	public void PickupObject(int prediction) {
		if(holdingObject != null) {
			return;
		}

		if(ragdolling) {
			return;
		}

		int closestIndex = -1;
		float closestDist = Mathf.Infinity;
		float holdRange = 2; 
		HoldableObject ho;

		DLog.Log("PickupObject::1");

		bool hasPrediction = false;
		if(prediction != -1) {
			ho = HoldableObject.GetObjectByID(prediction);
			if(ho != null && ho.CompareTag("Holdable") && ho.holder == null && ho.holdable) {
				hasPrediction = true;
			}
		}

		if(hasPrediction) {
			holdingObject = HoldableObject.GetObjectByID(prediction).gameObject;
			holdingObjectIndex = prediction;
			if(entity.isOwner) state.holdingObject = (holdingObjectIndex);
			

			holdingObjectPickupRotation = holdingObject.transform.rotation;
			playerPickupRotation = transform.rotation;
			PositionHoldingObject();
			holdingObject.GetComponent<Collider>().enabled = false;
			holdingObject.GetComponent<Rigidbody>().isKinematic = true;
			holdingObject.GetComponent<HoldableObject>().holder = gameObject;
			holdingObject.GetComponent<Rigidbody>().detectCollisions = false;


			if(holdingObject.GetComponent<HoldableObject>() != null) {
				holdingObject.GetComponent<HoldableObject>().PickupObject();
			}

			// Swords keep colliding with the world but ignore this character's colliders and still
			// allow attacks. Any other held object blocks actions until it is dropped.
			if(holdingObject.GetComponent<HoldableSword>() != null) {
				canDoAction = true;
				holdingObject.GetComponent<Rigidbody>().detectCollisions = true;
				List<Collider> cols = holdingObject.GetComponentsInChildren<Collider>().ToList();
				for(int i = 0; i < cols.Count; i++) {
					IgnoreCollisions(cols[i], true);
				}
			} else {
				canDoAction = false;
			}

			AudioManager.instance.PlayLift(ragdoll.transform.GetChild(0));

			return;
		}
		
		// Fallback search, using a fixed 2-unit range with no sword offset.
		for(int i = 0; i < actionVolume.overlappingObjects.Count; i++){
			if(actionVolume.overlappingObjects[i] != null) {
				if(actionVolume.overlappingObjects[i].CompareTag("Holdable")) {
					//if item is holdable or holdablesword
					

					float dist = Vector3.Distance(gameObject.transform.position, actionVolume.overlappingObjects[i].transform.position);
					HoldableObject hto = actionVolume.overlappingObjects[i].GetComponent<HoldableObject>();
					
					if(hto != null) {
							if(dist < closestDist && dist < holdRange && actionVolume.overlappingObjects[i].GetComponent<HoldableObject>().holder == null && actionVolume.overlappingObjects[i].GetComponent<HoldableObject>().holdable){
								closestIndex = i;
								closestDist = Vector3.Distance(gameObject.transform.position, actionVolume.overlappingObjects[i].transform.position);
							}
						
					}
				}
					
			}
		}

		if(closestIndex != -1) {
			holdingObject = actionVolume.overlappingObjects[closestIndex];
			holdingObjectIndex = holdingObject.GetComponent<HoldableObject>().index;
			if(entity.isOwner) state.holdingObject = (holdingObjectIndex);
			

			holdingObjectPickupRotation = holdingObject.transform.rotation;
			playerPickupRotation = transform.rotation;
			PositionHoldingObject();
			holdingObject.GetComponent<Collider>().enabled = false;
			holdingObject.GetComponent<Rigidbody>().isKinematic = true;
			holdingObject.GetComponent<HoldableObject>().holder = gameObject;
			holdingObject.GetComponent<Rigidbody>().detectCollisions = false;


			if(holdingObject.GetComponent<HoldableObject>() != null) {
				holdingObject.GetComponent<HoldableObject>().PickupObject();
			}

			if(holdingObject.GetComponent<HoldableSword>() != null) {
				canDoAction = true;
				holdingObject.GetComponent<Rigidbody>().detectCollisions = true;
				List<Collider> cols = holdingObject.GetComponentsInChildren<Collider>().ToList();
				for(int i = 0; i < cols.Count; i++) {
					IgnoreCollisions(cols[i], true);
				}
			} else {
				canDoAction = false;
			}

			AudioManager.instance.PlayLift(ragdoll.transform.GetChild(0));
		}
	}

	/// <summary>
	/// Picks the nearest free, holdable Holdable in the action volume within range, then attaches
	/// it as in the predicted path.
	/// </summary>
	public void PickupObject() {
		if(holdingObject != null) {
			return;
		}

		if(ragdolling) {
			return;
		}
		
		int closest = -1;
		float closestDist = Mathf.Infinity;
		float holdRange = 2; 
		
		if(actionVolume.overlappingObjects.Count > 0) {
			for(int i = 0; i < actionVolume.overlappingObjects.Count; i++){
				if(actionVolume.overlappingObjects[i] != null) {
					if(actionVolume.overlappingObjects[i].CompareTag("Holdable")) {
						//if item is holdable or holdablesword
						

						float dist = Vector3.Distance(gameObject.transform.position, actionVolume.overlappingObjects[i].transform.position);
						HoldableObject hto = actionVolume.overlappingObjects[i].GetComponent<HoldableObject>();
						
						if(hto != null) {
								if(hto.GetComponent<HoldableSword>() != null) {
									// holdRange is not reset between candidates, so each sword
									// seen adds its holdOffset for every later candidate. For
									// example, two swords with offset 0.5 lead to the second being
									// tested against 3.
									holdRange += hto.GetComponent<HoldableSword>().holdOffset;
								}
								if(dist < closestDist && dist < holdRange && actionVolume.overlappingObjects[i].GetComponent<HoldableObject>().holder == null && actionVolume.overlappingObjects[i].GetComponent<HoldableObject>().holdable){
									closest = i;
									closestDist = Vector3.Distance(gameObject.transform.position, actionVolume.overlappingObjects[i].transform.position);
								}
						}
					}
						
				}
			}
		}

		if(closest != -1) {
			holdingObject = actionVolume.overlappingObjects[closest];
			holdingObjectIndex = holdingObject.GetComponent<HoldableObject>().index;
			if(entity.isOwner) state.holdingObject = (holdingObjectIndex);


			holdingObjectPickupRotation = holdingObject.transform.rotation;
			playerPickupRotation = transform.rotation;
			PositionHoldingObject();
			holdingObject.GetComponent<Collider>().enabled = false;
			holdingObject.GetComponent<Rigidbody>().isKinematic = true;
			holdingObject.GetComponent<HoldableObject>().holder = gameObject;
			holdingObject.GetComponent<Rigidbody>().detectCollisions = false;


			if(holdingObject.GetComponent<HoldableObject>() != null) {
				holdingObject.GetComponent<HoldableObject>().PickupObject();
			}

			
			if(holdingObject.GetComponent<HoldableSword>() != null) {
				canDoAction = true;
				holdingObject.GetComponent<Rigidbody>().detectCollisions = true;
				List<Collider> cols = holdingObject.GetComponentsInChildren<Collider>().ToList();
				for(int i = 0; i < cols.Count; i++) {
					IgnoreCollisions(cols[i], true);
				}
			} else {
				canDoAction = false;
			}

			AudioManager.instance.PlayLift(ragdoll.transform.GetChild(0));
		}
	}
	
	/// <summary>
	/// Attaches the object with the given ID without checking distance, holder or ragdoll state.
	/// The server response path uses it.
	/// </summary>
	public void PickupObjectFromIndex(int index) {
		holdingObject = HoldableObject.GetObjectByID(index).gameObject;
		if(holdingObject == null) {
			Debug.LogError("Couldn't find holdingObject in HoldableObject list...?");
		}
		holdingObjectIndex = holdingObject.GetComponent<HoldableObject>().index;
		if(entity.isOwner) state.holdingObject = (holdingObjectIndex);
		

		holdingObjectPickupRotation = holdingObject.transform.rotation;
		playerPickupRotation = transform.rotation;
		PositionHoldingObject();
		holdingObject.GetComponent<Collider>().enabled = false;
		holdingObject.GetComponent<Rigidbody>().isKinematic = true;
		holdingObject.GetComponent<HoldableObject>().holder = gameObject;
		holdingObject.GetComponent<Rigidbody>().detectCollisions = false;


		if(holdingObject.GetComponent<HoldableObject>() != null) {
			holdingObject.GetComponent<HoldableObject>().PickupObject();
		}

		if(holdingObject.GetComponent<HoldableSword>() != null) {
			canDoAction = true;
			holdingObject.GetComponent<Rigidbody>().detectCollisions = true;
			List<Collider> cols = holdingObject.GetComponentsInChildren<Collider>().ToList();
			for(int i = 0; i < cols.Count; i++) {
				IgnoreCollisions(cols[i], true);
			}
		} else {
			canDoAction = false;
		}

		AudioManager.instance.PlayLift(ragdoll.transform.GetChild(0));
	}

	public void SendDieEvent(int onlineIndex, Vector3 ragdollForce = default(UnityEngine.Vector3)) {
		PlayerDieEvent req = PlayerDieEvent.Create(GlobalTargets.Everyone);
		req.onlineIndex = onlineIndex;
		req.ragdollForce = ragdollForce;
		req.Send();
	}

	/// <summary>
	/// Runs once per life: it marks this player dead in PlayerManager, drops anything held and
	/// enters the ragdoll with VFX. deathType does not affect the result.
	/// </summary>
	public void DoDie(int deathType, Vector3 ragdollForce = default(UnityEngine.Vector3)) {
		if(dead) {
			return;
		}
		dead = true;
		PlayerManager.instance.players[onlineIndex].isDead = true;
		DropObject();
		DoEnterRagdoll(ragdollForce, true);
	}

	/// <summary>
	/// Switches the PuppetMaster to Active and goes fully limp: pin weight 0, muscle weight 0.1,
	/// spring 5, internal collisions on. The force is stored for Update to apply, and head IK is
	/// cut so the head does not twist.
	/// </summary>
	public void DoEnterRagdoll(Vector3 ragdollForce = default(UnityEngine.Vector3), bool showVFX = true) {
		if(ragdolling) {
			return;
		}

		if(!hasRagdoll) {
			return;
		}

		ragdoll.mode = PuppetMaster.Mode.Active;

		DropObject();
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		ragdolling = true;
		ragdoll.pinWeight = 0f;
		ragdoll.muscleWeight = 0.1f;
		ragdoll.muscleSpring = 5f;
		ragdoll.internalCollisions = true;

		additionalForceOnRagdoll = ragdollForce;
		// 0 out head look target to prevent bavaly twisting in place weirdly
		SetHeadIK(0);
		
		if(showVFX) {
			CreatePunchVFX();
		}
		if(onRagdoll != null)
			onRagdoll(onlineIndex);
		DLog.Log("Entering Ragdoll: onlineIndex: " + onlineIndex + " | ragdollForce: " + ragdollForce.ToString());
	}

	/// <summary>
	/// Starts getting up. It pulls the animation root to the ragdoll root, restores full muscle
	/// weight, and picks the get-up direction. Update then ramps the pin weight and spring until
	/// the ragdoll can be released.
	/// </summary>
	public void RecoverFromRagdoll() {
		if(!hasRagdoll) {
			return;
		}
		
		ragdoll.targetRoot.position = ragdoll.muscles[0].transform.position;
		ragdoll.muscleWeight = 1f;
		ragdoll.internalCollisions = false;
		ragdollRecovering = true;

		// The sign of the dot between world up and the root's forward picks the direction: a
		// forward pointing up gives 1, pointing down gives -1.
		float ldp = Vector3.Dot(Vector3.up, ragdoll.muscles[0].transform.forward) < 0 ? -1 : 1;
		ragdollDisableDelay = 2;

		// GetUp 1 lasts only one Update before being advanced to 2.
		anim.SetInteger("GetUpDir", (int)ldp);
		anim.SetInteger("GetUp", 1);
	}

	/// <summary>
	/// Owner side: copies joint target position, rotation and velocity of the first 15 muscles into
	/// the networked array. Both ragdoll and state need at least 15 entries.
	/// </summary>
	public void SetRagdollParts() {
		for(int i = 0; i < 15; i++) {
			state.ragdoll[i].position = ragdoll.muscles[i].joint.targetPosition;
			state.ragdoll[i].rotation = ragdoll.muscles[i].joint.targetRotation;
			state.ragdoll[i].velocity = ragdoll.muscles[i].joint.targetVelocity;
			
		
		}
	}

	/// <summary>
	/// Proxy side: applies the owner's 15 joint targets to the local ragdoll.
	/// </summary>
	public void GetRagdollParts() {
		if(ragdoll == null) {
			return;
		}
		for(int i = 0; i < 15; i++) {
			ragdoll.muscles[i].joint.targetPosition = state.ragdoll[i].position;
			ragdoll.muscles[i].joint.targetRotation = state.ragdoll[i].rotation;
			ragdoll.muscles[i].joint.targetVelocity = state.ragdoll[i].velocity;
		
		}
	}

	/// <summary>
	/// Moves the ragdoll root onto this transform and lets PuppetMaster realign the other muscles.
	/// </summary>
	public void FixRagdoll() {
			ragdoll.muscles[0].joint.transform.position = transform.position;

		ragdoll.FixMusclePositions();
	}

	/// <summary>
	/// Per-frame work: ragdoll detach and drift snap, driving constraints on proxies, owner state
	/// sync, ragdoll launch and recovery, feet dust, the animator snapshot, swing progression and
	/// body collider mode.
	/// </summary>
	public void Update() {
		if(firstUpdate) {
			firstUpdate = false;
			ragdoll.transform.parent = null;
		}


		#region Respawning!
		if(!ragdolling) {
			
			// Only while not ragdolling; a limp ragdoll is allowed to move away from the body.
			if((transform.position - ragdoll.muscles[0].joint.transform.position).sqrMagnitude > teleportRagdollThreshold) {
				DLog.Log("Teleporting ragdoll because it's too far away");
				FixRagdoll();
			}
		}	
		#endregion


		// Proxies mirror the driving freeze here, because only the owner runs SimulateOwner.
		if(!entity.isOwner) {
			if(driving != null) {
				rb.constraints = RigidbodyConstraints.FreezeAll;
			SetRagdollIgnore(true);
			} else {
				rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
			SetRagdollIgnore(false);
			}
		}
		if(entity.isOwner) {
			state.mirrorThrow = mirrorThrow;
			if(model.changeExpression) {
				int maxRange = 9;
				// Random.Range with ints excludes the upper bound, so faces are 0 to 8.
				int face = UnityEngine.Random.Range(0, maxRange);
				state.expressionFace = face;
				model.ChangeExpression(face);
			}
			if(ragdolling) {
				SetRagdollParts();
				state.ragdollRootPosition = ragdoll.muscles[0].joint.GetComponent<Rigidbody>().position;
			}
		} else {
			if(ragdolling) {
				GetRagdollParts();
			}
		}

		// Chronos timeline time, so slowed or paused clocks also slow the ragdoll timers.
		float deltaTime = GetComponent<Timeline>().deltaTime;

		

		bounceSFXTimer -= deltaTime;

		#region Ragdoll
		lastVelocity = GetComponent<Rigidbody>().velocity;

		if(!lastRagdolling && ragdolling) {
			// One-shot launch: the stored force plus the body's last velocity, applied as a
			// velocity change to the root muscle.
			ragdoll.muscles[0].joint.GetComponent<Timeline>().rigidbody.AddForce(additionalForceOnRagdoll + lastVelocity, ForceMode.VelocityChange);
		}

		lastRagdolling = ragdolling;
		if(anim.GetInteger("GetUp") == 1) {
			anim.SetInteger("GetUp", 2);
		}

		// Death skips the get-up countdown.
		if(!dead && ragdolling && !ragdollRecovering) {
			ragdollingTime = ragdollingTime + deltaTime;
			if(ragdollingTime >= ragdollingGetUpDelay) {
				ragdollingTime = 0;
				RecoverFromRagdoll();
			}
		}
		if(ragdollRecovering) {
			ragdoll.pinWeight = ragdoll.pinWeight + (deltaTime * pinWeightRecoverSpeed);
			ragdoll.pinWeight = Mathf.Clamp01(ragdoll.pinWeight);
			ragdoll.muscleSpring = ragdoll.muscleSpring + (deltaTime * muscleSpringRecoverSpeed);
			ragdoll.muscleSpring = Mathf.Clamp(ragdoll.muscleSpring, 0, 50);
			ragdollDisableDelay = ragdollDisableDelay - deltaTime;
			if(ragdoll.pinWeight >= 1 && ragdollDisableDelay <= 0) {
				ragdollRecovering = false;
				ragdolling = false;
				
				// Ends the ragdoll in the same mode Attached chose for the player count and
				// restores head IK.
				if(PlayerManager.instance.totalPlayers > 2) {
					ragdoll.mode = PuppetMaster.Mode.Kinematic;
				} else {
					ragdoll.mode = PuppetMaster.Mode.Active;
				}
				SetHeadIK(1);
			}
		}
		#endregion Ragdoll

		#region Startup
		if(grounded && currentSpeed.sqrMagnitude > 0.5f && !dead && !ragdolling) {
			if(feetDust != null) {feetDust.GetComponent<ParticleSystem>().enableEmission = true;}
		} else {
			if(feetDust != null) {feetDust.GetComponent<ParticleSystem>().enableEmission = false;}
		}
		#endregion

		#region Movement
		_jumpDelay -= deltaTime;

		// Snapshot used by every isInState call until the next Update.
		info = anim.GetCurrentAnimatorStateInfo(0);
	
		curAccel = grounded ? accel : airAccel;
		curDecel = grounded ? decel : airDecel;
		
		localDirection = movement;
		direction = localDirection;

		moveDirection = transform.position + direction;
		
		if(anim.GetInteger("Swinging") == 1) {
			swingDelay++;
			if(swingDelay == 2) {
				anim.SetInteger("Swinging", 2);
			}
		}

		if(Immobilized()) {
			moveDirection = Vector3.zero;
			DistanceToTarget = 0;
			if(entity.isOwner) {
				state.DistanceToTarget = 0;
			}
		}

		// While limp, the body capsule collapses and ignores everything and has no gravity, so the
		// ragdoll is the only physical part. During recovery and normal play the 2.05 capsule
		// returns.
		if(ragdolling && !ragdollRecovering) {
			gameObject.layer = LayerMask.NameToLayer("IgnoreEverything");
			GetComponent<CapsuleCollider>().height = 0;
			GetComponent<Rigidbody>().useGravity = false;
		} else {
			gameObject.layer = LayerMask.NameToLayer("CharacterPhysics");
			GetComponent<CapsuleCollider>().height = 2.05f;
			GetComponent<Rigidbody>().useGravity = true;
		}

		#endregion Movement

		DoSpinCheck(deltaTime);
	}

	/// <summary>
	/// Handler for a respawn. It clears death and ragdoll state, restores full pin weight and
	/// spring, and places the ragdoll root and animation target at position. The PuppetMaster is
	/// disabled and LateUpdate re-enables it two frames later.
	/// </summary>
	public void DoRespawn(Vector3 position) {
		BoltConsole.Write("Respawning: "+onlineIndex);
		ragdollingTime = 0;
		dissolveTime = 0;
		dead = false;
		ragdoll.pinWeight = 1;
		ragdoll.muscleSpring = 50;
		ragdollRecovering = false;
		ragdolling = false;
		SetHeadIK(1);
		ragdoll.muscles[0].joint.transform.position = position;
		ragdoll.targetRoot.position = position;
		ragdoll.muscles[0].joint.transform.position = position; 
		ragdoll.internalCollisions = false;
		ragdoll.mode = PuppetMaster.Mode.Disabled;
		enablePuppetmasterNextFrame = 2;
	}
	
	/// <summary>
	/// Owner only: broadcasts the respawn request that carries this player's index and position.
	/// </summary>
	public void Respawn(Vector3 position) {
		if(entity.isOwner) {
			Player_GauntletRespawnEvent req = Player_GauntletRespawnEvent.Create();
			req.onlineIndex = onlineIndex;
			req.position = position;
			req.Send();
			
		}
	}
	
	/// <summary>
	/// Runs unless the character is both dead and ragdolling. It samples forward every
	/// delayBetweenSpinTest seconds and keeps 60 samples, about 6 seconds at 0.1. It ragdolls
	/// without VFX once the summed turn passes 3000 degrees, about 8.3 full turns.
	/// </summary>
	public void DoSpinCheck(float dt) {
		if(!dead || !ragdolling) {
			if(doSpinRagdoll) {
				if(_delayBetweenSpinTest > 0) {
					_delayBetweenSpinTest = _delayBetweenSpinTest - dt;
				} else {
					_delayBetweenSpinTest = delayBetweenSpinTest;
					spinAngle.Add(GetComponent<Rigidbody>().transform.forward);
					while(spinAngle.Count > 60) {
						spinAngle.RemoveAt(0);
					}
					float total = 0;
					if(spinAngle.Count > 1) {
						for(int i = 0; i < spinAngle.Count; i++) {
							if(i == 0) {continue;}
							total += Vector3.Angle(spinAngle[i-1], spinAngle[i]);

						}
					}
					if(Mathf.Abs(total) > 3000) {
						spinAngle = new List<Vector3>();
						EnterRagdoll(new Vector3(UnityEngine.Random.Range(spinVelMin.x, spinVelMax.x), UnityEngine.Random.Range(spinVelMin.y, spinVelMax.y), UnityEngine.Random.Range(spinVelMin.z, spinVelMax.z)), false);
					}
					
				}
			}
		}
	}

	/// <summary>
	/// True while dead, limp, recovering, or playing either get-up animation. It stops input,
	/// movement and pickups.
	/// </summary>
	public bool Immobilized() {
		return dead || ragdolling || ragdollRecovering || isInState(getUpProneState) || isInState(getUpSupineState);
	}
	
	/// <summary>
	/// Sets the target weight and applies it immediately. FixedUpdate keeps lerping toward headIk
	/// afterwards.
	/// </summary>
	public void SetHeadIK(float ikWeight) {
		headIk = ikWeight;
		LookAtIK lookAtIK = GetComponent<LookAtIK>();
		if(lookAtIK != null) {
			lookAtIK.solver.IKPositionWeight = headIk;
		
		}
	}
	public float headIk = 1f;
	/// <summary>
	/// Lerp factor per second. For example, 10 at a 0.02 step closes 20% of the gap each step.
	/// </summary>
	public float headIkTransitionSpeed = 10f;
	
	/// <summary>
	/// Physics step on the global Chronos clock. It applies gravity, head IK and dissolve.
	/// Immobilized characters stop here. Otherwise it does ground checks, moves and caps speed,
	/// turns, fires animator triggers, syncs owner state, holds objects, drives kicks and dancing,
	/// and applies external forces.
	/// </summary>
	public void FixedUpdate() {
		float deltaTime = Chronos.Singleton<Chronos.Timekeeper>.instance.Clock("Global Time").fixedDeltaTime;

		GetComponent<Timeline>().rigidbody.useGravity = useGravity;
		if(rb != null) {
			rb.useGravity = useGravity;
		}

		if(!useGravity){
			// Manual gravity, scaled by gravityScale, used only when built-in gravity is off.
			Vector3 gravity = new Vector3(0, -9.81f * gravityScale, 0);
			rb.AddForce(gravity, ForceMode.Acceleration);
		}

		if(entity.isOwner) {
			GameManagerBase.instance.RunFixedUpdateAI(gameObject);
		}

		if(canDoGroundpound) {
			if(isInState(poundState)) {
				headIk = 0;
			} else {
				headIk = 1;
			}
		}

		LookAtIK lookAtIK = GetComponent<LookAtIK>();
		if(lookAtIK != null) {
			lookAtIK.solver.IKPositionWeight = Mathf.Lerp(lookAtIK.solver.IKPositionWeight, headIk, headIkTransitionSpeed * deltaTime);
		}

		if(dead) {
			model.speed = 0;
			dissolveTime += deltaTime;
			if(dissolveTime > dissolveStartTime) {
				model.SetDissolve(Mathf.Clamp01((dissolveTime - dissolveStartTime) * dissolveSpeed));
			}
		} else {
			model.speed = 1;
		}
		
		// Immobilized characters are held still. PostFixedUpdate is skipped, so externalForces
		// keep accumulating until movement resumes.
		if(Immobilized()) {
			rb.velocity = Vector3.zero;
			return;
		}


		//Move in player direction
		bool temp = grounded;
		grounded = IsGrounded();
		
		// Landing: a false-to-true change of grounded plays the land sound (except the first time)
		// and emits 30 land particles.
		if(temp == false && grounded) {
			//landed
			if(ignoreFirstLandSFX){
				ignoreFirstLandSFX = false;
			} else {
				AudioManager.instance.PlayLandSFX(gameObject.transform);
			}

			if(landVFX != null) { 
				landVFX.GetComponent<ParticleSystem>().Emit(30);
			}
		}
		// The 0.7 stop distance means small input gives no push. Movement (0.5, 0, 0) gives a
		// distance of 0.5, which is within 0.7, so no force is added.
		MoveTo(moveDirection, curAccel, 0.7f, true);
		
		if(isInState(throwState)) {
			float throwStillMultiplier = 0.1f;
			ManageSpeed(curDecel, maxSpeed * throwStillMultiplier, true);
		} else if(isInState(punchState) || swingStateMonitor.isInState) {
			float punchingStillMultiplier = 0.1f;
			ManageSpeed(curDecel, maxSpeed * punchingStillMultiplier, true);
		} else {
			if(dead == true) {
			} else {
				if(holdingObject != null) {
					ManageSpeed(curDecel, maxSpeed * holdingSlowAmount, true);
				} else {
					ManageSpeed(curDecel, maxSpeed, true);
				}
			}
		}
		

		// Proxies keep no simulated velocity; their pose comes from the transform bound in
		// Attached.
		if(!entity.isOwner) {
			rb.velocity = Vector3.zero;
		}

		//turn to face player direction
		if(!isInState(kickState)) {
			// Turning is skipped during kicks so the kick keeps its direction.
			if(direction.magnitude != 0) {
				
				if(grounded) {
					if(localDirection != Vector3.zero) {
						gameObject.transform.rotation = Quaternion.Slerp(gameObject.transform.rotation, Quaternion.LookRotation(localDirection), GetComponent<Timeline>().fixedDeltaTime * rotationSpeed);
					}
				} else {
					if(localDirection != Vector3.zero) {
						gameObject.transform.rotation = Quaternion.Slerp(gameObject.transform.rotation, Quaternion.LookRotation(localDirection), GetComponent<Timeline>().fixedDeltaTime * airRotationSpeed);
					}
				}
				
			} else {
				if(grounded) {
					if(overrideFacingDirection && facingDirectionOverride != Vector3.zero) {
						gameObject.transform.rotation = Quaternion.Slerp(gameObject.transform.rotation, Quaternion.LookRotation(facingDirectionOverride), GetComponent<Timeline>().fixedDeltaTime * rotationSpeed);
					}
				}
			}
		}

		if(anim)
		{
			// Bare hands punch. A held sword or an equipped weapon swings. Holding any other
			// object leaves punching set without a trigger.
			if(punching) {
				if(weapon == null) {
					if(holdingObject == null) {
						if(entity.isOwner) {
							state.Punching();
						}
						punching = false;
					} else {
						if(holdingObject.GetComponent<HoldableSword>() != null) {
							if(entity.isOwner) {
								state.Swing();
							}
							punching = false;
						}
					}
				} else {
					if(entity.isOwner) {
						state.Swing();
					}
					punching = false;
				}
			}
		
			if(kicking) {
				if(entity.isOwner) {
					state.Kicking();
				}
				kicking = false;
			}

			if(entity.isOwner) {
				if(DistanceToTarget < 0.0001) {
					DistanceToTarget = 0;
				}
				state.DistanceToTarget = DistanceToTarget;

				state.IsGrounded = grounded;

				// Pound sets gravity scale 10. Frontflip uses 0 while the animator's
				// GravityMultiplier is exactly 1 and 5 otherwise. Outside these states it is 5.
				if(isInState(poundState) || isInState(poundState2)) {
					if(isInState(poundState2)) {
						gravityScale = 10;
					} else { 
						if(anim.GetFloat("GravityMultiplier") == 1) {
							gravityScale = 0;
		
						} else {
							gravityScale = 5;
						}
					}
				} else {
					gravityScale = 5;
				}

				state.VelocityY = rb.velocity.y;
			}
		}
		
		// Non-sword objects raise animator layer 1 to a carrying pose, and the owner repositions
		// them here. Swords follow the weapon attach point.
		if(state.holdingObject != -1) {
			HoldableObject holdable = HoldableObject.GetObjectByID(state.holdingObject);
			if(holdable != null) {
				GameObject ho = holdable.gameObject;
				if(ho != null) {
					if(ho.GetComponent<HoldableSword>() == null) {
						anim.SetLayerWeight(1, 1);
						if(entity.isOwner) {
							PositionHoldingObject();
						}
					}
				}
			}
		} else {
			anim.SetLayerWeight(1, 0);
		}

		// During a kick, hits are tested every step, and forward velocity is forced for the first
		// 70% of each normalized cycle and zeroed after.
		if(isInState(kickState)) {
			Punch(true);
			
			float forceTemp = kickMovementForce.Evaluate(info.normalizedTime % 1f);
			if(info.normalizedTime % 1f < 0.7f) {
				rb.velocity = gameObject.transform.forward * kickMovementScale;
			} else {
				rb.velocity = Vector3.zero;	
			}
		}
		
		if(anim.GetInteger ("Dancing") == 0){
			danceDelay = 2;
		}
		// Dancing 1 becomes 2 on the second fixed step after it was set.
		danceDelay -= 1;
		if(danceDelay <= 0){
			if(anim.GetInteger ("Dancing") == 1){
				anim.SetInteger ("Dancing" , 2);
			}
		}

		if(swingStateMonitor.isInState) {
			SetHeadIK(0);
		} else {
			SetHeadIK(1);
		}

		PostFixedUpdate();
	}

	public void PostFixedUpdate() {
		// Scales the accumulated displacement by fixedDeltaTime * 60, so at a 0.02 step a value of
		// (1, 0, 0) moves 1.2 units. The buffer is then cleared for the next step.
		GetComponent<Rigidbody>().MovePosition(gameObject.transform.position + externalForces * Chronos.Singleton<Chronos.Timekeeper>.instance.Clock("Global Time").fixedDeltaTime * 60f);
		externalForces = Vector3.zero;
	}

	/// <summary>
	/// Curl stays at 0.9 in both cases; only the weight changes, 1 for closed and 0 for open.
	/// SetRightHand works the same way.
	/// </summary>
	public void SetLeftHand(bool open) {
		if(!open) {
			GetComponent<BoneController>().GetMotor<FingerPoseMotor>().LeftCurl = 0.9f;
			GetComponent<BoneController>().GetMotor<FingerPoseMotor>().LeftWeight = 1;
		} else {
			GetComponent<BoneController>().GetMotor<FingerPoseMotor>().LeftCurl = 0.9f;
			GetComponent<BoneController>().GetMotor<FingerPoseMotor>().LeftWeight = 0;
		}
	} 

	public void SetRightHand(bool open) {
		if(!open) {
			GetComponent<BoneController>().GetMotor<FingerPoseMotor>().RightCurl = 0.9f;
			GetComponent<BoneController>().GetMotor<FingerPoseMotor>().RightWeight = 1;
		} else {
			GetComponent<BoneController>().GetMotor<FingerPoseMotor>().RightCurl = 0.9f;
			GetComponent<BoneController>().GetMotor<FingerPoseMotor>().RightWeight = 0;
		}
	} 

	/// <summary>
	/// Makes the weapon ignore this character's colliders, then parents it with the given local
	/// offset and Euler rotation.
	/// </summary>
	void ConnectWeapon(GameObject weapon, Transform parent, Vector3 positionOffset, Vector3 rotationOffset) {
		IgnoreCollisions(weapon.GetComponent<Collider>());
		weapon.transform.parent = parent;
		weapon.transform.localPosition = positionOffset;
		weapon.transform.localRotation = Quaternion.Euler(rotationOffset);
	}

	/// <summary>
	/// Toggles collision between other and the body collider. Unless other is an
	/// OverlappingTrigger, it also toggles all child colliders except trigger volumes and all
	/// ragdoll colliders.
	/// </summary>
	public void IgnoreCollisions(Collider other, bool ignore = true){
		Physics.IgnoreCollision(other, GetComponent<Collider>(), ignore);
		if(other.gameObject.GetComponent<OverlappingTrigger>()) {
			return;
		}

		Collider[] cols = transform.GetComponentsInChildren<Collider>();
		foreach(Collider col in cols) {
			if(col.gameObject.GetComponent<OverlappingTrigger>()) {
				continue;
			}
			Physics.IgnoreCollision(other, col , ignore);
		}
		
		Collider[] cols2 = ragdoll.GetComponentsInChildren<Collider>();
		foreach(Collider col in cols2) {
			Physics.IgnoreCollision(other, col, ignore);
		}
	}

	/// <summary>
	/// Positions the held object after animation has moved the hand, and counts down the
	/// PuppetMaster re-enable started by DoRespawn.
	/// </summary>
	public void LateUpdate() {
		PositionHoldingObject();

		if(enablePuppetmasterNextFrame > 0) {
			enablePuppetmasterNextFrame--;
			if(enablePuppetmasterNextFrame <= 0 && PlayerManager.instance.totalPlayers <= 2) {
				ragdoll.mode = PuppetMaster.Mode.Active;
			}
		}
	}

	/// <summary>
	/// Reads the synced state.holdingObject, so it works on proxies too. Non-sword objects sit at
	/// the right hand plus the rotated offset and turn with the player: if the player has turned 90
	/// degrees since pickup, the object has too. Swords take the model's weapon attach pose.
	/// </summary>
	public void PositionHoldingObject() {
		if(state.holdingObject == -1) {
			return;
		}

		HoldableObject holdable = HoldableObject.GetObjectByID(state.holdingObject);

		if(holdable == null) {
			return;
		}
		GameObject ho = holdable.gameObject;
		if(ho == null) {
			return;
		}

		Vector3 objectOffset = holdingObjectOffset + rightHandAttach.transform.position;
		
		if(ho.GetComponent<HoldableSword>() == null) {
			ho.transform.SetPositionAndRotation(rightHandAttach.transform.position + transform.TransformDirection(holdingObjectOffset), Quaternion.Inverse(playerPickupRotation) * transform.rotation * holdingObjectPickupRotation);
		} else {
			ho.transform.SetPositionAndRotation(model.weaponAttachPosition.position, model.weaponAttachPosition.rotation);
		}
	
	}


	// Physics actions
	/// Stop at destination will under acceleration/deceleration until it stops
	/// Return true if stopped
	public bool MoveTo(Vector3 destination, float acceleration, float stopDistance, bool ignoreY) {
		// Pushes toward destination, with height ignored when ignoreY is set, by acceleration
		// times the timeline step as a velocity change. It returns true without pushing when
		// within stopDistance.
		Vector3 actual = destination - transform.position;
		if(ignoreY) {
			actual.y = 0;
		}
	    DistanceToTarget = actual.magnitude;

		if(DistanceToTarget <= stopDistance) {
			return true;
		}

		rb.AddForce(actual.normalized * acceleration * GetComponent<Timeline>().fixedDeltaTime, ForceMode.VelocityChange);
		return false;
	}

	// If we are above the moving speed, decelerate
	public void ManageSpeed(float deceleration, float maxSpeed, bool ignoreY) {
		// Always brakes: it removes deceleration times the step as a fraction of horizontal
		// velocity, for example 10% at 5 and 0.02. If the full velocity, including vertical, still
		// exceeds maxSpeed * 100 * step (20 for a cap of 10 at 0.02), it brakes again.
		currentSpeed = rb.velocity;
		if(ignoreY) {
			currentSpeed.y = 0;
		}
		var timeline = GetComponent<Timeline>();
		if(( currentSpeed.magnitude ) > 0) {
			// Decelerate
			rb.AddForce(currentSpeed * -1 * deceleration * timeline.fixedDeltaTime, ForceMode.VelocityChange);
			if(rb.velocity.magnitude > maxSpeed * (100 * timeline.fixedDeltaTime) ){
				// if we still have speed, double decelerate
				rb.AddForce(currentSpeed * -1 * deceleration *timeline.fixedDeltaTime, ForceMode.VelocityChange);
			}
		}
	}

	public bool IsGrounded() {
		
		// Casts down from the capsule center height. Only the center ray is used unless there is
		// exactly one local player, in which case four corner rays are added. The first ray that
		// hits a solid collider decides the result.
		Vector3 GroundCenter = gameObject.transform.position + new Vector3(0, GetComponent<CapsuleCollider>().center.y, 0);

		float x = GetComponent<Collider>().bounds.extents.x;
		float z = GetComponent<Collider>().bounds.extents.z;
		// Fixed footprint offsets replace the collider bounds read above.
		x = 0.72f;
		z = 0.65f;

		// Magnitude to the lowest part of the capsule
		float distToGround = 1.89f;
		
		
		// Create a new list of ground checks, 1 in the center, and four around the corner
		List<Vector3> ground = new List<Vector3>();
		ground.Add(GroundCenter);
		if(PlayerManager.instance.localPlayers == 1) {
			ground.Add(GroundCenter + new Vector3(x, 0, z));
			ground.Add(GroundCenter + new Vector3(-x, 0, -z));
			ground.Add(GroundCenter + new Vector3(-x, 0, z));
			ground.Add(GroundCenter + new Vector3(x, 0, -z));
		}
		
		foreach(Vector3 v in ground){
			RaycastHit hit;

			// Ray length 1.94, which is 1.89 to the capsule bottom plus 0.05 of tolerance.
			if(Physics.Raycast(v, Vector3.down, out hit, distToGround + 0.05f, groundRaycastLayers)) {
				platform = hit.transform.gameObject;
				if(hit.transform.GetComponent<Collider>() == null){ continue;}
				if(hit.transform.GetComponent<Collider>().isTrigger) continue;

				// Slope Handling

				slope = Vector3.Angle(hit.normal, Vector3.up);

				if(slope > slopeLimit && hit.transform.tag != "Pushable") {
					Vector3 fall = new Vector3(0, -slideAmount, 0);
				}

				// Platform Handling

				if(hit.transform.tag == "MovingPlatform" || hit.transform.tag == "Pushable") {
					// Only the owner is carried by moving platforms, since proxy velocity is
					// zeroed.
					if(entity.isOwner) {
						movingObjSpeed = hit.transform.GetComponent<Rigidbody>().velocity;
						movingObjSpeed.y = 0;
						rb.AddForce(movingObjSpeed * movingPlatformFriction * GetComponent<Timeline>().fixedDeltaTime, ForceMode.VelocityChange);
					}
				} else {
					movingObjSpeed = Vector3.zero;
				}

				// Standing on a Player or Bounce object never counts as grounded. Falling onto one
				// within 2.05 units bounces.
				if(hit.transform.tag == "Player" || hit.transform.tag == "Bounce") {
					float d = Vector3.Distance(hit.transform.position, transform.position);
					if(d < 2.05f) {
						if(rb.velocity.y < 0) {
							BounceOnPlayer();
						}
					}
					return false;
				}

				return true;
			}
		}

		return false;
	}

	public void DoJump() {
		Jump(jumpStrength);
	}

	/// <summary>
	/// Fires the frontflip trigger through the state. The frontflip animator state counts as the
	/// pound state.
	/// </summary>
	public void DoPound() {
		state.OnFrontflip();
	}

	/// <summary>
	/// Collects unique TagForwarder targets from the action volume. Each target with a rigidbody
	/// within 2 units gets a push made of the horizontal direction times punchForce.x plus
	/// punchForce.y upward. Goober controllers are punched or kicked with that push; Punchable
	/// objects get OnPunch.
	/// </summary>
	public void Punch(bool isKick = false) {
		if(dead || ragdolling) {
			return;
		}
		List<GameObject> outObjs = new List<GameObject>();
		List<TagForwarder> tfs = new List<TagForwarder>();
		for(int i = 0; i < actionVolume.overlappingObjects.Count; i++) {
			if(actionVolume.overlappingObjects[i] != null) {
				tfs = actionVolume.overlappingObjects[i].transform.GetComponentsInChildren<TagForwarder>().ToList();
			}
			if(tfs.Count > 0) {
				for(int j = 0; j < tfs.Count; j++) {
					if(tfs[j].obj == null){ continue;} 
					
					if(!outObjs.Contains(tfs[j].obj)) {
						outObjs.Add(tfs[j].obj);
					}
				}
			}
		}
		
		for(int i = 0; i < outObjs.Count; i++) {
			
			Vector3 dir = outObjs[i].transform.position - gameObject.transform.position;
			dir = new Vector3(dir.x, 0, dir.z);
			Rigidbody rb = outObjs[i].GetComponent<Rigidbody>();
			if(rb != null) {
				if(Vector3.Distance(outObjs[i].transform.position, transform.position) < 2) {
					Vector3 punchDir = new Vector3(dir.normalized.x * punchForce.x, 0, dir.normalized.z * punchForce.x) + new Vector3(0, punchForce.y, 0);
					if(outObjs[i].GetComponent<NetworkedGooberController>() != null) {
						NetworkedGooberController netGoober = outObjs[i].GetComponent<NetworkedGooberController>();
						if(!isKick) {
							netGoober.Punched(punchDir, false, onlineIndex);
						} else {
							netGoober.Kicked(punchDir, onlineIndex);
						}
					} else if (outObjs[i].GetComponent<NetworkedGooberAdventureController>() != null) {
						NetworkedGooberAdventureController netGoober = outObjs[i].GetComponent<NetworkedGooberAdventureController>();
						if(!isKick) {
							netGoober.Punched(punchDir, false, onlineIndex);
						} else {
							netGoober.Kicked(punchDir, onlineIndex);
						}
					} else if (outObjs[i].GetComponent<Punchable>() != null) {
						outObjs[i].GetComponent<Punchable>().OnPunch();
					}  else {
						float strength = 0.25f;
					}
				}
			}
		}
		
	}

	/// <summary>
	/// Broadcasts the hit and, unless knockback is requested, ragdolls with the push as force. It
	/// does nothing while dead or limp.
	/// </summary>
	public void Punched(Vector3 punch, bool useKnockback = false, int puncher = -1) {
		if(dead || ragdolling) {
			return;
		}

		//choose ragdoll or knockback
		SendPunchedEvent(puncher, onlineIndex);
		
		if(!useKnockback) {
			EnterRagdoll(punch);
		}
	}

	/// ----- Events for Bolt. DO NOT CHANGE. -----
	public void SendPunchedEvent(int puncher, int punchee) {
		// Created without an explicit target; PunchedEventCallback is what raises onPunched.
		BoltConsole.Write("--------------------------------------Sending punched Event");
		PlayerPunchedEvent req = PlayerPunchedEvent.Create();
		req.onlineIndex = punchee;
		req.puncher = puncher;
		req.Send();
	}	

	public void PunchedEventCallback(int puncher, int punchee) {
		if(onPunched != null)
			onPunched(puncher, punchee);
	}

	/// <summary>
	/// Ignored whenever the character is immobilized, which also covers getting up. It broadcasts
	/// the kick and ragdolls with the push.
	/// </summary>
	public void Kicked(Vector3 punch, int puncher = -1) {
		if(Immobilized()) {
			return;
		}
		
		SendKickedEvent(puncher, onlineIndex);

		EnterRagdoll(punch);
	}

	/// ----- Events for Bolt. DO NOT CHANGE. -----
	public void SendKickedEvent(int puncher, int punchee) {
		PlayerKickedEvent req = PlayerKickedEvent.Create();
		req.onlineIndex = punchee;
		req.puncher = puncher;
		req.Send();
	}	

	public void KickedEventCallback(int puncher, int punchee) {
		if(onKicked != null)
			onKicked(puncher, punchee);
	}

	/// <summary>
	/// Spawns the impact effect at the head bone and plays an impact sound there.
	/// </summary>
	public void CreatePunchVFX() {
		GameObject vfx = Instantiate(impactVFXPrefab) as GameObject;
		vfx.transform.position = model.headBone.transform.position;
		AudioManager.instance.PlaySillyImpactSound(vfx.transform);
	}

	/// <summary>
	/// Broadcasts only; DoEnterRagdoll applies the ragdoll on each peer.
	/// </summary>
	public void EnterRagdoll(Vector3 force, bool showVFX = true) {
		SendRagdollEvent(onlineIndex, force, showVFX);
	}

	/// <summary>
	/// Restarts the cooldown, plays jump audio (with a 50% grunt), zeroes vertical velocity so jump
	/// height does not depend on current fall speed, then pushes with velocity * step *
	/// jumpForceScale.
	/// </summary>
	public void Jump(Vector3 velocity) {
		_jumpDelay = jumpDelay;
		AudioManager.instance.PlayJumpSFX(transform);
		if(UnityEngine.Random.value > 0.5f) {
			AudioManager.instance.PlayGrunt(ragdoll.transform.GetChild(0));
		}
		rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
		Vector3 force = velocity * base.GetComponent<Chronos.Timeline>().fixedDeltaTime * jumpForceScale;
		rb.AddForce(force, ForceMode.Force);
	}

	/// <summary>
	/// Replaces all velocity with an upward velocity change of bounceSpeed times the step.
	/// </summary>
	public void BounceOnPlayer() {
		DLog.Log("BounceOnPlayer " + onlineIndex);
		if(!canBounceOnPlayer) {
			return;
		}

		if(bounceSFXTimer <= 0) {
			AudioManager.instance.PlayGrunt(ragdoll.transform.GetChild(0));
			AudioManager.instance.PlayLandSFX(ragdoll.transform.GetChild(0));
		}
		rb.velocity = Vector3.zero;
		rb.AddForce(Vector3.up * bounceSpeed * GetComponent<Timeline>().fixedDeltaTime, ForceMode.VelocityChange);
		bouncing = true;
	}

	/// <summary>
	/// Same bounce without the canBounceOnPlayer check. Sound and landing particles are opt-in.
	/// </summary>
	public void BounceOnPlayerOverride(bool playSFX = false, bool showVFX = false) {
		if(onlineIndex == 0) {DLog.Log("BounceOnPlayerOverride");};
		if(bounceSFXTimer <= 0 && playSFX) {
			AudioManager.instance.PlayGrunt(ragdoll.transform.GetChild(0));
			AudioManager.instance.PlayLandSFX(ragdoll.transform.GetChild(0));
		}
		rb.velocity = Vector3.zero;
		rb.AddForce(Vector3.up * bounceSpeed * GetComponent<Timeline>().fixedDeltaTime, ForceMode.VelocityChange);
		bouncing = true;
		if(showVFX) {
			landVFX.GetComponent<ParticleSystem>().Emit(30);
		}
	}

	
	/// <summary>
	/// Full-path hashes compared to the animator snapshot's fullPathHash in isInState.
	/// </summary>
	public static int throwState = Animator.StringToHash("Base Layer.Throw");
	public static int punchState = Animator.StringToHash("Base Layer.Punch");
	public static int kickState = Animator.StringToHash("Base Layer.Kick");
	public static int poundState = Animator.StringToHash("Base Layer.frontflip");
	public static int poundState2 = Animator.StringToHash("Base Layer.Pound");
	public static int getUpProneState = Animator.StringToHash(	"Base Layer. GetUpProne");
	public static int getUpSupineState = Animator.StringToHash(	"Base Layer. GetUpSupine");

	public bool isInState(int state){
		return info.fullPathHash == state;
	}
	
	public void Event_SFX_Footsteps() {
		AudioManager.instance.PlayFootstepsSound(transform, footstepsVolume);
	}
	
	/// <summary>
	/// Animation event at the hit frame: it tests punch targets and allows actions again.
	/// </summary>
	public void Event_Punch() {
		Punch(false);
		canDoAction = true;
	}

	public float poundForce = 10;
	/// <summary>
	/// Animation event: a downward velocity change of poundForce times the timeline step.
	/// </summary>
	public void Event_PoundForce() {
		DLog.Log("Applying pound force");
		rb.AddForce(Vector3.down * poundForce * GetComponent<Timeline>().fixedDeltaTime, ForceMode.VelocityChange);
	}

	public void PlayPunchSFX() {
		
	}
	
	public void PlayKickSFX() {
		
	}

	public void Event_Throw() {
	
	}
	
	/// <summary>
	/// Clears the action block set by DoPunch, DoKick or pickups.
	/// </summary>
	public void Reset_CanDoAction() {
		canDoAction = true;
	}

	public void _OnPunched(int puncher, int punchee) {
		BoltConsole.Write("OnPunched");
	}

	/// <summary>
	/// The ragdoll was detached in the first Update, so it is not destroyed with this object and is
	/// destroyed here.
	/// </summary>
	public void OnDestroy() {
		UnityEngine.Debug.Log("Destroying NGC, destroying detached ragdoll as well");
		if(ragdoll != null && ragdoll.gameObject != null) {
			Destroy(ragdoll.gameObject);
		}
		BoltConsole.Write("Destroying NGC player: " + onlineIndex);
	}
}
