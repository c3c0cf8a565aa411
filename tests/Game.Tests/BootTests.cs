/*
 * Boots the host, waits up to 30 s for the lobby scene, then checks that the server has started,
 * that the first run's profile and settings defaults are in place, and that all four seats are
 * registered with names.
 */
using System.IO;
using Xunit;

public class BootTests
{
    [Fact]
    public void BootStartsTheServerRegistersTheSeatsAndOpensTheLobby()
    {
        using (var run = new HostRun())
        {
            Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene"), 30f));

            Assert.Equal(BoltStatus.IS_STARTED, NetworkManager.instance.status);
            Assert.True(BoltNetwork.isServer);
            // A first run writes the profile's defaults.
            Assert.True(File.Exists(Path.Combine(run.DataFolder, "SaveData.json")));
            Assert.Equal(10, SaveManager.instance.data.unopenedBoxes);
            // Settings with nothing saved take their defaults.
            Assert.Equal(2, UnityEngine.PlayerPrefs.GetInt("AISettings"));
            Assert.Equal(3, UnityEngine.PlayerPrefs.GetInt("Graphics"));

            INetworkedPlayerManager state = PlayerManager.instance.networkData.state;
            // Local seat i maps to online seat i, and its guid matches the networked player data,
            // so local and networked records refer to the same seat.
            for (int i = 0; i < 4; i++)
            {
                Assert.True(state.playerData[i].isAssigned);
                Assert.Equal(i, PlayerManager.instance.localToOnline[i]);
                Assert.Equal(state.playerData[i].guid, PlayerManager.instance.players[i].guid);
                Assert.False(string.IsNullOrEmpty(PlayerManager.instance.players[i].playerName));
            }
        }
    }
}
