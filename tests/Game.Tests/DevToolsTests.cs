using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class DevToolsTests
{
    // From the start, as the README's command runs it: FPSDisplay draws the frame time, smoothed toward the 0.05 s frames
    // (50.0 ms, 20 fps); Left Shift+N held together for one frame in the lobby shows the network stats overlay with the
    // server's frame; the lobby's spawner keeps its bomb there, spawning another the frame after it goes.
    [Fact]
    public void TheDeveloperToolsShowFromTheStart()
    {
        using (var run = new HostRun(InputScript.Read(HostRun.RepoFile("host", "devtools.txt"))))
        {
            Assert.True(run.Until(() => GameHost.Now >= 7.9f, 10f));
            Assert.Equal(new[] { "50.0 ms (20 fps)" }, GUI.labels);
            Assert.False(ToggleNetworkCanvas.instance.GetComponent<Canvas>().enabled);
            Assert.True(run.Until(() => GameHost.Now >= 8.3f, 1f));
            Assert.True(ToggleNetworkCanvas.instance.on);
            Assert.True(ToggleNetworkCanvas.instance.GetComponent<Canvas>().enabled);
            Assert.StartsWith("Server - serverFrame: " + BoltNetwork.serverFrame + "\nConnections: 0", ToggleNetworkCanvas.instance.text.text);

            PrefabSpawner spawner = Object.FindObjectsOfType<PrefabSpawner>().Single();
            GameObject bomb = spawner.spawned;
            Assert.Equal(new Vector2(9f, 3f), new Vector2(bomb.transform.position.x, bomb.transform.position.z));
            BoltNetwork.Destroy(bomb);
            run.Until(() => false, 0.1f);
            Assert.True(bomb == null);
            Assert.Single(Object.FindObjectsOfType<HoldableObject>());
            Assert.NotNull(spawner.spawned);
            run.AssertNoExceptions();
        }
    }
}
