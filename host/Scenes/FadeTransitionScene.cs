using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// "FadeTransition", loaded additively by TransitionManager: the full-screen image whose material's _Transition
    /// covers the screen while TransitionController loads the next scene.
    /// </summary>
    public static class FadeTransitionScene
    {
        public static void Build()
        {
            var go = new GameObject("Transition") { tag = "Transition" };
            go.AddComponent<Canvas>();
            Image image = new GameObject("Image").AddComponent<Image>();
            image.transform.SetParent(go.transform);
            image.material = new Material();
            go.AddComponent<TransitionController>().transitionImage = image;
        }
    }
}
