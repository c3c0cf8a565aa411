/*
 * Sets a totem's face from the integer in its attach token when the entity attaches, and spawns a
 * visual effect two units above it on detach.
 */
using UnityEngine;
using Bolt;
using UdpKit;

[RequireComponent(typeof(BoltEntity))]
public class NetworkedTotemBehaviour : EntityBehaviour<INetworkedRigidbody>
{
    public GameObject vfxPrefab;

    public override void Attached()
    {
        int index = ((IntToken)entity.attachToken).value;
        GetComponent<TotemFace>().SetFaceAnimation(index);
    }

    public override void Detached()
    {
        base.Detached();
        
        Instantiate(vfxPrefab, transform.position + Vector3.up * 2, transform.rotation);
    }
}
