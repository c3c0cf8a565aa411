/*
 * On the server, keeps one networked instance of prefab alive at this transform and spawns a new
 * one whenever the previous one is destroyed. Holdable prefabs get a token carrying the next free
 * HoldableObject index.
 */
using UnityEngine;

public class PrefabSpawner : MonoBehaviour
{
    public GameObject prefab;
    public GameObject spawned;

    public bool isHoldable = false;

    public void Spawn()
    {
        if(BoltNetwork.isServer == true)
        {
            if(isHoldable == true)
            {
                spawned = (GameObject)BoltNetwork.Instantiate(prefab, new HoldableObjectToken { arrayIndex = HoldableObject.GetNextAvailableIndex() }, transform.position, transform.rotation);
            }
            else
            {
                spawned = (GameObject)BoltNetwork.Instantiate(prefab, transform.position, transform.rotation);
            }
        }
    }

    void Update()
    {
        // Clients never spawn.
        if(BoltNetwork.isServer == true)
        {
            if(spawned == null)
            {
                Spawn();
            }
        }
    }
}
