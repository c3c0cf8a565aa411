/*
 * Forwards this object's collision enter, stay and exit callbacks, together with the object and
 * its id, to the GameManagerBase singleton.
 */
using UnityEngine;

public class ProcessCollision : MonoBehaviour
{
    public string id;

    public void OnCollisionEnter(Collision collision)
    {
        GameManagerBase.instance.ProcessCollisionEnter(this.gameObject, collision, id);
    }

    public void OnCollisionStay(Collision collision)
    {
        GameManagerBase.instance.ProcessCollisionStay(this.gameObject, collision, id);
    }

    public void OnCollisionExit(Collision collision)
    {
        GameManagerBase.instance.ProcessCollisionExit(this.gameObject, collision, id);
    }
}
