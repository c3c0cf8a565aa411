// Stand-in for UnityEngine.Canvas (Unity engine): the root of a UI; nothing is drawn.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
    }
}
