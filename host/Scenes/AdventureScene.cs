using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// "Adventure" (Island cruise): the round (SceneParts.Round) of adventure goobers in a row at the south end of a walled
    /// island facing +z, and GameManager_Adventure with its world laid out plainly. Along seat 0's lane (x = -1.5): the gems
    /// ("Collectable" triggers, Bolt entities spawned at gemSpawns), the gem trophy's spawn past them, and the trophy hall:
    /// a row of twelve slots across the island, each a podium (TrophyPodium), the slot's point and its "TrophyHall_X"
    /// trigger. Around the lane, the zones: the spawns of the trophies already lying there (Maze, Arena, Goober, Jungle,
    /// Cave, Mountain), the chicken coop (an OverlappingTrigger) with five chickens, the whale (its Animator, the
    /// OverlappingTriggers of its mouth and its pizza, the platform it moves), the mountain's rock area and the rocks'
    /// line, the car goals, the race's checkpoints, the ghost house (its trigger and 14 ghost spawns), the house voice's
    /// trigger, the ice, the disappearing blocks round their centre, the arena's killzone, the zones' music triggers, a
    /// car, a pizza, a sword, a hammer, a bomb by a breakable rock, a switch and its gate, a checkpoint, and under the
    /// island a "Respawn" volume and a "RespawnTrophy" one. Also the seven split-screen player cameras
    /// (CameraFollower_Adventure with its death effect, tint and canvas), the overview camera of the intro, the race timer
    /// and the trophies, gem, rock and ghost prefabs, kept in the scene.
    /// </summary>
    public static class AdventureScene
    {
        public const float Lane = -1.5f, HallZ = -12f, GemTrophyZ = -30f;

        // The hall's slots from west to east; the gem's is on seat 0's lane.
        public static readonly string[] Trophies = { "Maze", "Arena", "Chicken", "Goober", "Jungle", "Cave", "Gem", "Mountain", "Bomb", "Car", "Race", "Pizza" };

        public static void Build()
        {
            SceneParts.Arena(new Vector3(80f, 0f, 120f));
            GameObject rig = SceneParts.CameraRig(new Vector3(0f, 30f, -70f), Quaternion.Euler(30f, 0f, 0f));
            Canvas canvas = SceneParts.Canvas();
            var game = SceneParts.Round<GameManager_Adventure>(canvas, PlayerType.GooberAdventure, new Vector3(Lane, 0.05f, -50f), new Vector3(1f, 0f, 0f), Quaternion.identity);
            GameObject go = game.gameObject;
            game.ignoreGameOvertime = true;
            game.doTimerSounds = false;
            game.updateScoreTexts = false;
            game.gameCamera = rig;
            game.playerController.enablePickupObject = true;
            game.playerController.pickupObject = ControllerLogicBase.Button.B;
            game.playerController.enableKick = true;
            game.playerController.kick = ControllerLogicBase.Button.Y;

            SceneParts.Intro(go);

            game.listener = new GameObject("Audio Listener").AddComponent<AudioListener>();
            game.scoresTop = SceneParts.Scores(canvas);
            game.clockMidPos = SceneParts.Child(canvas.gameObject, "Clock Mid Position", new Vector3(0f, 450f, 0f)).AddComponent<RectTransform>();
            game.raceTimerUI = SceneParts.Text(canvas.gameObject, "Race Timer", new Vector3(0f, 400f, 0f));
            SceneParts.PlayerCameras(game.cameras);
            game.splashVFX = SceneParts.Prop("Splash VFX");
            game.poofVFX = SceneParts.Prop("Poof VFX");
            game.bombExplosion = SceneParts.Prop("Bomb Explosion");

            Hall(game);
            Zones(game);
            Gems(game);
            go.AddComponent<AdventureReport>().game = game;
        }

        // The hall's row: for each trophy its podium, the point it stands on and the trigger that takes it; the prefab and
        // the spawn of its zone.
        private static void Hall(GameManager_Adventure game)
        {
            var hall = new GameObject("Trophy Hall");
            for (int i = 0; i < Trophies.Length; i++)
            {
                string name = Trophies[i];
                float x = Lane + 3f * (i - 6);
                GameObject podium = SceneParts.Child(hall, name + " Podium", new Vector3(x, 0.05f, HallZ + 1.5f));
                podium.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = name + " Podium", color = Color.green };
                podium.AddComponent<TrophyPodium>().trophyName = name;
                GameObject slot = SceneParts.Child(hall, name + " Slot", new Vector3(x, 0.5f, HallZ));
                SceneParts.Trigger(hall, "TrophyHall_" + name, new Vector3(x, 1.5f, HallZ), new Vector3(2.8f, 3f, 2.8f));
                Set(game, name.ToLower() + "TrophyHallPos", slot);
                Set(game, name.ToLower() + "TrophyPrefab", TrophyPrefab(name));
                Set(game, name.ToLower() + "TrophySpawn", SceneParts.Point(hall, name + " Spawn", ZoneSpawn(i), Quaternion.identity));
            }
            game.gooberFaceTrophyPrefab = TrophyPrefab("Completed");
            game.gooberFaceTrophySpawn = SceneParts.Point(hall, "Completed Spawn", new Vector3(Lane, 0.5f, HallZ + 6f), Quaternion.identity);
        }

        // Where a trophy's zone has it: the gem's past the gems on seat 0's lane, the others in a column east of the lane.
        private static Vector3 ZoneSpawn(int i)
        {
            return Trophies[i] == "Gem" ? new Vector3(Lane, 0.5f, GemTrophyZ) : new Vector3(20f, 0.5f, -50f + 8f * i);
        }

        private static void Set(GameManager_Adventure game, string field, object value)
        {
            typeof(GameManager_Adventure).GetField(field).SetValue(game, value);
        }

        // A trophy: tagged "Holdable", a box with a body, held by goobers (HoldableObjectGravity, falling while nobody
        // holds it), named for its hall slot.
        private static GameObject TrophyPrefab(string name)
        {
            GameObject trophy = SceneParts.Template(name + " Trophy");
            trophy.tag = "Holdable";
            trophy.AddComponent<BoltEntity>();
            trophy.AddComponent<Rigidbody>().mass = 0.5f;
            trophy.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.8f, 0.6f);
            trophy.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = name + " Trophy" };
            trophy.AddComponent<HoldableObjectGravity>();
            trophy.AddComponent<Trophy>().trophyName = name;
            return trophy;
        }

        // The gems along seat 0's lane before the gem trophy's spawn: "Collectable" triggers the server spawns.
        private static void Gems(GameManager_Adventure game)
        {
            GameObject gem = SceneParts.Template("Gem");
            gem.AddComponent<BoltEntity>();
            SphereCollider reach = gem.AddComponent<SphereCollider>();
            reach.radius = 0.6f;
            reach.isTrigger = true;
            gem.AddComponent<ProcessTrigger>().id = "Collectable";
            gem.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Gem" };
            game.gemPrefab = gem;
            var gems = new GameObject("Gem Spawns");
            for (int i = 0; i < 3; i++)
                game.gemSpawns.Add(SceneParts.Point(gems, "Gem Spawn " + (i + 1), new Vector3(Lane, 0.8f, -44f + 4f * i), Quaternion.identity));
        }

        // The zones east of the lane, apart from one another.
        private static void Zones(GameManager_Adventure game)
        {
            var zones = new GameObject("Zones");
            game.chickenCoop = Overlap(zones, "Chicken Coop", new Vector3(30f, 1f, -40f), new Vector3(6f, 2f, 6f));
            for (int i = 0; i < 5; i++) Chicken(zones, new Vector3(26f + 2f * i, 0.35f, -30f));

            game.whale = SceneParts.Child(zones, "Whale", new Vector3(30f, 0f, 0f)).AddComponent<Animator>();
            game.whaleTrigger = Overlap(zones, "Whale Mouth", new Vector3(30f, 1f, -3f), new Vector3(6f, 2f, 4f));
            game.whalePizza = Overlap(zones, "Whale Pizza", new Vector3(30f, 1f, 0f), new Vector3(2f, 2f, 2f));
            GameObject platform = SceneParts.Child(zones, "Whale Platform", new Vector3(30f, 0f, 4f));
            platform.SetActive(false);
            platform.AddComponent<Rigidbody>().isKinematic = true;
            platform.AddComponent<BoxCollider>().size = new Vector3(3f, 0.5f, 3f);
            game.whalePlatform = platform.AddComponent<PlatformMovement>();
            game.whalePlatform.offsetByServerTime = true;
            for (int i = 0; i < 2; i++)
            {
                MovementSequenceElement point = SceneParts.Child(zones, "Whale Platform Point " + (i + 1), new Vector3(30f, 0f, 4f + 10f * i)).AddComponent<MovementSequenceElement>();
                point.time = 5f * i;
                game.whalePlatform.waypoints.Add(point);
            }

            game.mountainRocks = Overlap(zones, "Mountain Rocks", new Vector3(30f, 1f, 20f), new Vector3(6f, 2f, 6f));
            game.rockSpawnPos = SceneParts.Point(zones, "Rock Spawn", new Vector3(27f, 12f, 24f), Quaternion.identity);
            game.rockSpawnPos2 = SceneParts.Point(zones, "Rock Spawn 2", new Vector3(33f, 12f, 24f), Quaternion.identity);
            game.rockPrefab = RockPrefab.Build();

            game.ghostTrigger = Overlap(zones, "Ghost House", new Vector3(30f, 1f, 40f), new Vector3(10f, 2f, 10f));
            GameObject ghost = SceneParts.Template("Ghost");
            ghost.AddComponent<BoltEntity>();
            GhostPrefab.Parts(ghost);
            ghost.AddComponent<GhostBehaviour>();
            game.ghostPrefab = ghost;
            GameObject boss = SceneParts.Template("Boss Ghost");
            boss.AddComponent<BoltEntity>();
            GhostPrefab.Parts(boss);
            boss.AddComponent<GhostBehaviour>().speed = 2f;
            game.bossGhost = boss;
            for (int i = 0; i < 14; i++)
                game.ghostSpawns.Add(SceneParts.Point(zones, "Ghost Spawn " + (i + 1), new Vector3(26f + 2f * (i % 5), 1f, 37f + 2f * (i / 5)), Quaternion.identity));

            var race = new GameObject("Race");
            for (int i = 0; i < 3; i++)
            {
                GameObject goal = SceneParts.Trigger(race, "RaceGoal", new Vector3(-25f, 1f, -40f + 20f * i), new Vector3(6f, 2f, 2f));
                goal.AddComponent<IntID>().id = i;
                game.raceTriggers.Add(goal);
            }
            for (int i = 0; i < 9; i++)
            {
                // The goal's own object is its root, whose material the game turns green.
                GameObject goal = new GameObject("CarGoal_" + i);
                goal.transform.position = new Vector3(-35f, 1f, -40f + 8f * i);
                goal.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Car Goal" };
                BoxCollider box = goal.AddComponent<BoxCollider>();
                box.size = new Vector3(4f, 2f, 2f);
                box.isTrigger = true;
                goal.AddComponent<ProcessTrigger>().id = "CarGoal_" + i;
                goal.AddComponent<Switch_VFXSpawner>().vfxPrefab = SceneParts.Prop("Car Goal VFX");
            }
            Car(zones, new Vector3(-25f, 0.6f, -50f));
            Pizza(zones, new Vector3(24f, 0.3f, 0f));
            Sword(zones, "Sword", WeaponType.MASTER_SWORD, new Vector3(23f, 0.3f, 40f));
            Sword(zones, "Hammer", WeaponType.HAMMER, new Vector3(23f, 0.3f, 44f));
            Bomb(zones, new Vector3(-10f, 0.3f, 10f));
            GameObject destructable = SceneParts.Child(zones, "Destructable Rock", new Vector3(-10f, 1f, 13f));
            destructable.transform.SetParent(null, true);
            destructable.AddComponent<BoltEntity>();
            destructable.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
            destructable.AddComponent<StringID>().id = "DestructableRock";

            // The switch that opens a gate, the checkpoint, and the disappearing blocks round their centre.
            GameObject gate = SceneParts.Child(zones, "Gate", new Vector3(-10f, 1.5f, -26f));
            gate.AddComponent<BoxCollider>().size = new Vector3(4f, 3f, 1f);
            GameObject lever = SceneParts.Child(zones, "Switch", new Vector3(-10f, 0.5f, -30f));
            lever.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 1f);
            lever.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Switch" };
            lever.AddComponent<TargetVFX>();
            lever.AddComponent<Switch>().toggleObjects.Add(gate);
            lever.AddComponent<ProcessCollision>().id = "Switch";
            SceneParts.Trigger(zones, "Checkpoint", new Vector3(-10f, 1f, -20f), new Vector3(4f, 2f, 2f));
            for (int i = 0; i < 3; i++)
            {
                GameObject block = SceneParts.Child(zones, "Disappearing Block " + (i + 1), new Vector3(-27f + 2f * i, -0.5f, 50f));
                block.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 2f);
                block.AddComponent<ProcessCollision>().id = "DisappearingBlock";
                game.disappearingBlocks.Add(block.AddComponent<DisappearingBlock>());
            }
            // Each zone's music starts at its trigger (Music_0 the house's ... Music_9 the whale's), in a row along x = 10.
            for (int i = 0; i < 10; i++) SceneParts.Trigger(zones, "Music_" + i, new Vector3(10f, 1f, -45f + 10f * i), new Vector3(4f, 2f, 4f));
            game.arenaKillzones.Add(Overlap(zones, "Arena Killzone", new Vector3(-25f, 1f, 10f), new Vector3(8f, 2f, 8f)));
            game.houseVoicePos = SceneParts.Point(zones, "House Voice", new Vector3(-10f, 2f, -50f), Quaternion.identity);
            SceneParts.Trigger(zones, "HouseVoice", new Vector3(-10f, 1f, -50f), new Vector3(4f, 2f, 4f));
            SceneParts.Trigger(zones, "IceVolume", new Vector3(-25f, 1f, 30f), new Vector3(10f, 2f, 10f));
            game.disappearingBlocksCenter = SceneParts.Point(zones, "Disappearing Blocks", new Vector3(-25f, 0f, 50f), Quaternion.identity);
            SceneParts.Trigger(zones, "Respawn", new Vector3(0f, -20f, 0f), new Vector3(200f, 4f, 200f));
            SceneParts.Trigger(zones, "RespawnTrophy", new Vector3(0f, -14f, 0f), new Vector3(200f, 4f, 200f));
        }

        private static OverlappingTrigger Overlap(GameObject parent, string name, Vector3 position, Vector3 size)
        {
            GameObject go = SceneParts.Child(parent, name, Vector3.zero);
            go.transform.position = position;
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = true;
            return go.AddComponent<OverlappingTrigger>();
        }

        // A holdable: tagged "Holdable", a body and one collider, a Bolt entity of the scene, at a world position.
        private static GameObject Holdable(GameObject parent, string name, Vector3 position, float radius)
        {
            GameObject go = SceneParts.Child(parent, name, Vector3.zero);
            go.transform.position = position;
            go.transform.SetParent(null, true);
            go.tag = "Holdable";
            go.AddComponent<BoltEntity>();
            go.AddComponent<Rigidbody>().mass = 0.3f;
            go.AddComponent<SphereCollider>().radius = radius;
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = name };
            return go;
        }

        // The pizza the whale eats: its root's ProcessTrigger ("Pizza") names it.
        private static void Pizza(GameObject parent, Vector3 position)
        {
            GameObject pizza = Holdable(parent, "Pizza", position, 0.3f);
            pizza.AddComponent<HoldableObjectGravity>();
            pizza.AddComponent<ProcessTrigger>().id = "Pizza";
        }

        // A sword or hammer: its blade a trigger ("Sword" or "Hammer") with the speed its hit reads.
        private static void Sword(GameObject parent, string id, WeaponType type, Vector3 position)
        {
            GameObject sword = Holdable(parent, id, position, 0.3f);
            sword.AddComponent<HoldableSword>().type = type;
            GameObject blade = SceneParts.Child(sword, "Blade", new Vector3(0f, 0f, 0.8f));
            BoxCollider box = blade.AddComponent<BoxCollider>();
            box.size = new Vector3(0.3f, 0.3f, 1.2f);
            box.isTrigger = true;
            blade.AddComponent<ProcessTrigger>().id = id;
            blade.AddComponent<VelocityCalculator>();
        }

        // A bomb: its fuse's particles, its burst, and the reach of its blast (an OverlappingTrigger) round it.
        private static void Bomb(GameObject parent, Vector3 position)
        {
            GameObject bomb = Holdable(parent, "Bomb", position, 0.3f);
            HoldableBomb fuse = bomb.AddComponent<HoldableBomb>();
            GameObject sparks = SceneParts.Child(bomb, "Fuse", new Vector3(0f, 0.35f, 0f));
            sparks.AddComponent<ParticleSystem>();
            sparks.AddComponent<DestroyAfterTime>().paused = true;
            fuse.fuseParticles = sparks;
            fuse.explodePrefab = SceneParts.Prop("Bomb Burst");
            fuse.explosionRadius = 3f;
            fuse.explosionForce = 10f;
            fuse.upForce = 10f;
            SphereCollider reach = bomb.AddComponent<SphereCollider>();
            reach.radius = 3f;
            reach.isTrigger = true;
            bomb.AddComponent<OverlappingTrigger>();
        }

        // The car: a box body that a goober beside it gets into (kick), the server's entity.
        private static void Car(GameObject parent, Vector3 position)
        {
            GameObject car = SceneParts.Child(parent, "Car", Vector3.zero);
            car.transform.position = position;
            car.transform.SetParent(null, true);
            car.AddComponent<BoltEntity>();
            car.AddComponent<Rigidbody>().mass = 5f;
            car.AddComponent<BoxCollider>().size = new Vector3(2f, 1.2f, 3.5f);
            car.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Car" };
            car.AddComponent<GooberCarController>();
            car.AddComponent<VelocityCalculator>();
            car.AddComponent<ProcessCollision>().id = "Car";
        }

        // A chicken: a light body tagged "Holdable" that goobers carry (HoldableObjectGravity), which the coop counts.
        private static void Chicken(GameObject parent, Vector3 position)
        {
            GameObject chicken = Holdable(parent, "Chicken", position, 0.35f);
            chicken.AddComponent<HoldableObjectGravity>();
            chicken.AddComponent<Chicken>();
        }
    }

    /// <summary>
    /// Prints the adventure's lasting results for the report: at the start, the trophies standing in the hall; then each
    /// trophy unlocked, with the profile's experience.
    /// </summary>
    public sealed class AdventureReport : MonoBehaviour
    {
        public GameManager_Adventure game;
        private List<string> unlocked;

        private void LateUpdate()
        {
            if (!game.gameStarted) return;
            List<string> now = AdventureScene.Trophies.Where(t => (bool)typeof(StatsManager).GetField("TrophyUnlock_" + t).GetValue(StatsManager.instance)).ToList();
            if (unlocked == null)
            {
                Report.Out.WriteLine("   adventure at {0:F1} s: in the hall {1}", GameHost.Now,
                    string.Join(", ", FindObjectsOfType<Trophy>().Where(t => Vector3.Distance(t.transform.position, Slot(t.trophyName)) < 0.5f).Select(t => t.trophyName)));
            }
            else if (now.Count > unlocked.Count)
            {
                SaveData save = SaveManager.instance.data;
                Report.Out.WriteLine("   adventure at {0:F1} s: unlocked {1}; experience {2} (level {3})", GameHost.Now, string.Join(", ", now.Except(unlocked)), save.playerExp, save.playerLevel);
            }
            unlocked = now;
        }

        private Vector3 Slot(string trophy)
        {
            var slot = typeof(GameManager_Adventure).GetField(trophy.ToLower() + "TrophyHallPos");
            return slot == null ? Vector3.one * 1e6f : ((GameObject)slot.GetValue(game)).transform.position;
        }
    }
}
