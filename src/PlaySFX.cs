/*
 * Plays a sound through an inspector-wired UnityEvent, either at Start, once after a countdown on
 * the Chronos "Global Time" clock, or both, since the two flags are independent.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlaySFX : MonoBehaviour {

    public bool playOnStart = true;
    public bool playAfterTime = false;
    private bool played = false;
    public float delay = 0;

    public UnityEvent sfx;

    public void  Start()
    {
        if(playOnStart == true)
        {
            if (sfx != null)
            {
                sfx.Invoke();
            }
        }
    }

   public void Update()
    {
        if(playAfterTime == true)
        {
            // The countdown uses the global clock, so slowing or pausing that clock stretches the
            // wait.
            delay -= Chronos.Timekeeper.instance.Clock("Global Time").deltaTime;
            if (delay <= 0 && played == false)
            {
                played = true;
                if (sfx != null)
                {
                    sfx.Invoke();
                }
            }
        }
    }
}
