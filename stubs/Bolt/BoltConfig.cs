// Stand-in for BoltConfig and BoltRandomFunction (Photon Bolt): start settings; the simulated lag and loss are kept for a transport.
public class BoltConfig
{
    public BoltRandomFunction simulatedRandomFunction;
    public int simulatedPingJitter;
    public int simulatedPingMean;
    public float simulatedLoss;

    internal BoltConfig Clone()
    {
        return (BoltConfig)MemberwiseClone();
    }
}

public enum BoltRandomFunction
{
    PerlinNoise,
}
