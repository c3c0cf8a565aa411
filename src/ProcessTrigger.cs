using UnityEngine;

/// <summary>
/// Forwards every trigger phase, together with this object and its id, to the current
/// GameManagerBase.
/// </summary>
public class ProcessTrigger : MonoBehaviour
{
    public string id;

    public void OnTriggerEnter(Collider other)
    {
        GameManagerBase.instance.ProcessTriggerEnter(this.gameObject, other, id);
    }

    public void OnTriggerStay(Collider other)
    {
        GameManagerBase.instance.ProcessTriggerStay(this.gameObject, other, id);
    }

    public void OnTriggerExit(Collider other)
    {
        GameManagerBase.instance.ProcessTriggerExit(this.gameObject, other, id);
    }
}
