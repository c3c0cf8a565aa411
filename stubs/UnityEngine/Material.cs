// Stand-in for UnityEngine.Material (Unity engine): shader properties kept by name (colours, floats, textures); nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material() { }

        // A copy with the same property values, as Renderer.material and Instantiate make.
        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture>(source.textures);
        }

        // The main colour is the "_Color" property.
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetColor(string name, Color value) { colors[name] = value; }

        // A property never set reads as its default: white, 0, none.
        public Color GetColor(string name) { return colors.TryGetValue(name, out Color c) ? c : Color.white; }

        public void SetFloat(string name, float value) { floats[name] = value; }

        public float GetFloat(string name) { return floats.TryGetValue(name, out float f) ? f : 0f; }

        public void SetTexture(string name, Texture value) { textures[name] = value; }
    }
}
