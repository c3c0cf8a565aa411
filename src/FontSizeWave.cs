using UnityEngine;
using TMPro;

public class FontSizeWave : MonoBehaviour
{
    public float deg;
    public float speed = 1;
    public Vector2 range = new Vector2();
    public TextMeshProUGUI text;
    // Start is called before the first frame update
    void Start()
    {
        text = GetComponent<TextMeshProUGUI>();
    }

    // Update is called once per frame
    void Update()
    {
        float rangeStep = range.y - range.x;
        // deg counts degrees, so a speed of 360 gives one full pulse per second.
        deg += Time.deltaTime * speed;
        // The sine is remapped from -1..1 to 0..1, so the size moves between range.x and range.y.
        text.fontSize = range.x + ((Mathf.Sin(deg * Mathf.Deg2Rad) + 1) / 2) * rangeStep;
    }
}
