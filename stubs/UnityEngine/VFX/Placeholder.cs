// Stand-in for the UnityEngine.VFX namespace (Unity engine): the game's scripts only import it, so it holds just this empty internal placeholder, which is enough for `using UnityEngine.VFX;` to compile.
namespace UnityEngine.VFX
{
    internal static class Placeholder
    {
    }
}
