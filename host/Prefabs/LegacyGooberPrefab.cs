using System.Reflection;
using Chronos;
using com.ootii.Actors.BoneControllers;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The goober of the legacy local games (Hole Blocker, Piñata Panic, Speedforce, Target Thwack), registered for the
    /// player type their scenes name. The root carries Character, the Bolt entity and GooberOnlineBehaviour, which hands
    /// the goober to its seat; Character.character is GooberPrefab's goober with PhysicalCharacterController in place of
    /// NetworkedGooberController (tuned alike), a hand-pose BoneController for a weapon, a "Bumper" ProcessCollision, its
    /// body coloured by SetColorFromCharacter, a light trail (TrailRendererCollider) at its feet, and the dust a dirty
    /// goober gives off (a particle system under its ragdoll, which Shower Simulator tints by the goober's dirt).
    /// </summary>
    public static class LegacyGooberPrefab
    {
        // No player type is the legacy goober's own; the legacy scenes name this one, which no game's code and no
        // controller in the code is made for (Roll Call's thinking goober has Goober_Thinking).
        public const PlayerType Type = PlayerType.GooberCustomGravity;

        public static GameObject Build()
        {
            GameObject root = Build("Legacy Goober", out PhysicalCharacterController controller);
            GameObject character = controller.gameObject;
            character.AddComponent<ProcessCollision>().id = "Bumper";
            character.GetComponent<CharacterModel>().bodyRenderers[0].gameObject.AddComponent<SetColorFromCharacter>();
            GameObject dust = SceneParts.Child(controller.ragdoll.gameObject, "Dust", Vector3.zero);
            dust.AddComponent<ParticleSystem>();
            dust.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Dust" };
            GameObject trail = SceneParts.Child(character, "Trail", new Vector3(0f, 0.5f, 0f));
            trail.AddComponent<Timeline>();
            var light = new Material { name = "Trail" };
            trail.AddComponent<MeshRenderer>().sharedMaterial = light;
            trail.AddComponent<TrailRenderer>().sharedMaterial = light;
            trail.AddComponent<TrailRendererCollider>();
            return root;
        }

        // The root (Character, the Bolt entity, GooberOnlineBehaviour) over GooberPrefab's goober, its
        // NetworkedGooberController swapped for the controller T with the same-named settings, and a hand-pose
        // BoneController.
        internal static GameObject Build<T>(string name, out T controller) where T : CharacterControllerBase
        {
            var root = new GameObject(name);
            root.SetActive(false);
            GameObject character = GooberPrefab.Build();
            character.name = "Character";
            character.transform.SetParent(root.transform, false);
            character.SetActive(true);

            NetworkedGooberController goober = character.GetComponent<NetworkedGooberController>();
            controller = character.AddComponent<T>();
            foreach (FieldInfo f in typeof(T).GetFields())
            {
                FieldInfo same = typeof(NetworkedGooberController).GetField(f.Name);
                if (same != null && same.FieldType == f.FieldType) f.SetValue(controller, same.GetValue(goober));
            }
            Object.DestroyImmediate(goober);
            Object.DestroyImmediate(character.GetComponent<BoltEntity>());

            character.AddComponent<BoneController>();
            root.AddComponent<Character>().character = character;
            root.AddComponent<BoltEntity>();
            root.AddComponent<GooberOnlineBehaviour>();
            return root;
        }
    }
}
