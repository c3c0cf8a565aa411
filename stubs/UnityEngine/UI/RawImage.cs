// Stand-in for UnityEngine.UI.RawImage (Unity UI): a texture on the UI.
namespace UnityEngine.UI
{
    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }
}
