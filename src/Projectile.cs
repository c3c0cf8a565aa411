using UnityEngine;

/// <summary>
/// A thrown snowball: Impact shows the splat and removes it.
/// </summary>
public class Projectile : ProjectileBase
{
    public GameObject impactVFXPrefab;

    public void Impact()
    {
        if (impactVFXPrefab != null)
        {
            Instantiate(impactVFXPrefab, transform.position, Quaternion.identity);
        }
        Destroy(gameObject);
    }
}
