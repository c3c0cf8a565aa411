using UnityEngine;

/// <summary>
/// A holdable that falls under gravity only while nobody holds it, and remembers the seat that
/// held it last (-1 until someone picks it up).
/// </summary>
public class HoldableObjectGravity : HoldableObject
{
    public int lastPlayerHolding = -1;

    public virtual void Update()
    {
        Rigidbody body = GetComponent<Rigidbody>();
        if (body != null)
        {
            body.useGravity = holder == null;
        }
    }

    public override void PickupObject()
    {
        base.PickupObject();
        if (holder != null)
        {
            int seat = PlayerManager.instance.GetOnlineIndexFromController(holder.transform.root.gameObject);
            if (seat != -1)
            {
                lastPlayerHolding = seat;
            }
        }
    }

    public override void DropObject()
    {
        base.DropObject();
        Rigidbody body = GetComponent<Rigidbody>();
        if (body != null)
        {
            body.useGravity = true;
        }
    }
}
