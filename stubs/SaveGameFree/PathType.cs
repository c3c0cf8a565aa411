// Stand-in for SaveGameFree.PathType (Save Game Free): which folder a save file lives in.
namespace SaveGameFree
{
    public enum PathType
    {
        // UnityEngine.Application.dataPath.
        DataPath
    }
}
