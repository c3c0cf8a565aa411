using UnityEngine;

/// <summary>
/// Turns the object to face the main camera every frame.
/// </summary>
public class Billboard : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        this.gameObject.transform.LookAt(Camera.main.transform);
    }
}
