// Stand-in for TMPro.TMP_InputField (TextMesh Pro): a UI text box's current string (typing comes from the host setting text).
using UnityEngine;

namespace TMPro
{
    public class TMP_InputField : MonoBehaviour
    {
        public string text { get; set; } = "";
    }
}
