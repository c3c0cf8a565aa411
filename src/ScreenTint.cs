/*
 * Sends the camera image through the effect material every frame, in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScreenTint : MonoBehaviour
{
    public Material effect;

    // pass image through post effect
    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(source, destination, effect);
    }
}
