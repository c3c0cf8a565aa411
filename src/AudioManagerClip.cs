using UnityEngine;

/// <summary>
/// One sound made by AudioManager: its AudioSource, the transform it follows (trans) and whether
/// it removes itself once its clip has played through (destroyWithTimer; looping sounds and music
/// clear it and live until someone stops them).
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AudioManagerClip : MonoBehaviour
{
    public Transform trans;
    public bool destroyWithTimer = true;

    private AudioSource _source;

    public AudioSource source
    {
        get
        {
            if (_source == null)
            {
                _source = GetComponent<AudioSource>();
            }
            return _source;
        }
    }

    private void Update()
    {
        if (trans != null)
        {
            transform.position = trans.position;
        }

        // AudioManager plays the source as soon as it has set it up, so a source that has stopped
        // has played its clip through.
        if (destroyWithTimer && !source.isPlaying)
        {
            Destroy(gameObject);
        }
    }
}
