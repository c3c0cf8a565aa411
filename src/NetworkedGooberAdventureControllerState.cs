/*
 * Holds the replicated fields of one adventure goober: plain values set through Set, animator
 * values set through SetMecanim, two NetworkTransform objects, a ragdoll array and four named
 * triggers. Every setter passes its backing field by reference along with a string equal to the
 * property name, so renaming a property means renaming that string too. The getter-only members
 * are built once with the state, and each read returns the same object.
 */
using System;
using Bolt;
using UnityEngine;

/// <summary>
/// The state object Bolt makes for an entity with INetworkedGooberAdventureController, generated from the project's Bolt assets.
/// </summary>
public class NetworkedGooberAdventureControllerState : NetworkState, INetworkedGooberAdventureController
{
    private int _onlineIndex;
    private Vector3 _movement;
    private int _holdingObject;
    private int _expressionFace;
    private Vector3 _ragdollVelocity;
    private Vector3 _ragdollRootPosition;
    /// <summary>
    /// Quaternion fields start at identity because a default Quaternion is all zeros, which is not
    /// a usable rotation. The chest rotation below starts the same way.
    /// </summary>
    private Quaternion _ragdollRootRotation = Quaternion.identity;
    private Vector3 _ragdollChestPosition;
    private Quaternion _ragdollChestRotation = Quaternion.identity;
    private bool _IsGrounded;
    private float _VelocityY;
    private float _DistanceToTarget;
    private float _GetUpSpeed;
    private float _ThrowSpeed;
    private bool _mirrorThrow;
    private int _SwingAnim;

    public NetworkedGooberAdventureControllerState()
    {
        // The ragdoll property has no setter, so the constructor is the only place the array can
        // be made. It holds 15 NetworkedRagdollPart entries, so the valid indexes are 0 to 14.
        ragdoll = ObjectArray<NetworkedRagdollPart>("ragdoll", 15);
    }

    public int onlineIndex
    {
        get { return _onlineIndex; }
        set { Set(ref _onlineIndex, value, "onlineIndex"); }
    }

    public Vector3 movement
    {
        get { return _movement; }
        set { Set(ref _movement, value, "movement"); }
    }

    public int holdingObject
    {
        get { return _holdingObject; }
        set { Set(ref _holdingObject, value, "holdingObject"); }
    }

    public int expressionFace
    {
        get { return _expressionFace; }
        set { Set(ref _expressionFace, value, "expressionFace"); }
    }

    /// <summary>
    /// Both transforms are created with the state and cannot be swapped out. They can only be
    /// changed through the objects themselves.
    /// </summary>
    public NetworkTransform transform { get; } = new NetworkTransform();

    public NetworkTransform PuppetmasterTransform { get; } = new NetworkTransform();

    public NetworkArray_Objects<NetworkedRagdollPart> ragdoll { get; }

    public Vector3 ragdollVelocity
    {
        get { return _ragdollVelocity; }
        set { Set(ref _ragdollVelocity, value, "ragdollVelocity"); }
    }

    public Vector3 ragdollRootPosition
    {
        get { return _ragdollRootPosition; }
        set { Set(ref _ragdollRootPosition, value, "ragdollRootPosition"); }
    }

    public Quaternion ragdollRootRotation
    {
        get { return _ragdollRootRotation; }
        set { Set(ref _ragdollRootRotation, value, "ragdollRootRotation"); }
    }

    public Vector3 ragdollChestPosition
    {
        get { return _ragdollChestPosition; }
        set { Set(ref _ragdollChestPosition, value, "ragdollChestPosition"); }
    }

    public Quaternion ragdollChestRotation
    {
        get { return _ragdollChestRotation; }
        set { Set(ref _ragdollChestRotation, value, "ragdollChestRotation"); }
    }

    /// <summary>
    /// This property and the six after it go through SetMecanim rather than Set. SwingAnim is the
    /// only int among them.
    /// </summary>
    public bool IsGrounded
    {
        get { return _IsGrounded; }
        set { SetMecanim(ref _IsGrounded, value, "IsGrounded"); }
    }

    public float VelocityY
    {
        get { return _VelocityY; }
        set { SetMecanim(ref _VelocityY, value, "VelocityY"); }
    }

    public float DistanceToTarget
    {
        get { return _DistanceToTarget; }
        set { SetMecanim(ref _DistanceToTarget, value, "DistanceToTarget"); }
    }

    public float GetUpSpeed
    {
        get { return _GetUpSpeed; }
        set { SetMecanim(ref _GetUpSpeed, value, "GetUpSpeed"); }
    }

    public float ThrowSpeed
    {
        get { return _ThrowSpeed; }
        set { SetMecanim(ref _ThrowSpeed, value, "ThrowSpeed"); }
    }

    public bool mirrorThrow
    {
        get { return _mirrorThrow; }
        set { SetMecanim(ref _mirrorThrow, value, "mirrorThrow"); }
    }

    /// <summary>
    /// SwingAnim is the one SetMecanim value that NetworkedGooberControllerState lacks. Every other
    /// member matches that class.
    /// </summary>
    public int SwingAnim
    {
        get { return _SwingAnim; }
        set { SetMecanim(ref _SwingAnim, value, "SwingAnim"); }
    }

    /// <summary>
    /// Each trigger pairs a callback property with a method. The method passes the trigger name and
    /// the callback's current value to Trigger, so it uses whatever was assigned when the method is
    /// called.
    /// </summary>
    public Action OnPunching { get; set; }

    public void Punching()
    {
        Trigger("Punching", OnPunching);
    }

    public Action OnKicking { get; set; }

    public void Kicking()
    {
        Trigger("Kicking", OnKicking);
    }

    public Action OnSwing { get; set; }

    public void Swing()
    {
        Trigger("Swing", OnSwing);
    }

    public Action OnFrontflip { get; set; }

    public void Frontflip()
    {
        Trigger("Frontflip", OnFrontflip);
    }
}
