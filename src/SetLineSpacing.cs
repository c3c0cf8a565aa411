/*
 * Once at start, sets the text's line spacing to spacing when the current language's id equals
 * language.
 */
using UnityEngine;
using TMPro;

public class SetLineSpacing : MonoBehaviour
{
    public string language = "JA";
    public float spacing = 30;

    void Start()
    {
        if ( OptionsManager.instance.languages[OptionsManager.instance.currentLanguage].id == language )
        {
            GetComponent<TextMeshProUGUI>().lineSpacing = spacing;
        }
    }

    void Update()
    {

    }
}
