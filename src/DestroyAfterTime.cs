using UnityEngine;

/// <summary>
/// Destroys its object once time seconds have run while not paused (and while enabled).
/// </summary>
public class DestroyAfterTime : MonoBehaviour
{
    public float time = 2f;
    public bool paused;

    void Update()
    {
        if (paused)
        {
            return;
        }
        time -= Time.deltaTime;
        if (time <= 0f)
        {
            Destroy(gameObject);
        }
    }
}
