using System;
using UnityEngine;

/// <summary>
/// Frame clock of the physics-ball minigames. currentFrame counts finished physics steps; after
/// each step postStepCallback gets that frame (the game's contact and fall checks). While
/// ignoreInput is set (the countdown) the balls' stored inputs are thrown away; otherwise stored
/// inputs are kept for history frames. waitForPlayerInputs is the number of seats sending inputs.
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
    }

    void FixedUpdate()
    {
        // FixedUpdate comes after the previous physics step, so that step is now finished.
        currentFrame++;
        if (postStepCallback != null)
        {
            postStepCallback(currentFrame);
        }

        int keepFrom = ignoreInput ? currentFrame + 1 : currentFrame - history;
        foreach (NetworkedBubbleControllerBehaviour ball in FindObjectsOfType<NetworkedBubbleControllerBehaviour>())
        {
            ball.CleanupOldInputs(keepFrom);
        }
        foreach (FaceballBehaviour ball in FindObjectsOfType<FaceballBehaviour>())
        {
            ball.CleanupOldInputs(keepFrom);
        }
    }
}
