// Stand-in for UnityEngine.SceneManagement.Scene (Unity engine): a loaded scene, its name and its root objects.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal readonly int handle;

        internal Scene(int handle, string name)
        {
            this.handle = handle;
            this.name = name;
        }

        public string name { get; }

        public GameObject[] GetRootGameObjects() { return SceneManager.RootsOf(handle); }
    }
}
