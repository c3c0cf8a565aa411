/*
 * Counts fuseTime down each frame; in the frame it reaches zero it spawns the effect, plays the
 * sound, claims the targets in range and destroys itself, so the burst runs once.
 */
using UnityEngine;

/// <summary>
/// A dropped paint bomb: after fuseTime it bursts, giving every target within radius the dropping
/// seat's colour and ownership.
/// </summary>
public class PaintBomb : MonoBehaviour
{
    public int owner = -1;
    public float fuseTime = 2f;
    public float radius = 3f;
    public GameObject explosionPrefab;

    public void SetPlayer(int player)
    {
        owner = player;
    }

    void Update()
    {
        fuseTime -= Time.deltaTime;
        if (fuseTime > 0f)
        {
            return;
        }

        if (explosionPrefab != null)
        {
            Instantiate(explosionPrefab, transform.position, Quaternion.identity);
        }
        AudioManager.instance.PlayExplosionSound(transform, owner);

        // An owner of -1, or one past the end of the player list, still bursts and plays the sound
        // but claims no target.
        if (owner >= 0 && owner < PlayerManager.instance.players.Count)
        {
            foreach (TargetVFX target in FindObjectsOfType<TargetVFX>())
            {
                // The test is inclusive: with radius 3, a target exactly 3 units away is claimed,
                // and a target with no renderer r is skipped.
                if (Vector3.Distance(target.transform.position, transform.position) <= radius && target.r != null)
                {
                    target.r.material.color = PlayerManager.instance.players[owner].playerColor;
                    target.owner = owner;
                    target.Glow();
                }
            }
        }
        Destroy(gameObject);
    }
}
