using UnityEngine;

namespace Host
{
    /// <summary>
    /// "RupeeRuckus": a walled floor with a field of 60 shrubs (10 by 6, 2 units apart; the manager hides a gem in 45 of
    /// them), the camera rig, the round (SceneParts.Round, the seats in a row in front of the field) and
    /// GameManager_RupeeRuckus with the sword it puts in each goober's hand and the rupee a gem turns into.
    /// </summary>
    public static class RupeeRuckusScene
    {
        public const int Columns = 10, Rows = 6;

        public static void Build()
        {
            SceneParts.Arena(new Vector3(24f, 1f, 18f));
            SceneParts.CameraRig(new Vector3(0f, 14f, -14f), Quaternion.Euler(45f, 0f, 0f));
            GameManager_RupeeRuckus game = SceneParts.Round<GameManager_RupeeRuckus>(SceneParts.Canvas(), PlayerType.GooberController, new Vector3(-5f, 0.05f, -7f), new Vector3(3f, 0f, 0f), Quaternion.identity);

            GameObject sword = SceneParts.Prop("Sword");
            sword.transform.position = new Vector3(0f, -50f, 0f);
            sword.AddComponent<Weapon>().weapon = "Sword";
            game.weaponPrefab = sword;
            game.rupeePrefab = SceneParts.Prop("Rupee");

            GameObject cutVFX = SceneParts.Prop("Cut Shrub VFX");
            var field = new GameObject("Shrubs");
            for (int r = 0; r < Rows; r++)
                for (int c = 0; c < Columns; c++)
                    game.shrubs.Add(Shrub(field, new Vector3(-9f + 2f * c, 0f, -3f + 2f * r), cutVFX));
        }

        // A shrub: its reach (a trigger the action volumes see, carrying Shrub), the bush that blocks the way until it is
        // cut (its SphereCollider is destroyed then) and the roots left behind.
        private static Shrub Shrub(GameObject parent, Vector3 position, GameObject cutVFX)
        {
            GameObject go = SceneParts.Child(parent, "Shrub", position);
            SphereCollider reach = go.AddComponent<SphereCollider>();
            reach.center = new Vector3(0f, 0.6f, 0f);
            reach.radius = 0.6f;
            reach.isTrigger = true;
            Shrub shrub = go.AddComponent<Shrub>();
            shrub.shrub = SceneParts.Child(go, "Bush", Vector3.zero);
            SphereCollider bush = shrub.shrub.AddComponent<SphereCollider>();
            bush.center = new Vector3(0f, 0.5f, 0f);
            bush.radius = 0.5f;
            shrub.roots = SceneParts.Child(go, "Roots", Vector3.zero);
            shrub.roots.SetActive(false);
            shrub.vfx = cutVFX;
            return shrub;
        }
    }
}
