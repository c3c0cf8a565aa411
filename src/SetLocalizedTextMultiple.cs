/*
 * At start, applies the localized font, then builds the text from several localized strings joined
 * by delimiter, with prefix and suffix around them.
 */
using UnityEngine;
using TMPro;

public class SetLocalizedTextMultiple : MonoBehaviour
{
	public string[] 			id;
    public string               prefix;
    public string               suffix;
    public string               delimiter = " ";
    public string               param = string.Empty;

    public void Start()
    {
        TMP_FontAsset font = OptionsManager.instance.GetLocalizedFont();

        if( font != null )
        {
            GetComponent<TextMeshProUGUI>().font = font;
        }

        SetText();
    }

    private void SetText()
	{
		TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();
		if(text != null)
		{
            string newString = string.Empty;
            for (int i = 0; i < id.Length; i++)
            {
                // Each string gets param as its {0}. For example, ids that give "Hi {0}" and
                // "there", with param "Sam", yield "Hi Sam there"; an empty id list leaves only
                // prefix and suffix.
                newString += string.Format(OptionsManager.instance.GetLocalizedString(id[i]), param); ;
                if (i != id.Length - 1)
                {
                    newString += delimiter;
                }
            }

            text.text = prefix + newString + suffix;
		}
	}
}
