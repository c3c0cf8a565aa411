using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// "Booksquirm": a walled floor (28 by 6) under the rotor, the camera rig and the round (SceneParts.Round) with
    /// GameManager_Booksquirm, the seats spawning on the floor's middle line. The rotor (BooksquirmSpinner, ConstantRotate
    /// about x) turns on an axle 6 above that line at speedScale = speedCurve(gameTime) degrees a second: 12 at the start,
    /// 40 from 45 s on. Its five walls (BooksquirmWall) are blades from 1 to 5 out from the axle, so each sweeps the whole
    /// floor at head height, its edge 1 above it; each is a row of 20 blocks 2 wide (ProcessCollision "Die"): blocks 0-13
    /// over the floor, 14-16 and 17-19 past its left and right ends. The walls come round in the order 1, 0, 4, 3, 2, each
    /// at the bottom in the middle of the 72-degree sector in which the manager counts it as the next wall. The server
    /// takes blocksCurve(gameTime) blocks out of a wall as it leaves (6 at the start, 2 at 45 s); walls 3 and 2 come round
    /// first with the gaps the scene gives them. A goober stands under a gap or its head meets a block. The AI's targets
    /// are on the floor under the blocks, one a block.
    /// </summary>
    public static class BooksquirmScene
    {
        private const float BlockWidth = 2f, Axle = 6f, Hub = 1f, Reach = 5f;

        public static void Build()
        {
            SceneParts.Arena(new Vector3(14 * BlockWidth, 1f, 6f));
            SceneParts.CameraRig(new Vector3(0f, 16f, -18f), Quaternion.Euler(35f, 0f, 0f));
            GameManager_Booksquirm game = SceneParts.Round<GameManager_Booksquirm>(SceneParts.Canvas(), PlayerType.GooberController, new Vector3(-9f, 0.05f, 0f), new Vector3(6f, 0f, 0f), Quaternion.Euler(0f, 180f, 0f));

            var rotor = new GameObject("Spinner");
            rotor.transform.position = new Vector3(0f, Axle, 0f);
            ConstantRotate turn = rotor.AddComponent<ConstantRotate>();
            turn.axis = Vector3.right;
            for (int w = 0; w < 5; w++)
            {
                // Wall w is at the bottom when the rotor has turned 36 + 72 k degrees, k its place in the order 1, 0, 4, 3, 2.
                int k = (6 - w) % 5;
                GameObject wall = SceneParts.Child(rotor, "Wall " + w, Vector3.zero);
                wall.transform.localRotation = Quaternion.Euler(-(36f + 72f * k), 0f, 0f);
                for (int i = 0; i < 20; i++)
                {
                    GameObject block = SceneParts.Child(wall, "Block " + i, new Vector3(BlockX(i), -(Hub + Reach) / 2f, 0f));
                    block.AddComponent<BoxCollider>().size = new Vector3(BlockWidth, Reach - Hub, 0.5f);
                    block.AddComponent<ProcessCollision>().id = "Die";
                }
                // The manager rolls gaps for walls 1, 0 and 4 as the round starts, and for each wall as it leaves.
                if (w == 2 || w == 3)
                    for (int i = w; i < 14; i += 4)
                        wall.transform.GetChild(i).gameObject.SetActive(false);
                wall.AddComponent<BooksquirmWall>();
            }
            game.spinner = rotor.AddComponent<BooksquirmSpinner>();
            rotor.AddComponent<BooksquirmWallLayers>();
            game.speedCurve = SceneParts.Line(0f, 12f, 45f, 40f);
            game.blocksCurve = SceneParts.Line(0f, 6f, 45f, 2f);
            for (int i = 0; i < 20; i++)
                game.aiTargets.Add(SceneParts.Point(game.gameObject, "AI Target " + i, new Vector3(BlockX(i), 0f, 0f), Quaternion.identity));
        }

        // Blocks 0-13 side by side over the floor, 14-16 on past its left end, 17-19 past its right end.
        private static float BlockX(int i)
        {
            if (i < 14) return (i - 6.5f) * BlockWidth;
            return i < 17 ? -(7.5f + i - 14) * BlockWidth : (7.5f + i - 17) * BlockWidth;
        }
    }

    /// <summary>
    /// The physics layers' part for Booksquirm's walls: their blocks pass through the goobers' bodies and meet only
    /// their ragdolls (the head), from the step each goober comes into the round.
    /// </summary>
    public sealed class BooksquirmWallLayers : MonoBehaviour
    {
        private readonly List<CapsuleCollider> bodies = new List<CapsuleCollider>();

        private void FixedUpdate()
        {
            foreach (NetworkedGooberController goober in FindObjectsOfType<NetworkedGooberController>())
            {
                CapsuleCollider body = goober.GetComponent<CapsuleCollider>();
                if (bodies.Contains(body)) continue;
                bodies.Add(body);
                foreach (Collider block in GetComponentsInChildren<Collider>(true))
                    Physics.IgnoreCollision(block, body);
            }
        }
    }
}
