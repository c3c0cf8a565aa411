/*
 * Leaves a trail of trigger box colliders behind the object so contact with its path can be
 * detected. Update adds a segment when none exists or the object has moved more than maxDistance
 * from the newest one. It ages every segment by the Chronos timeline's deltaTime and destroys each
 * one when its lifetime runs out. Each segment spans from the previous segment's centre to the new
 * position.
 */
using System.Collections.Generic;
using Chronos;
using UnityEngine;
using System;

[RequireComponent(typeof(Timeline))]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(Mesh))]
public class TrailRendererCollider : MonoBehaviour {
    private Timeline timeline;
    public float maxDistance = 1f;
    public float time = 1f;

    public float startWidth = 1f;
    public float endWidth = 1f;


    public List<Segment> segments = new List<Segment>();

    public int playerOwner = -1;

    // Start is called before the first frame update
    void Start() {
        
        timeline = GetComponent<Timeline>();
    }

    // Update is called once per frame
    void Update() {
        float dt = timeline.deltaTime;
        if(segments.Count == 0) {
            CreateSegment(transform.position);
        }else if(Vector3.Distance(transform.position, segments[segments.Count-1].GetPosition()) > maxDistance) {
            CreateSegment(transform.position);
        }

        // Walks backwards so RemoveAt does not skip the element after a removed one.
        for(int i = segments.Count - 1; i >= 0; i--) {
            segments[i].lifetime -= dt;
            if(segments[i].lifetime <= 0f) {
                segments[i].Destroy();
                segments.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Destroys the collider objects so none outlive a disabled trail.
    /// </summary>
    void OnDisable() {
        for(int i = segments.Count - 1; i >= 0; i--) {
            if(segments[i].collider != null) {
                segments[i].Destroy();
            }
        }
        segments.Clear();
    }

    private void CreateSegment(Vector3 pos) {
        Segment seg = new Segment();
        // top and bot sit startWidth/2 above and below, so the box height equals startWidth; e.g.
        // 1 gives a box one unit high.
        seg.top = new Vector3(transform.position.x, transform.position.y + startWidth/2f, transform.position.z);
        seg.bot = new Vector3(transform.position.x, transform.position.y - startWidth/2f, transform.position.z);

        seg.lifetime = time;

        GameObject segGO = new GameObject("Trail Collider Segment");
        ProcessTrigger p = segGO.AddComponent<ProcessTrigger>();
        // The trigger id carries the owner index, e.g. owner 2 gives "Ragdoll_2".
        p.id = "Ragdoll_" + playerOwner;
        seg.collider = segGO.AddComponent<BoxCollider>();
        seg.collider.isTrigger = true;

        if(segments.Count > 0) { 
            seg.AlignBetween(segments[segments.Count-1].GetPosition(), pos);
        } else {
            // The first segment has zero length along the path.
            seg.AlignBetween(pos, pos);
        }
        segments.Add(seg);
    }
}

[Serializable]
public class Segment { 
    [SerializeField]
    public Vector3 top;
    [SerializeField]
    public Vector3 bot;

    public BoxCollider collider;

    [SerializeField]
    public float lifetime = 1f;

    /// <summary>
    /// collider must be set first. Centres the box between the two points and turns it to face end,
    /// so its depth along the path is their distance and its width is fixed at 0.5.
    /// </summary>
    public void AlignBetween(Vector3 start, Vector3 end) {
        collider.transform.position = Vector3.Lerp(start, end, 0.5f);
        collider.transform.LookAt(end);
        collider.size = new Vector3(0.5f, Vector3.Distance(top, bot), Vector3.Distance(start, end));
    }

    public Vector3 GetPosition() {
        return Vector3.Lerp(top, bot, 0.5f);
    }

    public void Destroy() {
        UnityEngine.Object.Destroy(collider.gameObject);
    }
}
