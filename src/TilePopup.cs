/*
 * Floating score popup: Setup writes the signed score change, and each frame the popup drifts up
 * for gains or down for losses while its text and icon fade by the alpha curve.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TilePopup : MonoBehaviour {
    public TextMeshProUGUI text;
    public RawImage icon;
    public int scoreDelta;

    private float time = 0f;

    public float speed = 1f;

    public AnimationCurve alphaCurve = new AnimationCurve();

    public float dir = 1f;
    public void Setup(int scoreDelta) {
        // Zero and positive values get a plus sign, e.g. 5 shows "+5"; negatives keep their minus,
        // e.g. -3 shows "-3".
        string optionalPlus = "+";
        if(scoreDelta < 0) {
            optionalPlus = string.Empty;
        }

        this.text.text = optionalPlus + scoreDelta.ToString();
        this.scoreDelta = scoreDelta;
    }
    // Update is called once per frame
    public void Update() {
        if(scoreDelta < 0) {
            dir = -1f;
        } else {
            dir = 1f;
        }
        transform.position = new Vector3(transform.position.x, transform.position.y + speed * dir * Time.deltaTime, transform.position.z);
        time += Time.deltaTime;
        // Clamped to 1, so the curve is sampled over its first second and then holds its last
        // value.
        time = Mathf.Clamp01(time);

        float alpha = alphaCurve.Evaluate(time);

        text.alpha = alpha;
        Color imageColor = icon.color;
        imageColor.a = alpha ;
        icon.color = imageColor;
    }
}
