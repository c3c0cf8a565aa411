// Stand-in for UnityEngine.RectTransform (Unity engine): the Transform of a UI element (its layout rectangle is not modelled).
namespace UnityEngine
{
    public class RectTransform : Transform
    {
    }
}
