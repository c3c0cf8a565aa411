/*
 * Sets the font size of the text on this object each frame from the curve, sampled at the seconds
 * accumulated since its first Update.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class TextScaler : MonoBehaviour {
    public TextMeshProUGUI tmp;
    public float time = 0f;

    public AnimationCurve curve = new AnimationCurve();
    public void Awake() {
        tmp = GetComponent<TextMeshProUGUI>();
    }

    // Update is called once per frame
    public void Update() {
        time += Time.deltaTime;
        tmp.fontSize = curve.Evaluate(time);
    }
}
