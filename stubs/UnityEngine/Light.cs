// Stand-in for UnityEngine.Light (Unity engine): a light in the scene; nothing is lit.
namespace UnityEngine
{
    public class Light : Behaviour
    {
    }
}
