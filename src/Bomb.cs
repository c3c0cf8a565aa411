/*
 * Explode runs at most once per bomb: it spawns the effect, plays the sound, scans every
 * CharacterControllerBase and pushes those within radius, then destroys the bomb object.
 */
using UnityEngine;

/// <summary>
/// A thrown bomb that explodes on contact: goobers within radius are blown away (arena goobers take
/// damage), and the bomb is gone.
/// </summary>
public class Bomb : MonoBehaviour
{
    public GameObject explosionPrefab;
    public float radius = 4f;
    public float force = 30f;
    public float upForce = 10f;
    public int damage = 50;

    private bool exploded;

    public void Explode(Vector3 normal)
    {
        // Guards against a second call, for example two contacts in one step, before the deferred
        // Destroy takes effect.
        if (exploded)
        {
            return;
        }
        exploded = true;

        if (explosionPrefab != null)
        {
            Instantiate(explosionPrefab, transform.position, normal != Vector3.zero ? Quaternion.LookRotation(normal) : Quaternion.identity);
        }
        AudioManager.instance.PlayExplosionSound(transform);

        foreach (CharacterControllerBase c in FindObjectsOfType<CharacterControllerBase>())
        {
            Vector3 away = c.transform.position - transform.position;
            if (away.magnitude > radius)
            {
                continue;
            }
            // The horizontal push doesn't fall off with distance inside radius: with force 30 and
            // upForce 10, a goober 2 units east gets (30, 10, 0).
            Vector3 push = away.normalized * force + Vector3.up * upForce;
            PhysicalCharacterControllerFPS fps = c as PhysicalCharacterControllerFPS;
            if (fps != null)
            {
                fps.TakeDamage(damage, push.x, push.y, push.z);
            }
            else
            {
                c.EnterRagdoll(push);
            }
        }
        Destroy(gameObject);
    }
}
