using UnityEngine;

/// <summary>
/// A prop that reacts to goober punches: it counts them, plays a hit sound and, when set, spawns
/// punchVFXPrefab where it was hit.
/// </summary>
public class Punchable : MonoBehaviour
{
    public GameObject punchVFXPrefab;
    public int timesPunched;

    public void OnPunch()
    {
        timesPunched++;
        AudioManager.instance.PlayGetHit(transform);
        if (punchVFXPrefab != null)
        {
            Instantiate(punchVFXPrefab, transform.position, Random.rotation);
        }
    }
}
