// Stand-in for BoltGlobalBehaviour and BoltNetworkModes (Photon Bolt): marks a script Bolt adds to its own persistent object
// when it starts and as each Bolt scene load begins, if this peer's mode is among Mode and the scene matches one of Scenes
// (a name, or a regular expression for the whole name; none means every scene). It is removed when it stops matching.
using System;
using System.Text.RegularExpressions;

[AttributeUsage(AttributeTargets.Class)]
public sealed class BoltGlobalBehaviourAttribute : Attribute
{
    public BoltGlobalBehaviourAttribute(params string[] scenes) : this(BoltNetworkModes.Server | BoltNetworkModes.Client, scenes)
    {
    }

    public BoltGlobalBehaviourAttribute(BoltNetworkModes mode, params string[] scenes)
    {
        Mode = mode;
        Scenes = scenes ?? new string[0];
    }

    public BoltNetworkModes Mode { get; }
    public string[] Scenes { get; }

    internal bool Matches(bool isServer, string scene)
    {
        if ((Mode & (isServer ? BoltNetworkModes.Server : BoltNetworkModes.Client)) == 0) return false;
        if (Scenes.Length == 0) return true;
        foreach (string pattern in Scenes)
            if (pattern == scene || Regex.IsMatch(scene ?? "", "^(?:" + pattern + ")$")) return true;
        return false;
    }
}

[Flags]
public enum BoltNetworkModes
{
    Server = 1,
    Client = 2,
}
