using Chronos;
using UnityEngine;

/// <summary>
/// Drives the "Global Time" clock that game logic runs on: paused stops it, and its time scale
/// eases toward targetTimeScale (for slow motion), covering lerpSpeed × dt of the gap each frame.
/// </summary>
public class GameTimeManager : MonoBehaviour
{
    public static GameTimeManager instance;

    public bool paused;
    public float targetTimeScale = 1f;
    public float lerpSpeed = 10f;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
        Clock clock = Timekeeper.instance.Clock("Global Time");
        clock.paused = paused;
        // Time.deltaTime is not scaled by the clock, so easing goes on while the clock is slowed.
        clock.localTimeScale = Mathf.Lerp(clock.localTimeScale, targetTimeScale, lerpSpeed * Time.deltaTime);
    }
}
