using UnityEngine;

/// <summary>
/// Full-screen death effect of a player camera; its material's _Percent and _ColorOverlayPercent
/// are driven by the game.
/// </summary>
public class DeathScreenEffect : MonoBehaviour
{
    public Material effect;

    // pass image through post effect
    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(source, destination, effect);
    }
}
