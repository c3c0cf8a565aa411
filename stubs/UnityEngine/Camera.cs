// Stand-in for UnityEngine.Camera (Unity engine): Camera.main is the first enabled camera tagged MainCamera. Nothing is rendered.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.all)
                    if (go.CompareTag("MainCamera") && go.activeInHierarchy)
                        foreach (Camera c in go.GetComponents<Camera>()) if (c.enabled) return c;
                return null;
            }
        }
    }
}
