/*
 * At start, shows the options manager's version and date as "Version X - Y".
 */
using UnityEngine;
using TMPro;

public class SetVersionText : MonoBehaviour
{
    void Start()
    {
        GetComponent<TextMeshProUGUI>().text = "Version " + OptionsManager.instance.version + " - " + OptionsManager.instance.date;
    }

    void Update()
    {

    }
}
