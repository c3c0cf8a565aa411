/*
 * Declares the networked state of the adventure goober, which Bolt replicates from the entity's
 * owner to the other peers. Each trigger is a method that fires it, plus an Action named On and
 * that name, which is assigned to react when the trigger fires.
 */
using System;
using Bolt;
using UnityEngine;

/// <summary>
/// Bolt state of the adventure goober, generated from the project's Bolt assets.
/// </summary>
public interface INetworkedGooberAdventureController : IState
{
    int onlineIndex { get; set; }
    Vector3 movement { get; set; }
    int holdingObject { get; set; }
    int expressionFace { get; set; }
    NetworkTransform transform { get; }
    NetworkTransform PuppetmasterTransform { get; }
    NetworkArray_Objects<NetworkedRagdollPart> ragdoll { get; }
    Vector3 ragdollVelocity { get; set; }
    Vector3 ragdollRootPosition { get; set; }
    Quaternion ragdollRootRotation { get; set; }
    Vector3 ragdollChestPosition { get; set; }
    Quaternion ragdollChestRotation { get; set; }
    bool IsGrounded { get; set; }
    float VelocityY { get; set; }
    float DistanceToTarget { get; set; }
    float GetUpSpeed { get; set; }
    float ThrowSpeed { get; set; }
    bool mirrorThrow { get; set; }
    /// <summary>
    /// SwingAnim is the one member that the standard goober's state lacks.
    /// </summary>
    int SwingAnim { get; set; }
    Action OnPunching { get; set; }
    void Punching();
    Action OnKicking { get; set; }
    void Kicking();
    Action OnSwing { get; set; }
    void Swing();
    Action OnFrontflip { get; set; }
    void Frontflip();
}
