// Stand-in for UnityEngine.Graphics (Unity engine): GPU copies; nothing is rendered, so Blit does nothing.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
}
