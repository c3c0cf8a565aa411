using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows the entry of values picked by the IndexProperty on the same object; an index past the
/// end shows the last entry.
/// </summary>
public class DynamicText : MonoBehaviour
{
    public TextMeshProUGUI text;
    public List<string> values = new List<string>();

    private void Awake()
    {
        if (text == null)
        {
            text = GetComponent<TextMeshProUGUI>();
        }
    }

    /// <summary>
    /// Rewrites the text now as prefix + value + suffix.
    /// </summary>
    public void ForceUpdate(string prefix, string suffix)
    {
        IndexProperty property = GetComponent<IndexProperty>();
        string value = string.Empty;
        if (property != null && values.Count > 0)
        {
            value = values[Mathf.Clamp(property.index, 0, values.Count - 1)];
        }
        text.text = prefix + value + suffix;
    }
}
