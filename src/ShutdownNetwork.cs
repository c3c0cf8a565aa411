using TMPro;
using UdpKit;
using UnityEngine;

/// <summary>
/// Script of the "ShutdownNetwork" scene, which Bolt's shutdown loads when a connection is lost: it shows the error the
/// NetworkManager holds (lastError) and, once Bolt has stopped, starts the single-player server again as
/// NetworkManager's Awake does, so that BoltSetup (four local seats after a disconnect) leads back to the menu.
/// </summary>
public class ShutdownNetwork : MonoBehaviour
{
    public TextMeshProUGUI error;
    // Seconds the error shows before the way back to the menu begins.
    public float wait = 2f;

    private void Start()
    {
        error.gameObject.SetActive(NetworkManager.instance.lastError != 0);
    }

    private void Update()
    {
        wait -= Time.deltaTime;
        if (wait > 0f || NetworkManager.instance.status != BoltStatus.IS_STOPPED) return;
        NetworkManager.instance.isSinglePlayer = true;
        BoltLauncher.StartServer(UdpEndPoint.Parse("127.0.0.1:27000"));
        enabled = false;
    }
}
