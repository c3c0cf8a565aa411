using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rewind data of a networked physics ball: the smoothed visual proxy that follows its rigidbody,
/// and the body state stored for frames where the game moved it by hand (a respawn), so a
/// resimulation of that frame starts from there.
/// </summary>
public class PhysicsRewindData : MonoBehaviour
{
    /// <summary>
    /// The rigidbody's state at the end of one physics frame.
    /// </summary>
    public class FrameState
    {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 velocity;
        public Vector3 angularVelocity;
    }

    public NetworkedPhysicsProxy proxy;
    public GameObject proxyPrefab;
    public Dictionary<int, FrameState> frameOverrides = new Dictionary<int, FrameState>();
    /// <summary>
    /// How many frames of overrides are kept.
    /// </summary>
    public int history = 120;

    void Awake()
    {
        if (proxy == null)
        {
            GameObject proxyObject = proxyPrefab != null ? Instantiate(proxyPrefab) : new GameObject(name + " Proxy");
            proxy = proxyObject.GetComponent<NetworkedPhysicsProxy>();
            if (proxy == null)
            {
                proxy = proxyObject.AddComponent<NetworkedPhysicsProxy>();
            }
        }
        proxy.rigidbodyTarget = GetComponent<Rigidbody>();
        proxy.transform.position = transform.position;
        proxy.transform.rotation = transform.rotation;
    }

    public void StoreFrameOverrides(int frame)
    {
        Rigidbody body = GetComponent<Rigidbody>();
        frameOverrides[frame] = new FrameState
        {
            position = transform.position,
            rotation = transform.rotation,
            velocity = body != null ? body.velocity : Vector3.zero,
            angularVelocity = body != null ? body.angularVelocity : Vector3.zero
        };

        List<int> old = new List<int>();
        foreach (int f in frameOverrides.Keys)
        {
            if (f < frame - history)
            {
                old.Add(f);
            }
        }
        foreach (int f in old)
        {
            frameOverrides.Remove(f);
        }
    }
}
