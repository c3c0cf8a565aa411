// Stand-in for UnityEngine.Sprite (Unity engine): a 2D image asset, referenced by UI images.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
    }
}
