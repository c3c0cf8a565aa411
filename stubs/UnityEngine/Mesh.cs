// Stand-in for UnityEngine.Mesh (Unity engine): geometry asset; nothing of it is used here beyond its name.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
    }
}
