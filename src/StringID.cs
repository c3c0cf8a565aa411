using UnityEngine;

/// <summary>
/// Tags an object with a string that triggers and game rules recognise (e.g. "Couch").
/// </summary>
public class StringID : MonoBehaviour
{
    public string id;
}
