using UnityEngine;

/// <summary>
/// Scales a music source by the music volume from the options, keeping the volume the track was
/// created with as its base. With update set it follows option changes every frame.
/// </summary>
public class MusicVolume : MonoBehaviour
{
    public bool update;

    private AudioSource source;
    private float baseVolume;
    private bool initialized;

    /// <summary>
    /// Callers run this right after AddComponent and Unity runs it again before the first
    /// Update, so the base volume is taken only once.
    /// </summary>
    public void Start()
    {
        if (!initialized)
        {
            source = GetComponent<AudioSource>();
            if (source == null)
            {
                return;
            }
            baseVolume = source.volume;
            initialized = true;
        }
        Apply();
    }

    private void Update()
    {
        if (update && initialized)
        {
            Apply();
        }
    }

    private void Apply()
    {
        source.volume = baseVolume * AudioManager.instance.gameMusicVolume;
    }
}
