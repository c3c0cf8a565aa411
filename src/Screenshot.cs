/*
 * On request, renders this camera once into a new render texture of the given size, reads the
 * pixels back, writes them to a timestamped PNG file, and then returns the camera to normal
 * rendering.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class Screenshot : MonoBehaviour
{
    public RenderTexture renderTexture;
    public Vector2 size = new Vector2(3840, 2160);
    private Camera cam;

    public void TakeScreenshot()
    {
        renderTexture = new RenderTexture((int)size.x, (int)size.y, 16, RenderTextureFormat.ARGB32);
        cam = GetComponent<Camera>();
        cam.targetTexture = renderTexture;
        // ReadPixels copies from the active render texture, so this must be set before reading.
        RenderTexture.active = renderTexture;
        cam.Render();

            var tex = new Texture2D((int)size.x, (int)size.y, TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);

            tex.Apply();
            byte[] bytes = tex.EncodeToPNG();

            // File names only resolve to the second, and WriteAllBytes overwrites, so of two shots
            // taken in the same second only the last is kept.
            System.IO.File.WriteAllBytes("Screenshot " + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".png", bytes);
            Debug.Log("Screenshot saved to assets folder");

        cam.targetTexture = null;
    }

}
