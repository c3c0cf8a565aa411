using UnityEngine;

/// <summary>
/// This pins the local position every frame, in the editor too, so other movers can't shift it.
/// </summary>
[ExecuteInEditMode]
public class SetLocalPosition : MonoBehaviour 
{
    public Vector3 localPosition;

	// Use this for initialization
	void Start () 
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
        transform.localPosition = localPosition;
	}
}
