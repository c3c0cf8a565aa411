using UnityEngine;

namespace Host
{
    /// <summary>
    /// "TwistedSystem": a walled floor, the camera rig, the round (SceneParts.Round) of cars along the south wall with
    /// GameManager_TwistedSystem, whose start waits for every seat to confirm the server's seed, and a row of five
    /// blockers across the middle (TwistedSystemBlocker), the odd ones up, a barrier the cars stop at, and the even ones
    /// down, a plate they drive over.
    /// </summary>
    public static class TwistedSystemScene
    {
        public static void Build()
        {
            SceneParts.Arena(new Vector3(24f, 1f, 16f));
            SceneParts.CameraRig(new Vector3(0f, 13f, -13f), Quaternion.Euler(45f, 0f, 0f));
            var game = SceneParts.Round<GameManager_TwistedSystem>(SceneParts.Canvas(), PlayerType.GooberTwistedSystemCar,
                new Vector3(-4.5f, 0.05f, -5f), new Vector3(3f, 0f, 0f), Quaternion.identity);
            game.useCustomWaiting = true;
            for (int i = 0; i < 5; i++)
                Blocker(game.gameObject, i, new Vector3(-8f + 4f * i, 0f, 1f));
        }

        private static void Blocker(GameObject parent, int index, Vector3 position)
        {
            GameObject go = SceneParts.Child(parent, "Blocker " + (index + 1), position);
            TwistedSystemBlocker blocker = go.AddComponent<TwistedSystemBlocker>();
            blocker.index = index;
            blocker.upGameObject = SceneParts.Child(go, "Up", new Vector3(0f, 1f, 0f));
            blocker.upGameObject.AddComponent<BoxCollider>().size = new Vector3(4f, 2f, 0.5f);
            blocker.downGameObject = SceneParts.Child(go, "Down", Vector3.zero);
            blocker.downGameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Blocker Plate" };
            blocker.SetState(index % 2 == 1);
        }
    }
}
