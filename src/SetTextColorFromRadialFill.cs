using UnityEngine;

using TMPro;
using UnityEngine.UI;

/// <summary>
/// This colours the text from the gradient at another image's fill amount, updated every frame.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(TextMeshProUGUI))]
public class SetTextColorFromRadialFill : MonoBehaviour
{
    public Image getFillFromImage;
    private TextMeshProUGUI text;

    public Gradient color;

    // Use this for initialization
    void Start ()
    {
        text = GetComponent<TextMeshProUGUI>();
	}
	
	// Update is called once per frame
	void Update ()
    {
        text.color = color.Evaluate(getFillFromImage.fillAmount);
	}
}
