/*
 * A networked Bolt ball entity that caches its Rigidbody and a physics proxy when it attaches, and
 * recolors itself when the networked color changes. Only the owner polls input. Polling sends a
 * command to the server for the current physics frame and records it in localInputs, keyed by
 * frame. CleanupOldInputs later drops entries older than a given frame, and the proxy object is
 * destroyed along with this one.
 */
using System.Collections.Generic;
using UnityEngine;

public class FaceballBehaviour : Bolt.EntityBehaviour<INetworkedFaceball>
{
    [ Header ( "----- Movement -----" ) ]
    public Vector3 movement;
    
    public Dictionary<int, PhysicsInputState> localInputs = new Dictionary<int, PhysicsInputState> ();

    public float moveSpeed = 10.0f;

    public float forceScale = 80.0f;
    public float maxSpeed = 100.0f;
    public float deceleration = 10;

    public Dictionary<int, InputState> inputs = new Dictionary<int, InputState> ();

    public List<Vector2> queue = new List<Vector2> ();

    public Vector2 inputVector;
    public bool dash;

    public float latencyInterp = 0.75f;

    public Rigidbody r;

    public bool receivedFirstState;

    public int emptyInputs;
    public int nonEmptyInputs;

    public NetworkedPhysicsProxy proxy;

    public override void Attached()
    {
        base.Attached ();
        r = GetComponent<Rigidbody> ();

        // The proxy comes from the PhysicsRewindData on the same object, so that component must
        // exist when the entity attaches.
        proxy = GetComponent<PhysicsRewindData> ().proxy;

        state.AddCallback ( "color", ColorChanged );
    }

    public void Start()
    {
    }

    public void ColorChanged () 
    {
        // state.color indexes PlayerManager's color list, so it must lie within that list's range.
        GetComponent <SetColor> ().UpdateColor ( PlayerManager.instance.colors[state.color].color );
    }

    public void OnDestroy()
    {
        if ( proxy != null )
        {
            Destroy ( proxy.gameObject );
        }
    }

    public void FixedUpdate()
    {
    }

    public InputState last;
    public void PollPhysicsInputs ( int frame )
    {
        if ( !entity.isOwner )
        {
            return;
        }

        Vector2 moveAxis = new Vector2 ();

        // send input
        var e = PhysicsInputCommand.Create ( Bolt.GlobalTargets.OnlyServer );
        e.onlineIndex = 4;
        // Takes PhysicsManager's current frame rather than the frame argument, and StoreLocalInput
        // uses this value as the dictionary key.
        e.frame = PhysicsManager.instance.currentFrame;
        e.inputDir = moveAxis;
        e.dash = dash;

        e.Send ();

        // store input in dictionary I guess???????
        StoreLocalInput ( e );
        ApplyLocalInput ( e );
    }
    public void ApplyLocalInput ( PhysicsInputCommand e )
    {
    }
    public void ApplyLocalInput ( int frame )
    {
        if ( !localInputs.ContainsKey ( frame ) )
        {
            return;
        }

        PhysicsInputState i = localInputs[frame];
    }

    public void ApplyLocalInput ( PhysicsInputState e )
    {
        Vector2 moveAxis = e.inputDir;
    }

    public void ApplyServerInput ( PhysicsInputState e )
    {
        Vector2 moveAxis = e.inputDir;
    }

    public void StoreLocalInput ( PhysicsInputCommand e )
    {
        // The first input stored for a frame is kept, and later commands for the same frame are
        // ignored.
        if ( localInputs.ContainsKey ( e.frame ) )
        {
            return;
        }

        localInputs.Add ( e.frame, new PhysicsInputState ()
        {
            onlineIndex = e.onlineIndex,
            inputDir = e.inputDir,
            dash = e.dash,
            frame = e.frame
        } );
    }

    public void CleanupOldInputs ( int frame )
    {
        // Copies the kept entries into a new dictionary because removing entries during the
        // foreach would throw. With frame 10, inputs for frames 8 and 9 are dropped.
        Dictionary<int, PhysicsInputState> c = new Dictionary<int, PhysicsInputState> ();

        foreach ( var kv in localInputs )
        {
            //Keep inputs from the given frame onwards
            if ( kv.Value.frame >= frame )
            {
                c.Add ( kv.Key, kv.Value );
            }
        }

        localInputs = c;
    }
}
