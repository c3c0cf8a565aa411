using System.Collections.Generic;
using UnityEngine;
using RootMotion.Dynamics;

/// <summary>
/// Shared body of the physical goober controllers: input snapshot, ragdoll (PuppetMaster) entry,
/// launch and recovery, death and dissolve, and the spin-off-the-edge ragdoll. Subclasses move the
/// body and call PostFixedUpdate at the end of their FixedUpdate.
/// </summary>
public class CharacterControllerBase : MonoBehaviour
{
    public Animator anim;
    public ControllerLogicBase controller;
    public CharacterModel model;
    public PuppetMaster ragdoll;
    public Camera camera;

    public bool dead;
    public bool ragdolling;
    public bool ragdollRecovering;

    /// <summary>
    /// Seconds a live goober stays limp before it starts getting up.
    /// </summary>
    public float ragdollingGetUpDelay = 2f;

    /// <summary>
    /// Seconds since death; the body starts dissolving after dissolveStartTime and is gone after a
    /// further 1/dissolveSpeed seconds.
    /// </summary>
    public float dissolveTime;
    public float dissolveStartTime = 2f;
    public float dissolveSpeed = 0.5f;

    public bool doSpinRagdoll;
    public bool slowTimeOnRagdoll;

    private Rigidbody body;
    private Vector3 additionalForceOnRagdoll;
    private Vector3 lastVelocity;
    private bool lastRagdolling;
    private float ragdollingTime;
    private float recoverDelay;
    private float spinSampleTimer;
    private List<Vector3> spinSamples = new List<Vector3>();

    protected virtual void Start()
    {
        if (anim == null)
        {
            anim = GetComponentInChildren<Animator>();
        }
        if (model == null)
        {
            model = GetComponentInChildren<CharacterModel>();
        }
        if (ragdoll == null)
        {
            ragdoll = transform.root.GetComponentInChildren<PuppetMaster>();
        }
        if (controller == null)
        {
            controller = GetComponent<ControllerLogicBase>();
        }
        body = GetComponent<Rigidbody>();
    }

    protected virtual void Update()
    {
        // Subclasses read the controller's snapshot, so it is refreshed before they run.
        if (controller != null && !controller.isProxy)
        {
            controller.PollKeys();
        }

        float dt = DeltaTime(false);

        // The launch is applied on the first frame of a ragdoll: the hit force plus the speed the
        // body had, so momentum carries into the ragdoll.
        if (ragdolling && !lastRagdolling && ragdoll != null && ragdoll.muscles.Length > 0)
        {
            Rigidbody root = ragdoll.muscles[0].joint.GetComponent<Rigidbody>();
            if (root != null)
            {
                root.AddForce(additionalForceOnRagdoll + lastVelocity, ForceMode.VelocityChange);
            }
        }
        lastRagdolling = ragdolling;

        if (anim != null && anim.GetInteger("GetUp") == 1)
        {
            anim.SetInteger("GetUp", 2);
        }

        if (!dead && ragdolling && !ragdollRecovering)
        {
            ragdollingTime += dt;
            if (ragdollingTime >= ragdollingGetUpDelay)
            {
                ragdollingTime = 0f;
                RecoverFromRagdoll();
            }
        }

        if (ragdollRecovering)
        {
            if (ragdoll != null)
            {
                ragdoll.pinWeight = Mathf.Clamp01(ragdoll.pinWeight + dt * 0.5f);
                ragdoll.muscleSpring = Mathf.Clamp(ragdoll.muscleSpring + dt * 25f, 0f, 50f);
            }
            recoverDelay -= dt;
            if (recoverDelay <= 0f && RagdollDone())
            {
                ragdollRecovering = false;
                ragdolling = false;
                if (ragdoll != null)
                {
                    ragdoll.pinWeight = 1f;
                    ragdoll.muscleSpring = 50f;
                }
            }
        }

        if (dead)
        {
            dissolveTime += dt;
            if (dissolveTime > dissolveStartTime && model != null)
            {
                model.SetDissolve(Mathf.Clamp01((dissolveTime - dissolveStartTime) * dissolveSpeed));
            }
        }
    }

    protected virtual void FixedUpdate()
    {
        if (!doSpinRagdoll || ragdolling || dead)
        {
            return;
        }

        // Samples the facing every 0.1 s; more than 3000 degrees of turning over the last 60
        // samples (about 6 s) throws the goober into a ragdoll.
        spinSampleTimer -= DeltaTime(true);
        if (spinSampleTimer > 0f)
        {
            return;
        }
        spinSampleTimer = 0.1f;
        spinSamples.Add(transform.forward);
        while (spinSamples.Count > 60)
        {
            spinSamples.RemoveAt(0);
        }

        float total = 0f;
        for (int i = 1; i < spinSamples.Count; i++)
        {
            total += Vector3.Angle(spinSamples[i - 1], spinSamples[i]);
        }
        if (total > 50f * 60f)
        {
            spinSamples.Clear();
            EnterRagdoll();
        }
    }

    /// <summary>
    /// Runs after the subclass has moved the body for this physics step.
    /// </summary>
    protected virtual void PostFixedUpdate()
    {
        if (body != null && !ragdolling)
        {
            lastVelocity = body.velocity;
        }
    }

    /// <summary>
    /// True once the ragdoll is pinned back to the animated body.
    /// </summary>
    public virtual bool RagdollDone()
    {
        return ragdoll == null || ragdoll.pinWeight >= 1f;
    }

    /// <summary>
    /// Marks the goober dead; the subclass then ragdolls it with the force the death type gives.
    /// </summary>
    public virtual void Die(DeathType type, float x = 0f, float y = 0f, float z = 0f)
    {
        dead = true;
        dissolveTime = 0f;

        // The seat is found by its goober rather than by playerNum, which AI controllers leave unset.
        foreach (PlayerData player in PlayerManager.instance.players)
        {
            if (player.player == null)
            {
                continue;
            }
            Character root = player.player.GetComponent<Character>();
            if (player.player == gameObject || (root != null && root.character == gameObject))
            {
                player.isDead = true;
            }
        }
    }

    /// <summary>
    /// Goes limp with no extra force; the launch still carries the body's own speed.
    /// </summary>
    public void EnterRagdoll()
    {
        EnterRagdoll(Vector3.zero);
    }

    /// <summary>
    /// Goes limp; the force is added to the ragdoll's root on the next frame. Ignored while already
    /// ragdolling.
    /// </summary>
    public virtual void EnterRagdoll(Vector3 additionalForceOnRoot)
    {
        if (ragdolling)
        {
            return;
        }

        ragdolling = true;
        ragdollRecovering = false;
        ragdollingTime = 0f;
        additionalForceOnRagdoll = additionalForceOnRoot;

        if (ragdoll != null)
        {
            ragdoll.mode = PuppetMaster.Mode.Active;
            ragdoll.pinWeight = 0f;
            ragdoll.muscleWeight = 0.1f;
            ragdoll.muscleSpring = 5f;
            ragdoll.internalCollisions = true;
        }

        if (slowTimeOnRagdoll)
        {
            GameTimeManager.instance.targetTimeScale = 0.2f;
        }
    }

    private void RecoverFromRagdoll()
    {
        ragdollRecovering = true;
        recoverDelay = 2f;

        float getUpDir = 1f;
        if (ragdoll != null && ragdoll.muscles.Length > 0)
        {
            // The animated body is brought to where the ragdoll lies, then the muscles pull back.
            ragdoll.targetRoot.position = ragdoll.muscles[0].transform.position;
            ragdoll.muscleWeight = 1f;
            ragdoll.internalCollisions = false;
            getUpDir = Vector3.Dot(Vector3.up, ragdoll.muscles[0].transform.forward) < 0f ? -1f : 1f;
        }
        if (anim != null)
        {
            anim.SetInteger("GetUpDir", (int)getUpDir);
            anim.SetInteger("GetUp", 1);
        }
    }

    private float DeltaTime(bool fixedStep)
    {
        Chronos.Timeline timeline = GetComponent<Chronos.Timeline>();
        if (timeline != null)
        {
            return fixedStep ? timeline.fixedDeltaTime : timeline.deltaTime;
        }
        return fixedStep ? Time.fixedDeltaTime : Time.deltaTime;
    }
}
