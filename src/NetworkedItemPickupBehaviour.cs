/*
 * Item pickup entity behaviour that only runs Bolt's base attach step.
 */
using UnityEngine;
using Bolt;

public class NetworkedItemPickupBehaviour : Bolt.EntityBehaviour<INetworkedItemPickup>
{
    public override void Attached()
    {
        base.Attached();
    }

    void Start()
    {
    }

    void Update()
    {
    }
}
