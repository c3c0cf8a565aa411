/*
 * Ignores PlaySFX calls until startDelay seconds have passed on the "Global Time" clock, then
 * relays each call to the onEvent UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;
using Chronos;

public class PlaySFXOnEvent : MonoBehaviour {

    public UnityEvent onEvent;
    private Clock clock;
    public float startDelay = 3;

    // Use this for initialization
    public void Start () {
        clock = Chronos.Timekeeper.instance.Clock("Global Time"); ;
    }

	// Update is called once per frame
	public void Update () {
        if(startDelay >= 0)
        {
            startDelay -= clock.deltaTime;
        }
	}

    public void PlaySFX()
    {
        // At exactly zero the event already plays; with the default of 3, calls made in the first
        // three seconds are dropped.
        if(startDelay > 0)
        {
            return;
        }

        if (onEvent != null)
        {
            onEvent.Invoke();
        }
    }
}
