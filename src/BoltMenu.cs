using Bolt;
using UdpKit;
using UnityEngine;

public class BoltMenu : GlobalEventListener {

	public bool calledOnce;

	void OnGUI() {
		// shutdown (incase we were just in a match)
		if (!calledOnce) {
			if (BoltNetwork.isRunning) {
				BoltLauncher.Shutdown();
			}
			calledOnce = true;
		}

		GUILayout.BeginArea(new Rect(10, 10, Screen.width - 20, Screen.height - 20));

		if (GUILayout.Button("Start Server", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true))) {
			BoltConfig config = BoltRuntimeSettings.instance.GetConfigCopy();

			// Both buttons apply the same lag settings: a jitter of 10 around the configured mean
			// ping, plus the configured loss, shaped by Perlin noise.
			if (NetworkManager.instance.simulatedLag) {
				config.simulatedRandomFunction = BoltRandomFunction.PerlinNoise;
				config.simulatedPingJitter = 10;
				config.simulatedPingMean = NetworkManager.instance.simulatedPing;
				config.simulatedLoss = NetworkManager.instance.simulatedPacketLoss;
			}

			BoltLauncher.StartServer(UdpEndPoint.Parse("127.0.0.1:27000"), config);
		}

		if (GUILayout.Button("Start Client", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true))) {
			BoltConfig config = BoltRuntimeSettings.instance.GetConfigCopy();

			if (NetworkManager.instance.simulatedLag) {
				config.simulatedRandomFunction = BoltRandomFunction.PerlinNoise;
				config.simulatedPingJitter = 10;
				config.simulatedPingMean = NetworkManager.instance.simulatedPing;
				config.simulatedLoss = NetworkManager.instance.simulatedPacketLoss;
			}

			// The client gets no endpoint here; BoltStartDone later connects it to the server's
			// address.
			BoltLauncher.StartClient(config);
		}

		GUILayout.EndArea();
	}

	public override void BoltStartDone() {
		NetworkManager.instance.isSinglePlayer = false;
		if (BoltNetwork.isServer) {
			BoltNetwork.LoadScene("BoltSetup");
		}
		else {			
			BoltNetwork.Connect(UdpEndPoint.Parse("127.0.0.1:27000"));
		}

		gameObject.SetActive(false);
	}
}
