/*
 * Builds a template object in code for each Bolt prefab id the game spawns and registers it under
 * that id, so Bolt can create those entities without prefab assets.
 */
namespace Host
{
    /// <summary>
    /// The Bolt prefabs the game instantiates, each built in code by its builder in Prefabs/ and registered by id.
    /// </summary>
    public static class Prefabs
    {
        /// <summary>
        /// GameHost.Boot calls this after Scenes.Register and before loading the first scene, so
        /// the templates are in place before any scene spawns an entity.
        /// </summary>
        public static void Register()
        {
            BoltNetwork.RegisterPrefab(BoltPrefabs.NetworkedPlayerManager, NetworkedPlayerManagerPrefab.Build());
            BoltNetwork.RegisterPrefab(BoltPrefabs.Goober, GooberPrefab.Build());
            // Build also stores this object as CollectablePrefab.Template, which Place copies for
            // collectables lying in a scene, so a second Build would replace it.
            BoltNetwork.RegisterPrefab(BoltPrefabs.Candy_1, CollectablePrefab.Build());
            BoltNetwork.RegisterPrefab(BoltPrefabs.Goober_Bubble, BubblePrefab.Build());
            BoltNetwork.RegisterPrefab(BoltPrefabs.Goober_Paperboy, PaperboyPrefab.Build());
            BoltNetwork.RegisterPrefab(BoltPrefabs.Paperboy_Package, PaperboyPrefab.BuildPackage());
            BoltNetwork.RegisterPrefab(BoltPrefabs.Crosshairs, CrosshairsPrefab.Build());
            BoltNetwork.RegisterPrefab(BoltPrefabs.Networked_Falling_Head_Hazard, FallingHeadPrefab.Build());
            BoltNetwork.RegisterPrefab(BoltPrefabs.Goober_Swimming, SwimmingGooberPrefab.Build());
            BoltNetwork.RegisterPrefab(BoltPrefabs.Goober_Hammer, HammerGooberPrefab.Build());
            BoltNetwork.RegisterPrefab(BoltPrefabs.GooberTotem, TotemPrefab.Build());
            // ArenaGooberPrefab.Swap registers the Arena goober under this id while the Arena is
            // loaded, then registers a legacy goober it built itself once its owner is destroyed.
            BoltNetwork.RegisterPrefab(BoltPrefabs.Goober_Custom_Gravity, LegacyGooberPrefab.Build());
            BoltNetwork.RegisterPrefab(BoltPrefabs.Goober_Networked_Bumpercar, BumpercarPrefab.Build());
            BoltNetwork.RegisterPrefab(BoltPrefabs.Goober_Bubble_Face, FaceballPrefab.Build());
            BoltNetwork.RegisterPrefab(BoltPrefabs.Faceball_Ball, FaceballPrefab.BuildBall());
            BoltNetwork.RegisterPrefab(BoltPrefabs.Ghost, GhostPrefab.Build());
            BoltNetwork.RegisterPrefab(BoltPrefabs.Networked_Holdable_Goober_Head, HoldablePrefab.BuildHead());
            BoltNetwork.RegisterPrefab(BoltPrefabs.Quality_Control_Bomb, HoldablePrefab.BuildBomb());
            BoltNetwork.RegisterPrefab(BoltPrefabs.Networked_Holdable_Brain, HoldablePrefab.BuildBrain());
            BoltNetwork.RegisterPrefab(BoltPrefabs.Networked_Rock, RockPrefab.Build());
            BoltNetwork.RegisterPrefab(BoltPrefabs.Networked_Rock_Head, RockPrefab.BuildHead());
            BoltNetwork.RegisterPrefab(BoltPrefabs.Goober_Thinking, ThinkingGooberPrefab.Build());
            BoltNetwork.RegisterPrefab(BoltPrefabs.Goober_Car_Twisted_System, TwistedSystemCarPrefab.Build());
            BoltNetwork.RegisterPrefab(BoltPrefabs.Goober_Fingerguns, FingergunsPrefab.Build());
            BoltNetwork.RegisterPrefab(BoltPrefabs.FingergunsCrosshair, FingergunsPrefab.BuildCrosshair());
            BoltNetwork.RegisterPrefab(BoltPrefabs.Goober_Eating, EatingGooberPrefab.Build());
            // Built as a full GooberPrefab goober whose controller is replaced, with public fields
            // of the same name and type copied across.
            BoltNetwork.RegisterPrefab(BoltPrefabs.Goober_Adventure, AdventureGooberPrefab.Build());
        }
    }
}
