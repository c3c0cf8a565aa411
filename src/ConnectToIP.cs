using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Start and Update are empty, so this component has no effect on its object.
/// </summary>
public class ConnectToIP : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// Unused.
	}
	
	// Update is called once per frame
	void Update () {
		// Unused.
	}
}
