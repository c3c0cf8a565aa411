/*
 * Builds an on-screen button icon at runtime. Start instantiates OptionsManager's button prefab as
 * a child, then styles its image, overlay and label either through OptionsManager's
 * controller-button config or as an arrow sprite. Tint blends those three colors toward a color
 * once, and ResetTint undoes the blend by applying the same styling again.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ControllerButton : MonoBehaviour
{
    public bool isArrows;
    public int arrow;
    public ControllerLogicBase.Button button = ControllerLogicBase.Button.A;
    public bool doScale = true;
    private GameObject buttonInstance;
    private Image buttonImage;
    private Image buttonOverlay;
    private TextMeshProUGUI buttonLabel;
    private bool tinted;

    // Start is called before the first frame update
    public void Start()
    {
        buttonInstance = Instantiate(OptionsManager.instance.buttonPrefab);
        var originalScale = buttonInstance.transform.localScale;
        // SetParent keeps the world transform by default, so the local position and scale are set
        // explicitly afterwards.
        buttonInstance.transform.SetParent(transform);
        buttonInstance.transform.localPosition = Vector3.zero;
        // scale is fixed at 1, so doScale gives a unit local scale; otherwise the prefab's own
        // scale is restored.
        float scale = 1.0f;

        if (doScale)
        {
            buttonInstance.transform.localScale = new Vector3(scale, scale, scale);
        } else
        {
            buttonInstance.transform.localScale = originalScale;
        }

        // The prefab must hold its image, overlay and label as children 0, 1 and 2, in that order.
        buttonImage = buttonInstance.transform.GetChild(0).GetComponent<Image>();
        buttonOverlay = buttonInstance.transform.GetChild(1).GetComponent<Image>();
        buttonLabel = buttonInstance.transform.GetChild(2).GetComponent<TextMeshProUGUI>();

        if (!isArrows)
        {
            OptionsManager.instance.ApplyControllerButtonConfig(buttonImage, buttonLabel, buttonOverlay, button);
        }
        else
        {
            ApplyArrowConfig(buttonImage, buttonLabel, buttonOverlay, arrow);
        }

        
    }

    public void Tint(Color tint, float tintAmount)
    {
        // The flag stops repeated calls from stacking the blend before ResetTint. Each color keeps
        // its own alpha: white blended toward red at 0.5 becomes (1, 0.5, 0.5).
        if (tinted)
        {
            return;
        }

        Color c;

        if (buttonImage != null)
        {            
            c = Color.Lerp(buttonImage.color, tint, tintAmount);
            c.a = buttonImage.color.a;            
            buttonImage.color = c;

        }

        if (buttonOverlay != null)
        {
            c = Color.Lerp(buttonOverlay.color, tint, tintAmount);
            c.a = buttonOverlay.color.a;
            buttonOverlay.color = c;
        }

        if (buttonLabel != null)
        {
            c = Color.Lerp(buttonLabel.color, tint, tintAmount);
            c.a = buttonLabel.color.a;
            buttonLabel.color = c;
        }

        tinted = true;
    }

    public void ResetTint()
    {
        if (!isArrows)
        {
            OptionsManager.instance.ApplyControllerButtonConfig(buttonImage, buttonLabel, buttonOverlay, button);
        }
        else
        {
            ApplyArrowConfig(buttonImage, buttonLabel, buttonOverlay, arrow);
        }

        tinted = false;
    }

    /// <summary>
    /// Shows only the overlay, using the arrowSprites entry at index direction and the color of the
    /// Image on this object, which must exist. The base image is hidden and the label is cleared.
    /// </summary>
    public void ApplyArrowConfig(Image image, TextMeshProUGUI label, Image overlay, int direction)
    {
        if (image == null || label == null)
        {
            return;
        }

        overlay.sprite = OptionsManager.instance.arrowSprites[direction];
        overlay.color = gameObject.GetComponent<Image>().color;
        image.enabled = false;
        label.text = string.Empty;
    }
}
