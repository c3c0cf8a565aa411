/*
 * Syncs a GameObject's transform through a Bolt state. Without lerping, the state is bound
 * directly to the object's own transform. With lerping, the owner binds its own transform, while
 * other peers bind a separate "Target" helper object. The Transform callback stores the bound
 * transform as target, and Update then eases the visible object toward it each frame using the
 * global Chronos clock. Detached destroys that helper and can unparent attached child entities.
 */
using UnityEngine;

public class NetworkedTransformBehaviour : Bolt.EntityBehaviour<INetworkedTransformState>
{
    public bool detachChildrenEntities;
    public bool lerpTransforms;
    public Transform target;

    public override void Attached()
    {
        if (!lerpTransforms)
        {
            state.SetTransforms(state.Transform, gameObject.transform);
        }
        else
        {
            // A non-owner receives updates into the helper object rather than the visible one.
            // This is what lets Update smooth the movement instead of snapping.
            Transform bound = entity.isOwner ? gameObject.transform : new GameObject(gameObject.name + " Target").transform;
            state.SetTransforms(state.Transform, bound);
            state.AddCallback("Transform", TransformChanged);
        }
    }

    public void TransformChanged()
    {
        // Stores the state's bound transform, which is the helper on remote peers. On the owner
        // this can be the object's own transform.
        target = state.Transform.Transform;
    }

    Chronos.Clock clock;

    void Start()
    {
        clock = Chronos.Timekeeper.instance.Clock("Global Time");
    }

    public float lerpSpeed = 0.9f;

    void Update()
    {
        if (target == null)
        {
            return;
        }

        float deltaTime = clock.deltaTime;

        // Moves a fraction lerpSpeed * deltaTime of the way each frame. At the default 0.9 and 60
        // fps, that is about 1.5 percent per frame.
        transform.position = Vector3.Lerp(transform.position, target.transform.position, lerpSpeed * deltaTime);
        transform.rotation = Quaternion.Slerp(transform.rotation, target.transform.rotation, lerpSpeed * deltaTime);
    }

    public override void Detached()
    {
        if (detachChildrenEntities)
        {
            BoltEntity[] children = gameObject.GetComponentsInChildren<BoltEntity>();
            foreach (BoltEntity child in children)
            {
                if (child != null && child.isAttached)
                {
                    // Unparents attached child entities, so they are no longer children of this
                    // object.
                    child.transform.parent = null;
                }
            }
        }

        // Destroys only a separate helper object, never this object's own transform.
        if (target != null && target != transform)
        {
            Destroy(target.gameObject);
        }

        base.Detached();
    }
}
