using System;
using UnityEngine;

/// <summary>
/// Frame clock and physics step of the physics-ball minigames: while it runs, Unity's own step is off and each fixed
/// step is one frame: the balls poll their owners' inputs for it (unless ignoreInput is set, as during the countdown,
/// when stored inputs are thrown away), physics steps, then postStepCallback gets the frame (the game's contact and
/// fall checks). Stored inputs are kept for history frames. waitForPlayerInputs is the number of seats sending inputs.
/// </summary>
public class PhysicsManager : MonoBehaviour
{
    private static PhysicsManager current;

    public static PhysicsManager instance
    {
        get
        {
            if (current == null)
            {
                current = new GameObject("PhysicsManager").AddComponent<PhysicsManager>();
            }
            return current;
        }
    }

    public int currentFrame;
    public bool ignoreInput;
    public int waitForPlayerInputs;
    public Action<int> postStepCallback;
    public int history = 120;

    void Awake()
    {
        if (current == null)
        {
            current = this;
        }
        Physics.autoSimulation = false;
    }

    void OnDestroy()
    {
        Physics.autoSimulation = true;
    }

    void FixedUpdate()
    {
        currentFrame++;
        NetworkedBubbleControllerBehaviour[] bubbles = FindObjectsOfType<NetworkedBubbleControllerBehaviour>();
        FaceballBehaviour[] faceballs = FindObjectsOfType<FaceballBehaviour>();
        if (!ignoreInput)
        {
            foreach (NetworkedBubbleControllerBehaviour ball in bubbles)
            {
                ball.PollPhysicsInputs(currentFrame);
            }
            foreach (FaceballBehaviour ball in faceballs)
            {
                ball.PollPhysicsInputs(currentFrame);
            }
        }

        Physics.Simulate(Time.fixedDeltaTime);
        if (postStepCallback != null)
        {
            postStepCallback(currentFrame);
        }

        int keepFrom = ignoreInput ? currentFrame + 1 : currentFrame - history;
        foreach (NetworkedBubbleControllerBehaviour ball in bubbles)
        {
            ball.CleanupOldInputs(keepFrom);
        }
        foreach (FaceballBehaviour ball in faceballs)
        {
            ball.CleanupOldInputs(keepFrom);
        }
    }
}
