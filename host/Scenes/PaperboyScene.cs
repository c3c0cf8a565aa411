using UnityEngine;

namespace Host
{
    /// <summary>
    /// "Paperboy": a long walled street, the round (SceneParts.Round) and GameManager_Paperboy with the street's start
    /// (spawnStart), the house it builds both rows from, the throw buttons (punch X throws left, kick B right) and the
    /// AI's throw cooldown by difficulty. The camera rig and the seats' spawns ride on the camera mover, a
    /// MovementSequencer that plays from the start of the street to its end over the round; the manager pulls each
    /// goober along with its spawn.
    /// </summary>
    public static class PaperboyScene
    {
        // The first house stands at z = StreetStart; 30 houses 25-35 apart reach about 870 further.
        public const float StreetStart = -430f;

        public static void Build()
        {
            SceneParts.Arena(new Vector3(60f, 1f, 1000f));
            GameObject rig = SceneParts.CameraRig(new Vector3(0f, 14f, StreetStart - 22f), Quaternion.Euler(35f, 0f, 0f));
            var game = SceneParts.Round<GameManager_Paperboy>(SceneParts.Canvas(), PlayerType.GooberPaperboy, new Vector3(-4.5f, 0.05f, StreetStart - 10f), new Vector3(3f, 0f, 0f), Quaternion.identity);
            GameObject go = game.gameObject;
            game.useCustomWaiting = true;
            game.playerController.enableKick = true;
            game.playerController.kick = ControllerLogicBase.Button.B;
            game.aiCurve = SceneParts.Line(0f, 3f, 1f, 1.5f);
            game.spawnStart = SceneParts.Point(go, "Spawn Start", new Vector3(0f, 0f, StreetStart), Quaternion.identity);
            game.housePrefab = House();

            // The ride starts when the round's start transition does, and reaches the end of the street with the time limit.
            GameObject mover = SceneParts.Child(go, "Camera Mover", new Vector3(0f, 0f, StreetStart - 10f));
            SceneParts.Point(mover, "Street Start", mover.transform.position, Quaternion.identity).gameObject.AddComponent<MovementSequenceElement>();
            MovementSequenceElement end = SceneParts.Point(mover, "Street End", new Vector3(0f, 0f, StreetStart + 870f), Quaternion.identity).gameObject.AddComponent<MovementSequenceElement>();
            end.time = game.gameStartTransitionTime + 1f + game.timeLimit;
            mover.AddComponent<MovementSequencer>().playOnStart = true;
            game.cameraMover = mover;
            rig.transform.SetParent(mover.transform, true);
            foreach (Transform spawn in game.spawns) spawn.SetParent(mover.transform, true);
        }

        // A house on the right of the street, seen from its origin (the second row turns it about the origin to the left):
        // its walls, the doorstep in front ("Doorstep" trigger), four blank yard props, and six places a car may be
        // parked at the kerb ("Car" collision). It waits below the street, active like a prefab asset.
        private static GameObject House()
        {
            GameObject root = SceneParts.Prop("House");
            root.transform.position = new Vector3(0f, -50f, 0f);
            Paperboy_House house = root.AddComponent<Paperboy_House>();

            GameObject walls = SceneParts.Child(root, "Walls", new Vector3(16f, 3f, 0f));
            walls.AddComponent<BoxCollider>().size = new Vector3(10f, 6f, 14f);
            house.wallRenderers.Add(walls.AddComponent<MeshRenderer>());
            walls.GetComponent<MeshRenderer>().sharedMaterial = new Material { name = "House Walls" };
            for (int i = 0; i < 10; i++)
                house.colours.Add(Color.HSVToRGB(i / 10f, 0.4f, 0.9f));

            GameObject doorstep = SceneParts.Child(root, "Doorstep", new Vector3(9.5f, 1.5f, 0f));
            BoxCollider step = doorstep.AddComponent<BoxCollider>();
            step.size = new Vector3(3f, 3f, 4f);
            step.isTrigger = true;
            doorstep.AddComponent<ProcessTrigger>().id = "Doorstep";

            for (int i = 0; i < 4; i++)
                house.props.Add(SceneParts.Child(root, "Prop " + (i + 1), new Vector3(10f + 2f * (i % 2), 0f, i < 2 ? -5f : 5f)));

            float[] kerb = { -12f, -8f, -5f, 5f, 8f, 12f };
            foreach (float z in kerb)
            {
                GameObject car = SceneParts.Child(root, "Car " + (house.cars.Count + 1), new Vector3(6.5f, 0.8f, z));
                car.AddComponent<BoxCollider>().size = new Vector3(2f, 1.6f, 3.5f);
                car.AddComponent<ProcessCollision>().id = "Car";
                house.cars.Add(car);
            }
            return root;
        }
    }
}
