using System.Reflection;
using Chronos;
using RootMotion.Dynamics;
using RootMotion.FinalIK;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// BoltPrefabs.Goober (PlayerType.GooberController): the walking, punching, ragdolling goober of the minigames, the
    /// lobby and the score scene. The root carries NetworkedGooberController with its Rigidbody, capsule, Animator,
    /// Timeline, CharacterModel, LookAtIK, the BoneController that poses its hands round a weapon, and a TagForwarder (so
    /// punches find it); under it the model's bones and body, the action volume (OverlappingTrigger) in front, the land
    /// particles, and the PuppetMaster ragdoll: 15 muscles, each a joint with a rigidbody and a collider, following the
    /// bone of the same name (0 hips, 7 chest, 11 head).
    /// </summary>
    public static class GooberPrefab
    {
        // Muscle order as the code reads it: 0 the root (launch, get-up), 7 the chest, 11 the head (winner's face).
        private static readonly string[] BoneNames =
        {
            "Hips", "LeftThigh", "LeftCalf", "LeftFoot", "RightThigh", "RightCalf", "RightFoot", "Chest",
            "LeftUpperArm", "LeftForearm", "LeftHand", "Head", "RightUpperArm", "RightForearm", "RightHand"
        };

        private static readonly Vector3[] BonePositions =
        {
            new Vector3(0f, 1f, 0f), new Vector3(-0.2f, 0.8f, 0f), new Vector3(-0.2f, 0.48f, 0f), new Vector3(-0.2f, 0.16f, 0.05f),
            new Vector3(0.2f, 0.8f, 0f), new Vector3(0.2f, 0.48f, 0f), new Vector3(0.2f, 0.16f, 0.05f), new Vector3(0f, 1.35f, 0f),
            new Vector3(-0.42f, 1.45f, 0f), new Vector3(-0.55f, 1.18f, 0f), new Vector3(-0.6f, 0.92f, 0f), new Vector3(0f, 1.8f, 0f),
            new Vector3(0.42f, 1.45f, 0f), new Vector3(0.55f, 1.18f, 0f), new Vector3(0.6f, 0.92f, 0f)
        };

        // The ragdoll's own layer, which the ground ray does not see.
        public const int RagdollLayer = 10;

        public static GameObject Build()
        {
            GameObject root = Root("Goober", out Transform[] bones);

            // The ragdoll: muscles pinned to their bones until the goober is knocked down. Active, so they touch what is
            // solid (Booksquirm's walls meet the head); the games that want them kinematic set that in SetupPlayer.
            GameObject ragdollRoot = SceneParts.Child(root, "Ragdoll", Vector3.zero);
            var muscles = new Muscle[BoneNames.Length];
            for (int i = 0; i < BoneNames.Length; i++)
            {
                GameObject m = SceneParts.Child(ragdollRoot, BoneNames[i], BonePositions[i]);
                m.layer = RagdollLayer;
                ConfigurableJoint joint = m.AddComponent<ConfigurableJoint>();
                Rigidbody rb = m.AddComponent<Rigidbody>();
                rb.mass = 0.1f;
                m.AddComponent<SphereCollider>().radius = i == 11 ? 0.2f : 0.1f;
                if (i == 0) m.AddComponent<Timeline>();
                muscles[i] = new Muscle { joint = joint, target = bones[i] };
            }
            PuppetMaster puppet = ragdollRoot.AddComponent<PuppetMaster>();
            puppet.targetRoot = root.transform;
            puppet.muscles = muscles;
            puppet.mode = PuppetMaster.Mode.Active;

            // The action volume: what a punch or a pickup can reach, in front of the goober.
            GameObject action = SceneParts.Child(root, "ActionVolume", new Vector3(0f, 1f, 0.8f));
            action.layer = LayerMask.NameToLayer("Ignore Raycast");
            SphereCollider actionShape = action.AddComponent<SphereCollider>();
            actionShape.radius = 0.9f;
            actionShape.isTrigger = true;
            OverlappingTrigger actionVolume = action.AddComponent<OverlappingTrigger>();

            GameObject land = SceneParts.Child(root, "LandVFX", Vector3.zero);
            land.AddComponent<ParticleSystem>();
            GameObject feet = SceneParts.Child(root, "Feet", Vector3.zero);

            Rigidbody body0 = root.AddComponent<Rigidbody>();
            body0.mass = 1f;
            body0.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
            CharacterModel look = Body(root, bones, out CapsuleCollider capsule, out Animator animator);
            root.AddComponent<LookAtIK>();
            root.AddComponent<com.ootii.Actors.BoneControllers.BoneController>();
            root.AddComponent<TagForwarder>().obj = root;
            root.AddComponent<BoltEntity>();

            NetworkedGooberController goober = root.AddComponent<NetworkedGooberController>();
            goober.ragdoll = puppet;
            goober.model = look;
            goober.actionVolume = actionVolume;
            goober.rightHandAttach = bones[14];
            goober.feetAttach = feet.transform;
            goober.landVFX = land;
            goober.impactVFXPrefab = Asset("Punch Impact VFX");
            goober.hasRagdoll = true;
            goober.ragdollingGetUpDelay = 2f;
            goober.accel = 60f;
            goober.decel = 8f;
            goober.airAccel = 30f;
            goober.airDecel = 2f;
            goober.maxSpeed = 8f;
            goober.rotationSpeed = 10f;
            goober.airRotationSpeed = 5f;
            goober.groundRaycastLayers = (1 << LayerMask.NameToLayer("Default")) | (1 << LayerMask.NameToLayer("CharacterPhysics"));
            goober.slopeLimit = 45f;
            goober.movingPlatformFriction = 1f;
            // Jump: jumpStrength * fixed step * jumpForceScale as a Force for one step, about 11 units/s up at 60 steps a second.
            // The games that raise jumpForceScale for their round (Chicken Chase 770, Platform Peril 900) raise it from 700.
            goober.jumpStrength = new Vector3(0f, 57f, 0f);
            goober.jumpForceScale = 700f;
            goober.bounceSpeed = 600f;
            goober.punchForce = new Vector2(8f, 6f);
            goober.kickMovementScale = 6f;
            goober.dissolveStartTime = 1f;
            goober.dissolveSpeed = 0.5f;
            goober.spinVelMin = new Vector3(-5f, 8f, -5f);
            goober.spinVelMax = new Vector3(5f, 12f, 5f);

            var parts = root.AddComponent<GooberAnimation>();
            parts.animator = animator;
            parts.capsule = capsule;
            parts.actionVolume = actionShape;
            parts.puppet = puppet;
            return root;
        }

        // The root of a goober prefab (inactive, tagged Player, on the characters' layer) and under it the model.
        internal static GameObject Root(string name, out Transform[] bones)
        {
            var root = new GameObject(name);
            root.SetActive(false);
            root.tag = "Player";
            root.layer = LayerMask.NameToLayer("CharacterPhysics");
            bones = Model(root);
            return root;
        }

        // The model under owner: bones under one object, and the body that takes the colour.
        internal static Transform[] Model(GameObject owner)
        {
            GameObject model = SceneParts.Child(owner, "Model", Vector3.zero);
            var bones = new Transform[BoneNames.Length];
            for (int i = 0; i < BoneNames.Length; i++) bones[i] = SceneParts.Child(model, BoneNames[i], BonePositions[i]).transform;
            SceneParts.Child(model, "Body", new Vector3(0f, 1f, 0f)).AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Goober Body" };
            return bones;
        }

        // On a goober root: the capsule it stands in, the animator with the stand-in controller's clips, its Timeline, and
        // its look on the model's bones and body.
        internal static CharacterModel Body(GameObject root, Transform[] bones, out CapsuleCollider capsule, out Animator animator)
        {
            capsule = root.AddComponent<CapsuleCollider>();
            capsule.center = new Vector3(0f, 1.025f, 0f);
            capsule.radius = 0.5f;
            capsule.height = 2.05f;
            animator = root.AddComponent<Animator>();
            GooberAnimation.SetUp(animator);
            root.AddComponent<Timeline>();
            return Look(root, bones);
        }

        // The CharacterModel on owner that dresses and colours the model Model built under it.
        internal static CharacterModel Look(GameObject owner, Transform[] bones)
        {
            CharacterModel look = owner.AddComponent<CharacterModel>();
            look.rootBone = bones[0].parent;
            look.headBone = bones[11];
            look.weaponAttachPosition = bones[14];
            look.bodyRenderers.Add(look.rootBone.GetComponentInChildren<MeshRenderer>(true));
            return look;
        }

        // A blank art asset (a particle effect, a banner) that scripts instantiate: inactive, kept across loads.
        internal static GameObject Asset(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            Object.DontDestroyOnLoad(go);
            return go;
        }
    }

    /// <summary>
    /// The goober's animator controller, which Unity would run from the asset: the states the code asks about, the
    /// transitions its triggers and parameters start, and the clips' animation events at their times (the punch lands
    /// 0.2 s into its 0.5 s clip, and the swing and the throw throw at the same point of their own; a swing's hammer is
    /// live from its start to its end; kicks, swings and throws free the next action when they end; the front flip
    /// pushes down as it turns into the pound, and its curve holds GravityMultiplier at 1 while it plays, so the goober
    /// hangs in the air; the eating goober, once the intro is done and after each dish, reaches for its food and takes it
    /// (PickupItem) halfway through its clip, then eats on). Also the physics layers'
    /// part: the goober's own ragdoll and action volume don't push it (a goober without a ragdoll, such as the paperboy,
    /// has neither).
    /// </summary>
    public sealed class GooberAnimation : MonoBehaviour
    {
        public const string Idle = "Base Layer.Idle";
        public const string Punch = "Base Layer.Punch";
        public const string Kick = "Base Layer.Kick";
        public const string Swing = "Base Layer.SwingWeapon.Swing";
        public const string Throw = "Base Layer.Throw";
        public const string Frontflip = "Base Layer.frontflip";
        public const string Pound = "Base Layer.Pound";
        public const string GetUpProne = "Base Layer. GetUpProne";
        public const string GetUpSupine = "Base Layer. GetUpSupine";
        public const string Dance = "Base Layer.Dance";
        public const string Drinking = "Base Layer.Drinking";
        public const string Eating = "Base Layer.Eating";
        public const float PunchHitTime = 0.4f;
        public const float FootstepInterval = 0.3f;
        public const float PickupItemTime = 0.5f;

        public Animator animator;
        public CapsuleCollider capsule;
        public Collider actionVolume;
        public PuppetMaster puppet;

        private bool eventFired;
        private float footstepTimer;

        // The controller's clip lengths and the behaviour the code looks for ("SwingWeapon" monitor).
        internal static void SetUp(Animator animator)
        {
            animator.SetStateLength(Idle, 1f);
            animator.SetStateLength(Punch, 0.5f);
            animator.SetStateLength(Kick, 0.6f);
            animator.SetStateLength(Swing, 0.5f);
            animator.SetStateLength(Throw, 0.5f);
            animator.SetStateLength(Frontflip, 0.4f);
            animator.SetStateLength(Pound, 0.3f);
            animator.SetStateLength(GetUpProne, 1f);
            animator.SetStateLength(GetUpSupine, 1f);
            animator.SetStateLength(Dance, 1f);
            animator.SetStateLength(Drinking, 1f);
            animator.SetStateLength(Eating, 1f);
            SubStateMonitor swing = ScriptableObject.CreateInstance<SubStateMonitor>();
            swing.stateName = "SwingWeapon";
            animator.AddBehaviour("Base Layer.SwingWeapon", swing);
        }

        private void Start()
        {
            if (puppet != null)
                foreach (Muscle m in puppet.muscles)
                    foreach (Collider c in m.joint.GetComponents<Collider>())
                    {
                        Physics.IgnoreCollision(c, capsule);
                        Physics.IgnoreCollision(c, actionVolume);
                    }
            animator.Play(Idle);
        }

        private void LateUpdate()
        {
            string state = animator.GetCurrentStateName(0);
            float t = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;

            if (animator.GetInteger("GetUp") == 2)
            {
                animator.SetInteger("GetUp", 0);
                Enter(animator.GetInteger("GetUpDir") < 0 ? GetUpProne : GetUpSupine);
            }
            else if (Take("Punching")) Enter(Punch);
            else if (Take("Kicking")) Enter(Kick);
            else if (Take("Swing"))
            {
                Enter(Swing);
                Fire("Event_HammerStart");
            }
            else if (Take("Throwing")) Enter(Throw);
            else if (Take("Frontflip")) Enter(Frontflip);
            else if (Take("StartDrinking")) Enter(Drinking);
            else if (Take("StopDrinking") && state == Drinking) Enter(Idle);
            else if (Take("IntroDone") || Take("DoneEating")) Enter(Eating);
            else if (animator.GetInteger("Dancing") > 0 && state != Dance) Enter(Dance);
            else if (animator.GetInteger("Dancing") == 0 && state == Dance) Enter(Idle);
            else if (state == Punch)
            {
                if (!eventFired && t >= PunchHitTime)
                {
                    eventFired = true;
                    Fire("Event_Punch");
                }
                if (t >= 1f) Enter(Idle);
            }
            else if (state == Kick || state == Swing || state == Throw)
            {
                if (state != Kick && !eventFired && t >= PunchHitTime)
                {
                    eventFired = true;
                    Fire("Event_Throw");
                }
                if (t >= 1f)
                {
                    if (state == Swing) Fire("Event_HammerStop");
                    Fire("Reset_CanDoAction");
                    Enter(Idle);
                }
            }
            else if (state == Frontflip)
            {
                if (t >= 1f)
                {
                    Fire("Event_PoundForce");
                    Enter(Pound);
                }
            }
            else if (state == Eating)
            {
                if (!eventFired && t >= PickupItemTime)
                {
                    eventFired = true;
                    Fire("PickupItem");
                }
            }
            else if (state == Pound)
            {
                if (animator.GetBool("IsGrounded")) Enter(Idle);
            }
            else if (state == GetUpProne || state == GetUpSupine)
            {
                float speed = animator.GetFloat("GetUpSpeed");
                if (t * (speed > 0f ? speed : 1f) >= 1f) Enter(Idle);
            }
            else if (state == Idle)
            {
                // Walking: a footstep each stride while grounded and moving on.
                footstepTimer -= Time.deltaTime;
                if (animator.GetBool("IsGrounded") && animator.GetFloat("DistanceToTarget") > 0.7f && footstepTimer <= 0f)
                {
                    footstepTimer = FootstepInterval;
                    Fire("Event_SFX_Footsteps");
                }
            }
            else
            {
                Enter(Idle);
            }
            animator.SetFloat("GravityMultiplier", animator.GetCurrentStateName(0) == Frontflip ? 1f : 0f);
        }

        private bool Take(string trigger)
        {
            if (!animator.GetBool(trigger)) return false;
            animator.ResetTrigger(trigger);
            return true;
        }

        private void Enter(string state)
        {
            eventFired = false;
            animator.Play(state);
        }

        // An animation event: the method of that name on every script of the animator's object.
        private void Fire(string method)
        {
            foreach (MonoBehaviour script in animator.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
                if (m == null) continue;
                try
                {
                    m.Invoke(script, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
        }
    }
}
