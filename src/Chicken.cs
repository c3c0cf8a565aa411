using UnityEngine;

/// <summary>
/// Marks an adventure chicken (counted in the coop, splashes in water, removed by respawn
/// volumes); it clucks now and then.
/// </summary>
public class Chicken : MonoBehaviour
{
    public Vector2 cluckInterval = new Vector2(3f, 8f);

    private float cluckTimer;

    void Start()
    {
        cluckTimer = Random.Range(cluckInterval.x, cluckInterval.y);
    }

    void Update()
    {
        cluckTimer -= Time.deltaTime;
        if (cluckTimer <= 0f)
        {
            cluckTimer = Random.Range(cluckInterval.x, cluckInterval.y);
            AudioManager.instance.PlayChickenSound_Adventure(transform);
        }
    }
}
