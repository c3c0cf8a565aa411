using UnityEngine;

/// <summary>
/// Sits on the main camera and names the object that moves it, so game code moves the rig rather
/// than the camera itself.
/// </summary>
public class CameraContainer : MonoBehaviour
{
    public GameObject container;
}
