using UnityEngine;

/// <summary>
/// Forwards collisions between two BProcessCollision objects, each phase with both of them and this
/// one's id, to the current GameManagerBase.
/// </summary>
public class BProcessCollision : MonoBehaviour
{
    public string id;

    public void OnCollisionEnter(Collision collision)
    {
        BProcessCollision other = collision.gameObject.GetComponent<BProcessCollision>();
        if (other != null)
        {
            GameManagerBase.instance.BProcessCollisionEnter(this, other, id);
        }
    }

    public void OnCollisionStay(Collision collision)
    {
        BProcessCollision other = collision.gameObject.GetComponent<BProcessCollision>();
        if (other != null)
        {
            GameManagerBase.instance.BProcessCollisionStay(this, other, id);
        }
    }

    public void OnCollisionExit(Collision collision)
    {
        BProcessCollision other = collision.gameObject.GetComponent<BProcessCollision>();
        if (other != null)
        {
            GameManagerBase.instance.BProcessCollisionExit(this, other, id);
        }
    }
}
