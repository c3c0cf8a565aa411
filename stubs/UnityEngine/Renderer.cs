// Stand-in for UnityEngine.Renderer, MeshRenderer and TrailRenderer (Unity engine): a drawable's materials and on/off switch; nothing is drawn.
// As in Unity, reading material/materials first swaps each shared material for a copy owned by this renderer (changes stay on it),
// while sharedMaterial is the material itself, shared with whoever else uses it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] shared = new Material[0];
        // The copies this renderer made; a material set from outside is copied on the next read.
        private readonly List<Material> owned = new List<Material>();

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set
            {
                if (shared.Length == 0) shared = new Material[1];
                shared[0] = value;
            }
        }

        public Material material { get { return Own(0); } set { sharedMaterial = value; } }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < shared.Length; i++) Own(i);
                return (Material[])shared.Clone();
            }
        }

        private Material Own(int index)
        {
            Material m = index < shared.Length ? shared[index] : null;
            if (m == null || owned.Contains(m)) return m;
            var copy = new Material(m) { name = m.name + " (Instance)" };
            owned.Add(copy);
            return shared[index] = copy;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
    }
}
