using UnityEngine;
using UnityEngine.UI;

public class FadeController : MonoBehaviour
{
    public bool invert;

    public float delay = 4f;
    public float fadeTimer = 1f;
    
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Uses the Chronos "Global Time" clock, so pausing or slowing that clock also slows the
        // fade.
        float deltaTime = Chronos.Timekeeper.instance.Clock("Global Time").deltaTime;

        // The delay keeps counting down past zero; the fade starts once it is used up.
        delay -= deltaTime;
        if (delay <= 0)
        {
            fadeTimer -= deltaTime;
            float t = fadeTimer;

            // Inverted, alpha rises from 0 to 1 (fade in) instead of falling from 1 to 0.
            if (invert)
                t = 1 - t;

            Color c = GetComponent<Image>().color;
            c.a = Mathf.Clamp01(t);
            GetComponent<Image>().color = c;
        }
    }
}
