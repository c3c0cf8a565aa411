// Stand-in for UnityEngine.UI.HorizontalLayoutGroup (Unity UI): lays out its children in a row (no layout is computed here).
namespace UnityEngine.UI
{
    public class HorizontalLayoutGroup : MonoBehaviour
    {
    }
}
