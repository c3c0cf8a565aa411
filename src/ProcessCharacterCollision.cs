/*
 * Holds an id string and receives collision-enter callbacks without acting on them.
 */
using UnityEngine;

public class ProcessCharacterCollision : MonoBehaviour {

    public string id;

    public void OnCollisionEnter(Collision collision)
    {
    }
}
