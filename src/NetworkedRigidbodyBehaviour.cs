/*
 * On attach, binds the entity's replicated transform to this object's Transform, so Bolt syncs its
 * position and rotation, and logs the network id.
 */
using UnityEngine;
using Bolt;

[RequireComponent(typeof(BoltEntity))]
public class NetworkedRigidbodyBehaviour : Bolt.EntityBehaviour<INetworkedRigidbody>
{
    public override void Attached()
    {
        state.SetTransforms(state.transform, transform);
        Debug.Log("NetworkID: " + entity.networkId);
    }

    public void Start()
    {
    }

    public void VelocityChanged()
    {
    }

    public void FixedUpdate()
    {
        if (!entity.IsAttached())
        {
            return;
        }
    }
}
