// Stand-in for UnityEngine.Camera (Unity engine): Camera.main is the first enabled camera tagged MainCamera; its pixel size is its
// target texture's, else the screen's. Nothing is rendered.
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

        public RenderTexture targetTexture { get; set; }

        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        // Draws the view into its target in Unity; there is no drawing here.
        public void Render() { }
    }
}
