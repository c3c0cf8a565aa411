/*
 * When the networked entity detaches, this spawns the assigned effect prefab at the entity's
 * position and rotation, if one is set.
 */
using UnityEngine;
using Bolt;

public class BoltEntityDetachVFX : EntityBehaviour
{
    public GameObject detachVFX;
    public override void Detached()
    {
        base.Detached();
        if(detachVFX != null)
        {
            GameObject.Instantiate(detachVFX,this.transform.position,this.transform.rotation);
        }
    }
}
