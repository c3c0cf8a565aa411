// Stand-in for UnityEngine.Graphics (Unity engine): GPU copies; nothing is rendered, so Blit only keeps the materials it blitted
// through this frame (in order) and, as Unity, refuses a null material.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Graphics
    {
        public static readonly List<Material> blits = new List<Material>();

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            if (mat == null) throw new System.ArgumentNullException("mat");
            blits.Add(mat);
        }
    }
}
