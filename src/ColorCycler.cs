using UnityEngine;
using TMPro;

/// <summary>
/// Cycles the text colour through the full hue wheel at full saturation and value, advancing hue by
/// hueSpeed turns per second.
/// </summary>
public class ColorCycler : MonoBehaviour
{
    
    public TextMeshProUGUI tmp;

    public float hueSpeed = 0.8f;

    private float hue = 0;

    // Start is called before the first frame update
    public void Start()
    {
        tmp = GetComponent<TextMeshProUGUI>();
    }

    // Update is called once per frame
    public void Update()
    {
        hue += Time.deltaTime * hueSpeed;
        // Only the fractional part of hue is used, so hue can grow without bound and still wrap;
        // 1.3 shows as 0.3.
        tmp.color = UnityEngine.Color.HSVToRGB(hue % 1.0f, 1.0f, 1.0f);
    }
}
