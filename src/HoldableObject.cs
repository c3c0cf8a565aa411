using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An object goobers can pick up. Every holdable has an index that is the same on all peers (the
/// arrayIndex of its attach token), so a held object can be named over the network; the static
/// list finds an object by that index. The holder moves it; this class tracks who holds it.
/// </summary>
public class HoldableObject : Bolt.EntityBehaviour
{
    public static List<HoldableObject> holdableObjects = new List<HoldableObject>();

    /// <summary>
    /// The number of indices handed out or registered so far; the next free index.
    /// </summary>
    public static int total;

    public int index = -1;
    public GameObject holder;
    public bool holdable = true;

    /// <summary>
    /// Hands out the next index for a holdable about to be spawned.
    /// </summary>
    public static int GetNextAvailableIndex()
    {
        return total++;
    }

    /// <summary>
    /// The live holdable with that index, or null.
    /// </summary>
    public static HoldableObject GetObjectByID(int id)
    {
        if (id < 0 || id >= holdableObjects.Count)
        {
            return null;
        }
        HoldableObject found = holdableObjects[id];
        return found != null ? found : null;
    }

    /// <summary>
    /// Forgets every holdable, for a new scene.
    /// </summary>
    public static void Reset()
    {
        holdableObjects.Clear();
        total = 0;
    }

    public override void Attached()
    {
        base.Attached();

        int tokenIndex = -1;
        if (entity.attachToken is HoldableObjectToken objectToken)
        {
            tokenIndex = objectToken.arrayIndex;
        }
        else if (entity.attachToken is HoldableHeadToken headToken)
        {
            tokenIndex = headToken.arrayIndex;
            // A goober head is dealt to a player, and takes that player's colour.
            GetComponentInChildren<SetHeadColor>().player = headToken.onlineIndex;
        }
        Register(tokenIndex >= 0 ? tokenIndex : GetNextAvailableIndex());
    }

    public override void Detached()
    {
        base.Detached();
        Unregister();
    }

    public void Start()
    {
        // An object that is not a Bolt entity never attaches; it takes a local index.
        if (index == -1 && GetComponent<BoltEntity>() == null)
        {
            Register(GetNextAvailableIndex());
        }
    }

    public void OnDestroy()
    {
        Unregister();
    }

    public virtual void PickupObject()
    {
        AudioManager.instance.PlayPickup(transform);
    }

    public virtual void DropObject()
    {
        AudioManager.instance.PlayDrop(transform);
    }

    private void Register(int newIndex)
    {
        Unregister();
        index = newIndex;
        while (holdableObjects.Count <= index)
        {
            holdableObjects.Add(null);
        }
        holdableObjects[index] = this;
        if (total <= index)
        {
            total = index + 1;
        }
    }

    private void Unregister()
    {
        if (index >= 0 && index < holdableObjects.Count && ReferenceEquals(holdableObjects[index], this))
        {
            holdableObjects[index] = null;
        }
    }
}
