// Stand-in for UnityEngine.UI.Image (Unity UI): a sprite on the UI with its fill amount (0 to 1).
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        private float fill = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
    }
}
