/*
 * Shows a debug overlay of Bolt network stats, toggled by holding N with Left Shift. Each frame it
 * enables or disables the canvas to match on, and while on it rebuilds the text from scratch: role
 * and server frame, connection count, and traffic summed over all connections.
 */
using System.Linq;
using UnityEngine;
using TMPro;

public class ToggleNetworkCanvas : MonoBehaviour {
    public bool on = false;

    /// <summary>
    /// Set in Start, so it is null until the first Start runs.
    /// </summary>
    public static ToggleNetworkCanvas instance;
    public TextMeshProUGUI text;
    public void Start() {
        instance = this;
    }

    private void Update() {
        bool n = Input.GetKey(KeyCode.N);
        bool control = Input.GetKey(KeyCode.LeftShift);
        if(n && control)
            on = !on;

        gameObject.GetComponent<Canvas>().enabled = on;
        if(!on) return;

        // Cleared each frame so only the current figures are shown; nothing is written unless Bolt
        // is running and connected.
        text.text = string.Empty;
        if(BoltNetwork.isRunning == true && BoltNetwork.isConnected == true) {
            if(BoltNetwork.isServer) {
                text.text += "Server - serverFrame: " + BoltNetwork.serverFrame;
                text.text += "\nConnections: " + BoltNetwork.connections.Count();
                float bytesPerSecondDown = 0;
                // Bits per second divided by 8 gives bytes and by 1024 kilobytes; e.g. 81920 bits
                // per second in shows 10.00 k/sec down.
                foreach(var connection in BoltNetwork.connections) bytesPerSecondDown += connection.BitsPerSecondIn / 8;
                float downSpeed = bytesPerSecondDown / 1024;
                bytesPerSecondDown = 0;
                foreach(var connection in BoltNetwork.connections) bytesPerSecondDown += connection.BitsPerSecondOut / 8;
                float upSpeed = bytesPerSecondDown / 1024;
                // The ping figure is fixed: 0 on the server and -1 on a client.
                float ping = 0f;
                text.text += string.Format("({0} ms) ({1:0.00} k/sec down) ({2:0.00} k/sec up)", ping, downSpeed, upSpeed);
            } else {
                text.text += "Client - serverFrame: " + BoltNetwork.serverFrame;
                text.text += "\nConnections: " + BoltNetwork.connections.Count();
                float bytesPerSecondDown = 0;
                foreach(var connection in BoltNetwork.connections) bytesPerSecondDown += connection.BitsPerSecondIn / 8;
                float downSpeed = bytesPerSecondDown / 1024;
                bytesPerSecondDown = 0;
                foreach(var connection in BoltNetwork.connections) bytesPerSecondDown += connection.BitsPerSecondOut / 8;
                float upSpeed = bytesPerSecondDown / 1024;
                float ping = -1f;
                text.text += string.Format("({0} ms) ({1:0.00} k/sec down) ({2:0.00} k/sec up)", ping, downSpeed, upSpeed);
            }
        }
    }
}
