using System;
using UnityEngine;

/// <summary>
/// One hat or costume a goober can wear: its shown name and the object put on the head. A costume
/// with no prefab is worn as an empty placeholder object of that name.
/// </summary>
[Serializable]
public class Costume
{
    public string name;
    public GameObject prefab;
}
