namespace Host
{
    /// <summary>
    /// The Bolt prefabs the game instantiates, each built in code by its builder in Prefabs/ and registered by id.
    /// </summary>
    public static class Prefabs
    {
        public static void Register()
        {
            BoltNetwork.RegisterPrefab(BoltPrefabs.NetworkedPlayerManager, NetworkedPlayerManagerPrefab.Build());
            BoltNetwork.RegisterPrefab(BoltPrefabs.Goober, GooberPrefab.Build());
            BoltNetwork.RegisterPrefab(BoltPrefabs.Candy_1, CollectablePrefab.Build());
            BoltNetwork.RegisterPrefab(BoltPrefabs.Networked_Holdable_Goober_Head, HoldablePrefab.BuildHead());
            BoltNetwork.RegisterPrefab(BoltPrefabs.Quality_Control_Bomb, HoldablePrefab.BuildBomb());
            BoltNetwork.RegisterPrefab(BoltPrefabs.Networked_Holdable_Brain, HoldablePrefab.BuildBrain());
        }
    }
}
