using UnityEngine;

/// <summary>
/// A claimable target or tile: its index among the game's targets, the seat that owns it (-1 for
/// none) and the renderer that shows the owner's colour. Glow flashes it, fading over glowTime.
/// </summary>
public class TargetVFX : MonoBehaviour
{
    public int index;
    public int owner = -1;
    public Renderer r;
    public float glowTime = 0.5f;

    private float glow;

    void Awake()
    {
        if (r == null)
        {
            r = GetComponent<Renderer>();
        }
    }

    public void Glow()
    {
        glow = 1f;
        ShowGlow();
    }

    void Update()
    {
        if (glow > 0f)
        {
            glow = Mathf.Max(0f, glow - Time.deltaTime / glowTime);
            ShowGlow();
        }
    }

    private void ShowGlow()
    {
        if (r != null)
        {
            r.material.SetFloat("_GlowStrength", glow);
        }
    }
}
