// Stand-in for BoltEntity (Photon Bolt): the script that makes an object networked. Bolt attaches it (BoltNetwork.Instantiate,
// or a scene object when Bolt loads a scene on the server): it gets its network id, attach token, owner and state, and its
// EntityBehaviours get Attached. persistThroughSceneLoads is Bolt's per-prefab setting: such entities outlive Bolt scene loads.
using System.Collections.Generic;
using Bolt;
using UnityEngine;

public class BoltEntity : MonoBehaviour
{
    public bool persistThroughSceneLoads;

    internal bool attached;
    internal bool owner;
    internal bool controlled;
    internal PrefabId prefabId;
    internal IProtocolToken token;
    internal NetworkId id;
    internal NetworkState state;
    // The connection that sent this entity, on the peers that don't own it.
    internal BoltConnection source;
    internal List<EntityBehaviour> behaviours = new List<EntityBehaviour>();

    public bool isAttached { get { return attached; } }

    public bool IsAttached() { return attached; }

    // True on the peer that created the entity (the server for scene objects).
    public bool isOwner { get { return attached && owner; } }

    public IProtocolToken attachToken { get { return token; } }

    public NetworkId networkId { get { return id; } }

    // The owner takes control of its entity (its input is not given to another connection).
    public void TakeControl()
    {
        if (!isOwner)
        {
            Debug.LogError("Only the owner of an attached entity can take control of it: " + name);
            return;
        }
        controlled = true;
    }

    // An entity destroyed without BoltNetwork.Destroy (by its scene, or Object.Destroy) is detached on the way out.
    private void OnDestroy()
    {
        BoltRuntime.Detach(this);
    }

    // The entity of a networked object, as Bolt lets a GameObject stand for its entity.
    public static implicit operator BoltEntity(GameObject gameObject)
    {
        return gameObject ? gameObject.GetComponent<BoltEntity>() : null;
    }
}
