/*
 * Starts a rumble sound from AudioManager at Start and moves that sound object onto this transform
 * every frame. The sound object is destroyed together with this component. A separate optional
 * countdown fires the sfx event once.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlaySFXAdventureRock : MonoBehaviour
{
    public bool playOnStart = true;
    public bool playAfterTime = false;
    private bool played = false;
    public float delay = 0;
    private GameObject audioClip;

    public UnityEvent sfx;

    public void Start()
    {
        if (playOnStart == true)
        {
			// Only the rumble plays at start; the sfx event is not invoked on this path.
			audioClip = AudioManager.instance.PlayRockRumbleFake3DAdventure(transform);
        }
    }

    public void Update()
    {
		if (audioClip != null)
		{
			audioClip.transform.position = transform.position;
		}
        if (playAfterTime == true)
        {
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

	public void OnDestroy()
	{
		if (audioClip != null)
		{
			// Destroys the sound object so it does not keep playing after its source is gone.
			Destroy(audioClip.gameObject);
		}
	}
}
