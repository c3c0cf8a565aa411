// Stand-in for TMPro.TextMeshProUGUI (TextMesh Pro): a UI text's string, colour and size. Nothing is drawn.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text = "";
        public Color color = Color.white;
        public float fontSize = 36f;
    }
}
