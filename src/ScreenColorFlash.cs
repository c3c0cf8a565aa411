/*
 * Passes the camera image through the effect material every frame, in edit mode as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScreenColorFlash : MonoBehaviour
{
    public Material effect;

    // pass image through post effect
    private void OnRenderImage(RenderTexture source, RenderTexture destination) 
    {
        Graphics.Blit(source, destination, effect);
    }
}
