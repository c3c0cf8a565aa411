using UnityEngine;

namespace Host
{
    /// <summary>
    /// "ShowerSimulator", the old washing game no menu loads (started with --scene ShowerSimulator): the legacy games'
    /// walled floor and round (LegacyScenes.Round) with GameManager_ShowerSimulatorold, a "Particles" trigger over the
    /// floor where the goobers start, in which they give off their dust, and beyond it, at the north wall, the shower: a
    /// "Shower" trigger under which a goober's dirt washes off. Both meet a goober's body, not its ragdoll's limbs or its
    /// action volume (GoalLayers).
    /// </summary>
    public static class ShowerSimulatorScene
    {
        public static void Build()
        {
            GameManager_ShowerSimulatorold game = LegacyScenes.Round<GameManager_ShowerSimulatorold>();
            SceneParts.Trigger(game.gameObject, "Particles", new Vector3(0f, 1.5f, -2.5f), new Vector3(24f, 3f, 11f)).AddComponent<GoalLayers>();
            SceneParts.Trigger(game.gameObject, "Shower", new Vector3(0f, 1.5f, 6f), new Vector3(6f, 3f, 4f)).AddComponent<GoalLayers>();
        }
    }
}
