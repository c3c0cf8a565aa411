using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This maps the image's fill amount, 0 to 1, onto the gradient every frame, in the editor as well.
/// </summary>
[RequireComponent(typeof(Image))]
[ExecuteInEditMode]
public class SetRadialFillColor : MonoBehaviour
{
    public Gradient color;
    private Image image;

    // Use this for initialization
    void Start ()
    {
        image = GetComponent<Image>();
    }
	
	// Update is called once per frame
	void Update ()
    {
        image.color = color.Evaluate(image.fillAmount);
	}
}
