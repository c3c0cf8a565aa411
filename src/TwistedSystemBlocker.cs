/*
 * Shows exactly one of two objects, the up or the down one, according to the state passed to
 * SetState, and records that state.
 */
using UnityEngine;

public class TwistedSystemBlocker : MonoBehaviour {
    public bool isUp;

    public int index = -1;
    public GameObject upGameObject;
    public GameObject downGameObject;
    public void SetState(bool isUp) {
        this.isUp = isUp;
        if(isUp) {
            upGameObject.SetActive(true);
            downGameObject.SetActive(false);
        } else {
            upGameObject.SetActive(false);
            downGameObject.SetActive(true);
        }
    }
}
