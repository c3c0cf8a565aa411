// Stand-in for the UnityEngine.AI namespace (Unity engine): the game's scripts only import it, so it holds just this empty internal placeholder, which is enough for `using UnityEngine.AI;` to compile.
namespace UnityEngine.AI
{
    internal static class Placeholder
    {
    }
}
