using UnityEngine;

/// <summary>
/// A thrown object: on its first frame its rigidbody is launched along its forward at speed, with
/// extra lift from the thrower's look angle (positive looks up). It knows the seat that threw it and
/// removes itself after lifetime seconds.
/// </summary>
public class ProjectileBase : MonoBehaviour
{
    public int owner = -1;
    public float speed = 20f;
    public float upSpeed = 2f;
    public float heightModScale = 0.1f;
    public float lifetime = 10f;

    protected float throwHeightMod;

    public void SetPlayer(int player)
    {
        owner = player;
    }

    public void SetThrowHeightMod(float lookAngle)
    {
        throwHeightMod = lookAngle;
    }

    public virtual void Start()
    {
        Rigidbody body = GetComponent<Rigidbody>();
        if (body != null)
        {
            body.velocity = transform.forward * speed + Vector3.up * (upSpeed + throwHeightMod * heightModScale);
        }
        Destroy(gameObject, lifetime);
    }
}
