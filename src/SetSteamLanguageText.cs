using UnityEngine;
using TMPro;

public class SetSteamLanguageText : MonoBehaviour
{
    
	// Use this for initialization
	void Start ()
    {
        // This shows the raw steamLang value in square brackets.
        GetComponent<TextMeshProUGUI>().text = "[" + OptionsManager.instance.steamLang + "]" ;
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
