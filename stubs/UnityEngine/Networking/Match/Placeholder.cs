// Stand-in for the UnityEngine.Networking and UnityEngine.Networking.Match namespaces (Unity engine): the game's scripts only import them, so this empty internal placeholder is all they hold; it is enough for `using UnityEngine.Networking;` and `using UnityEngine.Networking.Match;` to compile.
namespace UnityEngine.Networking.Match
{
    internal static class Placeholder
    {
    }
}
