using UnityEngine;

/// <summary>
/// The scene object that holds the AudioManager asset: it ticks the asset every frame (Unity
/// never updates a ScriptableObject), plays the music on its own AudioSource, is where sounds
/// returned to the pool are parented, and tells AudioManager whether split-screen virtual
/// listeners are in use (sounds then play flat).
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AudioManagerContainer : MonoBehaviour
{
    public static AudioManagerContainer instance;

    public AudioManager audioManager;
    public bool useVirtualListeners;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        // Unity wakes an asset when a loaded scene references it; do the same for the held one.
        if (AudioManager.instance == null && audioManager != null)
        {
            audioManager.Awake();
        }
    }

    private void Update()
    {
        if (AudioManager.instance != null)
        {
            AudioManager.instance.Update();
        }
    }
}
