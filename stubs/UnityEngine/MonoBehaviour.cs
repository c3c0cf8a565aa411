// Stand-in for UnityEngine.MonoBehaviour (Unity engine): the base of every script.
namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
    }
}
