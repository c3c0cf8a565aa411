using System.Collections.Generic;
using Chronos;
using UnityEngine;

/// <summary>
/// Plays a timed sequence of key poses (the MovementSequenceElements among its children, unless
/// listed) on target, interpolating position, rotation and scale on the "Global Time" clock.
/// Playing stops at the next element marked pause or at the last element; done is then true.
/// </summary>
public class MovementSequencer : MonoBehaviour
{
    public Transform target;
    public List<MovementSequenceElement> elements = new List<MovementSequenceElement>();
    public bool playOnStart;
    public float time;
    public bool paused;
    public bool done;

    private struct Pose
    {
        public float time;
        public bool pause;
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale;
    }

    private readonly List<Pose> poses = new List<Pose>();
    private float stopTime;
    private bool playing;
    private bool posesTaken;

    /// <summary>
    /// The poses are taken once, on first use, so key objects parented under the target do not
    /// move the keys when the target moves.
    /// </summary>
    private void TakePoses()
    {
        if (posesTaken)
        {
            return;
        }
        posesTaken = true;
        if (target == null)
        {
            target = transform;
        }
        if (elements.Count == 0)
        {
            elements.AddRange(GetComponentsInChildren<MovementSequenceElement>(true));
        }
        elements.Sort((a, b) => a.time.CompareTo(b.time));
        foreach (MovementSequenceElement e in elements)
        {
            poses.Add(new Pose { time = e.time, pause = e.pause, position = e.transform.position, rotation = e.transform.rotation, scale = e.transform.localScale });
        }
    }

    /// <summary>
    /// A sequence set to play on start keeps any pause set on it before then.
    /// </summary>
    private void Start()
    {
        if (playOnStart && !playing)
        {
            Play();
        }
    }

    /// <summary>
    /// Jumps to t and plays on from there.
    /// </summary>
    public void GotoAndPlay(float t)
    {
        time = t;
        paused = false;
        Play();
    }

    private void Play()
    {
        TakePoses();
        done = false;
        playing = true;
        stopTime = poses.Count > 0 ? poses[poses.Count - 1].time : time;
        foreach (Pose p in poses)
        {
            if (p.pause && p.time > time)
            {
                stopTime = p.time;
                break;
            }
        }
        Advance(0f);
    }

    private void Update()
    {
        if (playing && !paused)
        {
            Advance(Timekeeper.instance.Clock("Global Time").deltaTime);
        }
    }

    private void Advance(float dt)
    {
        time += dt;
        if (time >= stopTime)
        {
            // A jump past the stop keeps the time it was given; playing onto it stops exactly there.
            if (dt > 0f) time = stopTime;
            playing = false;
            done = true;
        }
        Apply();
    }

    private void Apply()
    {
        if (poses.Count == 0)
        {
            return;
        }
        Pose from = poses[0];
        Pose to = poses[0];
        for (int i = 0; i < poses.Count; i++)
        {
            to = poses[i];
            if (poses[i].time >= time) break;
            from = poses[i];
        }
        float span = to.time - from.time;
        float f = span > 0f ? Mathf.Clamp01((time - from.time) / span) : 1f;
        target.position = Vector3.Lerp(from.position, to.position, f);
        target.rotation = Quaternion.Slerp(from.rotation, to.rotation, f);
        target.localScale = Vector3.Lerp(from.scale, to.scale, f);
    }
}
