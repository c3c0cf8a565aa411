// Stand-in for UnityEngine.UI.Graphic (Unity UI): the base of drawn UI elements: colour, material and RectTransform. Nothing is drawn.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        // The material UI elements use when none is set; shared by all of them, as in Unity.
        private static Material defaultMaterial;

        private Material materialValue;

        public Color color { get; set; } = Color.white;

        public Material material
        {
            get { return materialValue != null ? materialValue : defaultMaterial ?? (defaultMaterial = new Material { name = "Default UI Material" }); }
            set { materialValue = value; }
        }

        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }
}
