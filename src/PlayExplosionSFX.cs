/*
 * Logs the name of its GameObject once, when it starts.
 */
using UnityEngine;

public class PlayExplosionSFX : MonoBehaviour {

    public void Start()
    {
        Debug.Log("PlayExplosionSFX: " + this.gameObject.name);
    }
}
