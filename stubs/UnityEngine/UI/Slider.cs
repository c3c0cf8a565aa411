// Stand-in for UnityEngine.UI.Slider and ColorBlock (Unity UI): a slider's value (kept between 0 and 1) and its tint colour.
namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor;
    }

    public class Slider : MonoBehaviour
    {
        private float valueField;

        public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white };

        public float value { get { return valueField; } set { valueField = Mathf.Clamp01(value); } }
    }
}
