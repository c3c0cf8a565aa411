using UnityEngine;
using Chronos;
public class ConstantMotion : MonoBehaviour
{
    public Vector3 speed;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Without a Bolt entity the object moves locally; with one, only the owner moves it so
        // proxies follow replicated state.
        var bolt = GetComponent<BoltEntity>();
        if(bolt == null)
        {
            transform.position += speed * Timekeeper.instance.Clock("Global Time").deltaTime;
            return;
        }
        if (bolt.isOwner)
        {
            transform.position += speed * Timekeeper.instance.Clock("Global Time").deltaTime;
        }
    }
}
