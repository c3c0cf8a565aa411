/*
 * When the networked entity attaches, this spawns the assigned effect prefab at the entity's
 * position and rotation.
 */
using UnityEngine;
using Bolt;

public class BoltEntityAttachVFX : EntityBehaviour
{
    public GameObject detachVFX;
    public override void Attached()
    {
        DLog.Log("Attached VFX");
        base.Attached();
        GameObject.Instantiate(detachVFX,this.transform.position,this.transform.rotation);
    }
}
