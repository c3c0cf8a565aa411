using UnityEngine;

/// <summary>
/// A floor block that crumbles once a goober touches it. The server steps the crumble every
/// stepTime seconds and sends each step to everyone (CrumblingTiles_TileEvent, which reaches
/// Activate(count) through the game manager); after steps steps the block vanishes. index is the
/// block's place in the game manager's list.
/// </summary>
public class DisappearingBlock : MonoBehaviour
{
    public int index;
    public int steps = 3;
    public float stepTime = 0.5f;

    public bool activated;
    public int count;
    public bool doneOnceThisFrame;

    private float stepTimer;
    private Vector3 baseScale;

    void Awake()
    {
        baseScale = transform.localScale;
    }

    /// <summary>
    /// A goober touched the block: it starts crumbling.
    /// </summary>
    public void Activate()
    {
        if (activated)
        {
            return;
        }
        activated = true;
        stepTimer = stepTime;
        AudioManager.instance.PlayCrumblingBlock(transform);
    }

    /// <summary>
    /// The crumble has reached step count (sent by the server); the last step removes the block.
    /// </summary>
    public void Activate(int count)
    {
        activated = true;
        if (count <= this.count)
        {
            return;
        }
        this.count = count;
        if (count >= steps)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Something stands on the block; counted once per frame however many goobers touch it.
    /// </summary>
    public void OnStay()
    {
        if (doneOnceThisFrame)
        {
            return;
        }
        doneOnceThisFrame = true;
        Activate();
    }

    void Update()
    {
        if (!activated || count >= steps || !BoltNetwork.isServer)
        {
            return;
        }

        stepTimer -= Time.deltaTime;
        if (stepTimer <= 0f)
        {
            stepTimer = stepTime;
            CrumblingTiles_TileEvent evnt = CrumblingTiles_TileEvent.Create();
            evnt.index = index;
            evnt.numSteps = count + 1;
            evnt.Send();
        }
    }

    void LateUpdate()
    {
        doneOnceThisFrame = false;
        // The block shrinks a little with each crumble step.
        transform.localScale = baseScale * (1f - (float)Mathf.Min(count, steps) / (steps + 1));
    }
}
