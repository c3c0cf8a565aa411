/*
 * Fills a TextMeshPro label from a localized string chosen by id, wrapped in prefix and suffix,
 * with param as the format argument. Start applies the localized font and the text. When
 * cycleInputs is set, Update rebuilds the text each time OptionsManager's currentLabelDisplay
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SetLocalizedText : MonoBehaviour
{
	public string id;
	public string param = string.Empty;
	public bool cycleInputs = true;
	public string prefix;
	public string suffix;

	/// <summary>
	/// Last seen currentLabelDisplay; it starts at 0, so the first Update rebuilds the text when
	/// the display value isn't 0.
	/// </summary>
	private int changedLabels;

	public bool log;

	public void Start()
	{
		if(log)			DLog.Log ("SetLocalizedText::Start");

		TMP_FontAsset font = OptionsManager.instance.GetLocalizedFont ();

		if (font != null)
			this.GetComponent<TextMeshProUGUI>().font = font;

		// Japanese text is drawn slightly smaller.
		if (OptionsManager.instance.languages [OptionsManager.instance.currentLanguage].id == "JA" ) {
			this.GetComponent<TextMeshProUGUI>().fontSize -= 2;
		}

		SetText();
	}

	public void Update()
	{

		if (log) {
			DLog.Log ("SetLocalizedText::Update");
			DLog.Log (string.Format ("{0} - {1} ", this.changedLabels, OptionsManager.instance.currentLabelDisplay));
		}

		if (!cycleInputs)
			return;

		if (this.changedLabels != OptionsManager.instance.currentLabelDisplay) {
			this.changedLabels = OptionsManager.instance.currentLabelDisplay;
			this.GetComponent<SetLocalizedText> ().SetText ();
		}

	}

	public void SetText ()
	{

		if (log)
			DLog.Log ("SetLocalizedText::SetText");

		TextMeshProUGUI input = this.GetComponent<TextMeshProUGUI>();

		// The literal param fills {0} first; the button cases below overwrite this with the
		// button's glyph string.
		if(input != null)
			input.text = prefix + string.Format(OptionsManager.instance.GetLocalizedString(id), param) + suffix; // hard coded strings for button label

		// Any other param value keeps the text set above.
		switch (param) {

		case "BUTTON_LABEL_A":
			if(input != null)
				input.text = prefix + string.Format(OptionsManager.instance.GetLocalizedString(id), OptionsManager.instance.GetButtonStringForTMP( RulesButtons.A )) + suffix;
			break;
		case "BUTTON_LABEL_B":
			if(input != null)
				input.text = prefix + string.Format(OptionsManager.instance.GetLocalizedString(id), OptionsManager.instance.GetButtonStringForTMP( RulesButtons.B )) + suffix;
			break;
		case "BUTTON_LABEL_X":
			if(input != null)
				input.text = prefix + string.Format(OptionsManager.instance.GetLocalizedString(id), OptionsManager.instance.GetButtonStringForTMP( RulesButtons.X )) + suffix;
			break;
		case "BUTTON_LABEL_Y":
			if(input != null)
				input.text = prefix + string.Format(OptionsManager.instance.GetLocalizedString(id), OptionsManager.instance.GetButtonStringForTMP( RulesButtons.Y )) + suffix;
			break;
		
		}


	}
}
