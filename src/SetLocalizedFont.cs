/*
 * Replaces the text's font with the localized font when the options manager exists and returns
 * one. Awake is public so it can be run again later.
 */
using UnityEngine;
using TMPro;

public class SetLocalizedFont : MonoBehaviour 
{
    public void Awake()
    {
        if( OptionsManager.instance == null)
        {
            return;
        }
        TMP_FontAsset font = OptionsManager.instance.GetLocalizedFont();

        if( font != null )
        { 
            GetComponent<TextMeshProUGUI>().font = font;
        }
    }

    // Update is called once per frame
    void Update ()
    {
		
	}
}
