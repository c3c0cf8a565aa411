using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The parts of a board scene, which every board lays out its own way (WillysPizzaParty and TempleOfGoobers read the
    /// same fields): Board builds the manager (SceneParts.Manager) on a walled floor with the cutscene manager and its
    /// sixteen elements (the intro's 0-8, the ending's 0 and 9-15), the seats' pen beside the first tile with the intro
    /// dice over the spawns, the camera rig that follows the turn, the HUD (a panel and an icon camera per seat, the turn
    /// texts, the minigame panel, the results), the ending's score stands, banner, lights and camera spots, the shop's
    /// five items and the blank effects and props the board spawns; Ring lays its tiles in a loop, each a "BG_Tile"
    /// trigger whose walls toward the tiles before and after it open per player; Dialog puts a choice dialog on a tile.
    /// </summary>
    public static class BoardScene
    {
        public const float TileSize = 4f;
        // The turn die hangs this high over the goober it is for, within reach of a jump.
        public const float DiceHeight = 3.2f;
        public const float PenDepth = 3.25f;

        private static readonly string[] CutsceneIds =
        {
            "Overview", "Intro_1", "Intro_2", "Dice", "Intro_3", "Intro_4", "Intro_5", "Intro Waiting", "Intro6",
            "End_1", "End_2", "End_3", "End_4", "EndBonus_1", "EndBonus_2", "EndBonus_3"
        };

        private static readonly string[] CutsceneTexts =
        {
            null, "Welcome to the board!", "Buy things on your way round, and collect the most trophies.",
            "Jump into your die: the highest roll goes first!", "Each round ends in a minigame.",
            "The better you place, the more Gooberbucks you win.", "Here we go!", null, null,
            "The game is over!", null, null, null, "", "", ""
        };

        // A board's manager T on a walled floor of the given size, with every part but the tiles (Ring and Dialog lay
        // them); the seats wait two by two in a pen just south of `entry`, the first tile's place.
        internal static T Board<T>(Vector3 floor, Vector3 entry) where T : GameManagerBase
        {
            // Made first, so that the board's Awake finds this scene's instance when it queues the cutscenes.
            BG_CutsceneManager cutscenes = new GameObject("Cutscenes").AddComponent<BG_CutsceneManager>();
            SceneParts.Arena(floor);
            GameObject rig = SceneParts.CameraRig(new Vector3(0f, 22f, -16f), Quaternion.Euler(55f, 0f, 0f));
            Canvas canvas = SceneParts.Canvas();
            GameObject ui = canvas.gameObject;

            // The pen is as wide as a tile and just deep enough for two rows, so that a goober anywhere in it reaches the
            // first tile in one stride.
            Vector3 pen = entry - new Vector3(0f, 0f, TileSize / 2f + PenDepth / 2f);
            T game = SceneParts.Manager<T>(PlayerType.GooberController,
                i => pen + new Vector3(i % 2 == 0 ? -1f : 1f, 0.05f, i < 2 ? 0.6f : -0.9f), Quaternion.Euler(0f, 180f, 0f));
            GameObject go = game.gameObject;
            game.canvas = canvas;
            game.waitForPlayersTransition = true;
            game.useCustomWaiting = true;
            game.transition = SceneParts.Image(ui, "Transition");
            game.isBoardGame = true;
            game.ignoreGameOvertime = true;
            game.itemDatabase = Items();
            Wall(go, "Pen West", pen + new Vector3(-TileSize / 2f - 0.1f, 3f, 0f), new Vector3(0.2f, 6f, PenDepth));
            Wall(go, "Pen East", pen + new Vector3(TileSize / 2f + 0.1f, 3f, 0f), new Vector3(0.2f, 6f, PenDepth));
            Wall(go, "Pen South", pen + new Vector3(0f, 3f, -PenDepth / 2f - 0.1f), new Vector3(TileSize, 6f, 0.2f));

            dynamic board = game;
            board.diceSpawnOffset = DiceHeight;
            Transform overview = SceneParts.Point(go, "Overview", rig.transform.position, rig.transform.rotation);
            BG_CameraFollower follower = rig.AddComponent<BG_CameraFollower>();
            follower.overviewPosition = overview;
            board.cameraFollower = follower;
            for (int i = 0; i < 4; i++)
            {
                Vector3 spawn = game.spawns[i].position;
                GameObject die = SceneParts.Child(go, "Intro Dice " + (i + 1), Vector3.zero);
                die.transform.position = spawn + Vector3.up * DiceHeight;
                Dice(die, "Dice");
                die.SetActive(false);
                board.introDice[i] = die;
                board.winnerCamPos[i] = SceneParts.Point(go, "Winner Camera " + (i + 1), spawn + new Vector3(0f, 3f, -6f), Quaternion.Euler(20f, 0f, 0f));
                board.playerLights.Add(Light(go, "Player Light " + (i + 1), spawn + Vector3.up * 5f, false));
            }
            board.globalLights.Add(Light(go, "Sun", new Vector3(0f, 20f, 0f), true));

            GameObject dicePrefab = SceneParts.Template("Turn Dice");
            Dice(dicePrefab, "DiceTurn");
            ConstantWaveLocal wave = dicePrefab.AddComponent<ConstantWaveLocal>();
            wave.speed = 180f;
            wave.scale = 0.2f;
            board.dicePrefab = dicePrefab;
            board.doubleDiceMat = new Material { name = "Double Dice" };
            board.halfDiceMat = new Material { name = "Half Dice" };
            board.playerTargetScaleCurveIn = SceneParts.Line(0f, 1f, 0.5f, 1.5f);
            board.playerTargerScaleCurveOut = SceneParts.Line(0f, 1.5f, 0.5f, 1f);

            GameObject impact = Effect("Dice Impact VFX");
            impact.AddComponent<PlaySFX>();
            board.diceImpactVFX = impact;
            board.diceRollUI = RollNumber();
            board.spawnVFX = Effect("Spawn VFX");
            board.explosionVFX = SceneParts.Explosion();
            GameObject fire = SceneParts.Template("Fire Particles");
            fire.AddComponent<ParticleSystem>();
            board.fireParticlesPrefab = fire;
            board.pizzaPrefab = SceneParts.Template("Pizza");
            board.trophyPrefab = Effect("Trophy");
            board.tilePopupVFXPrefab = TilePopup();
            board.winnerScoreUIPrefab = ScoreStand();

            Hud(board, ui);
            Ending(board, ui);
            Cutscenes(cutscenes, ui, overview);
            new GameObject("Board Report").AddComponent<BoardReport>().game = game;
            return game;
        }

        // The tiles at the given places, in the order a goober walks them (the last leads back to the first, the board's
        // start beside the pen); every side of a tile is walled, and the walls toward the tile before and after it (and
        // the first tile's toward the pen) are the StringID walls the board opens for the players it lets through.
        internal static List<BG_Tile> Ring(GameManagerBase game, IList<Vector3> places)
        {
            dynamic board = game;
            var root = new GameObject("Tiles");
            GameObject battleDialog = SceneParts.Template("Battle Dialog");
            Dialog(battleDialog, DialogType.BATTLE_GAME);
            var battleTile = new Material { name = "Battle Tile" };
            var bombIcon = new Texture2D(1, 1, TextureFormat.RGBA32, false) { name = "Bomb Icon" };
            var tiles = new List<BG_Tile>();
            for (int i = 0; i < places.Count; i++)
            {
                GameObject go = SceneParts.Child(root, "Tile " + (i + 1), places[i]);
                // Out of the goobers' ground ray, which takes a trigger under it for no ground.
                go.layer = LayerMask.NameToLayer("Ignore Raycast");
                BoxCollider trigger = go.AddComponent<BoxCollider>();
                trigger.center = new Vector3(0f, 0.5f, 0f);
                // A goober (radius 0.5) meets it once its middle is just past the gate it came through.
                trigger.size = new Vector3(TileSize - 1.1f, 1f, TileSize - 1.1f);
                trigger.isTrigger = true;
                go.AddComponent<ProcessTrigger>().id = "BG_Tile";
                go.AddComponent<TargetVFX>().r = Renderer(go, "Tile");
                BG_Tile tile = go.AddComponent<BG_Tile>();
                tile.tileBase = Renderer(SceneParts.Child(go, "Tile Base", Vector3.zero), "Tile Border");
                tile.battleDialogPrefab = battleDialog;
                tile.battleTileMat = battleTile;
                tile.bombIcon = bombIcon;
                tile.isFirstTile = i == 0;
                tiles.Add(tile);
            }
            for (int i = 0; i < tiles.Count; i++)
            {
                Vector3 next = places[(i + 1) % places.Count], prev = places[(i + places.Count - 1) % places.Count];
                tiles[i].nextTiles.Add(tiles[(i + 1) % tiles.Count]);
                foreach (Vector3 side in new[] { Vector3.right, Vector3.left, Vector3.forward, Vector3.back })
                {
                    Vector3 across = places[i] + side * TileSize;
                    bool gate = (across - next).magnitude < 0.1f || (across - prev).magnitude < 0.1f || (i == 0 && side == Vector3.back);
                    // Too high to jump over, even from another goober's head.
                    Vector3 size = side.x != 0f ? new Vector3(0.2f, 6f, TileSize) : new Vector3(TileSize, 6f, 0.2f);
                    GameObject wall = SceneParts.Child(tiles[i].gameObject, gate ? "Gate" : "Wall", side * (TileSize / 2f) + Vector3.up * 3f);
                    wall.AddComponent<BoxCollider>().size = size;
                    wall.AddComponent<MeshRenderer>();
                    if (!gate) continue;
                    wall.AddComponent<StringID>().id = "Gate";
                    tiles[i].walls.Add(wall.GetComponent<Collider>());
                }
            }
            board.allTiles = tiles;
            board.firstTile = tiles[0];
            return tiles;
        }

        // Makes the tile a dialog tile of the given type: passing it (landing on it, for a battle) opens the dialog.
        internal static TileDialog Dialog(BG_Tile tile, DialogType type)
        {
            GameObject go = SceneParts.Child(tile.gameObject, "Dialog", Vector3.up * 3f);
            go.SetActive(false);
            tile.dialog = Dialog(go, type);
            tile.useCustomWait = true;
            tile.canHaveTrap = false;
            if (type == DialogType.BATTLE_GAME)
            {
                tile.hasToLandOnSpace = true;
                tile.scoreModOnDone = 0;
            }
            return tile.dialog;
        }

        // The dialog's text pages (TileDialog.Validate's failure codes pick the page) and its choices, the last (or, on a
        // yes/no offer, the first) refusing.
        private static TileDialog Dialog(GameObject go, DialogType type)
        {
            TileDialog dialog = go.AddComponent<TileDialog>();
            dialog.dType = type;
            string[] pages, choices = new string[0];
            switch (type)
            {
                case DialogType.SHOP:
                    pages = new[] { "Welcome to the shop! Pick one item." };
                    choices = new[] { "Item 1", "Item 2", "Item 3", "Item 4", "No thanks" };
                    dialog.refuseIndex = 4;
                    dialog.extraText = SceneParts.Text(go, "Item Description", Vector3.down);
                    break;
                case DialogType.BUY_PIZZA:
                    pages = new[] { "Buy a pizza for 3000?", "Here's your pizza: take it to Willy!", "You can't afford a pizza.",
                        "You're carrying a pizza already.", "Maybe next time.", "No pizza here: the next one is at another shop." };
                    choices = new[] { "No", "Yes" };
                    break;
                case DialogType.BUY_TROPHY:
                    pages = new[] { "Buy a trophy for 3000?", "Here's your trophy!", "You can't afford a trophy.", "", "Maybe next time.", "" };
                    choices = new[] { "No", "Yes" };
                    break;
                case DialogType.WILLY_PIZZA:
                    pages = new[] { "Willy takes your pizza: here's a trophy!", "Willy wants a pizza! Buy one and bring it here." };
                    dialog.autoProcess = true;
                    break;
                default:
                    pages = new[] { "" };
                    dialog.autoProcess = true;
                    break;
            }
            for (int i = 0; i < pages.Length; i++)
            {
                dialog.text.Add(SceneParts.Text(go, "Page " + (i + 1), Vector3.zero));
                dialog.text[i].text = pages[i];
            }
            dialog.hasChoices = choices.Length > 0;
            for (int i = 0; i < choices.Length; i++)
            {
                TextMeshProUGUI text = SceneParts.Text(go, "Choice " + (i + 1), new Vector3(0f, -0.5f - 0.4f * i, 0f));
                text.text = choices[i];
                dialog.choices.Add(new TileDialogSelection { selectionText = text, unselectedColor = Color.white, selectedColor = Color.red });
            }
            return dialog;
        }

        // The shop's items, in the order the board code numbers them: 0 the double die, 1 the half die, 2 the bomb trap,
        // 3 the battle tile, 4 fire.
        private static List<StoreItemData> Items()
        {
            string[] ids = { "ITEM_DOUBLE_DICE", "ITEM_HALF_DICE", "ITEM_BOMB", "ITEM_BATTLE_TILE", "ITEM_FIRE" };
            int[] costs = { 1000, 500, 1000, 1500, 2000 };
            var items = new List<StoreItemData>();
            for (int i = 0; i < ids.Length; i++)
                items.Add(new StoreItemData { itemName = ids[i], itemDesc = ids[i] + "_DESC", cost = costs[i], icon = new Texture2D(1, 1, TextureFormat.RGBA32, false) { name = ids[i] } });
            return items;
        }

        private static void Hud(dynamic board, GameObject ui)
        {
            GameObject icons = SceneParts.Child(ui, "Player Icons", new Vector3(0f, 450f, 0f));
            icons.AddComponent<HorizontalLayoutGroup>();
            GameObject results = SceneParts.Child(ui, "Minigame Results", Vector3.zero);
            for (int i = 0; i < 4; i++)
            {
                GameObject slot = SceneParts.Child(icons, "Seat Panel " + (i + 1), new Vector3(-600f + 400f * i, 0f, 0f));
                slot.SetActive(false);
                GameObject panel = SceneParts.Child(slot, "Panel", Vector3.zero);
                BG_PlayerUI seat = panel.AddComponent<BG_PlayerUI>();
                seat.backgroundPanel = SceneParts.Child(panel, "Background", Vector3.zero).AddComponent<Image>();
                seat.playerName = SceneParts.Text(panel, "Name", new Vector3(0f, 40f, 0f));
                seat.playerPoints = SceneParts.Text(panel, "Gooberbucks", Vector3.zero);
                seat.playerTrophies = SceneParts.Text(panel, "Trophies", new Vector3(0f, -40f, 0f));
                seat.itemIcon = SceneParts.Child(panel, "Item", new Vector3(100f, 0f, 0f)).AddComponent<RawImage>();
                board.playerIcons[i] = seat;
                GameObject camera = SceneParts.Child(ui, "Icon Camera " + (i + 1), Vector3.zero);
                camera.SetActive(false);
                board.playerIconCameras[i] = camera.AddComponent<Camera>();

                GameObject row = SceneParts.Child(results, "Result " + (i + 1), new Vector3(0f, 150f - 100f * i, 0f));
                row.SetActive(false);
                BG_PostGameUI result = row.AddComponent<BG_PostGameUI>();
                result.backgroundPanel = SceneParts.Child(row, "Background", Vector3.zero).AddComponent<Image>();
                result.playerPlace = SceneParts.Text(row, "Place", new Vector3(-300f, 0f, 0f));
                result.playerScoreEquation = SceneParts.Text(row, "Equation", Vector3.zero);
                result.playerScoreTotal = SceneParts.Text(row, "Total", new Vector3(300f, 0f, 0f));
                board.gameScoresUI[i] = result;
            }
            board.minigameResults = results;
            board.turnText = SceneParts.Text(ui, "Turn", new Vector3(0f, 100f, 0f));
            board.playerTurnText = SceneParts.Text(ui, "Player Turn", Vector3.zero);
            board.ping = SceneParts.Text(ui, "Ping", new Vector3(-800f, 500f, 0f));
            board.showMapUI = SceneParts.TextProp("Y: Show Map");
            board.showMapUI.transform.SetParent(ui.transform, false);
            board.useItemUI = SceneParts.TextProp("B: Use Item");
            board.useItemUI.transform.SetParent(ui.transform, false);

            GameObject rules = SceneParts.Child(ui, "Minigame Rules", Vector3.zero);
            BG_GameRules gameRules = rules.AddComponent<BG_GameRules>();
            gameRules.panel = SceneParts.Child(rules, "Panel", Vector3.zero);
            gameRules.container = SceneParts.Child(gameRules.panel, "Rules Container", Vector3.zero);
            gameRules.battleInfo = SceneParts.Child(gameRules.panel, "Battle", Vector3.zero);
            gameRules.battleText = SceneParts.Text(gameRules.battleInfo, "Battle Pot", Vector3.zero);
        }

        private static void Ending(dynamic board, GameObject ui)
        {
            GameObject banner = SceneParts.Child(ui, "Winner Banner", Vector3.zero);
            SceneParts.Text(banner, "The Winner Is", new Vector3(0f, 60f, 0f)).text = "The winner is";
            board.winnerName = SceneParts.Text(banner, "Winner Name", Vector3.zero);
            banner.SetActive(false);
            board.winnerCanvas = banner;
            board.confetti = SceneParts.Prop("Confetti");
            board.confetti.SetActive(false);
        }

        // Elements 0-8 play on the board's first load (the dice decide the turn order; Intro6 reloads the board for
        // turn 1), 0 and 9-15 after the last turn (the seats' trophies and money, the three bonus trophies, the winner,
        // whose camera spot the board gives element 12). The elements the board ends itself wait for it.
        private static void Cutscenes(BG_CutsceneManager cutscenes, GameObject ui, Transform overview)
        {
            for (int i = 0; i < CutsceneIds.Length; i++)
            {
                var e = new BG_CutsceneManager.CutsceneElement { id = CutsceneIds[i], duration = 1f, cameraTarget = overview };
                e.waitForGame = e.id == "Dice" || e.id == "Intro Waiting" || e.id == "Intro6" || e.id == "End_4";
                if (CutsceneTexts[i] != null)
                {
                    TextMeshProUGUI text = SceneParts.Text(ui, "Cutscene " + e.id, new Vector3(0f, -300f, 0f));
                    text.text = CutsceneTexts[i];
                    TextReveal reveal = text.gameObject.AddComponent<TextReveal>();
                    reveal.tmp = text;
                    reveal.revealSpeed = 100f;
                    if (e.id.StartsWith("EndBonus")) text.gameObject.AddComponent<SetLocalizedText>();
                    e.textObject = text.gameObject;
                }
                cutscenes.elements.Add(e);
            }
        }

        // A die: a box that a jump from under it meets, telling the board (ProcessCollision) who hit it.
        private static void Dice(GameObject die, string id)
        {
            die.AddComponent<BoxCollider>().size = Vector3.one;
            Renderer(die, "Dice");
            die.AddComponent<ProcessCollision>().id = id;
        }

        private static MeshRenderer Renderer(GameObject go, string material)
        {
            MeshRenderer renderer = go.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = new Material { name = material };
            return renderer;
        }

        private static GameObject Light(GameObject parent, string name, Vector3 position, bool on)
        {
            GameObject go = SceneParts.Child(parent, name, Vector3.zero);
            go.transform.position = position;
            go.AddComponent<Light>();
            go.SetActive(on);
            return go;
        }

        private static void Wall(GameObject parent, string name, Vector3 position, Vector3 size)
        {
            GameObject go = SceneParts.Child(parent, name, Vector3.zero);
            go.transform.position = position;
            go.AddComponent<BoxCollider>().size = size;
        }

        // A blank effect that is gone a few seconds after it is spawned.
        private static GameObject Effect(string name)
        {
            GameObject go = SceneParts.Template(name);
            go.AddComponent<DestroyAfterTime>().time = 3f;
            return go;
        }

        // The number a die shows once hit, floating over its goober.
        private static GameObject RollNumber()
        {
            GameObject go = SceneParts.Template("Dice Roll Number");
            go.AddComponent<RectTransform>();
            SceneParts.Text(go, "Number", Vector3.zero);
            return go;
        }

        // "+300" over a goober whose money a tile changes, fading over a second.
        private static GameObject TilePopup()
        {
            GameObject go = Effect("Tile Popup");
            TilePopup popup = go.AddComponent<TilePopup>();
            popup.text = SceneParts.Text(go, "Text", Vector3.zero);
            popup.icon = SceneParts.Child(go, "Coin", Vector3.zero).AddComponent<RawImage>();
            popup.alphaCurve = SceneParts.Line(0f, 1f, 1f, 0f);
            return go;
        }

        // The stand over a seat's spawn at the end: its trophies and money, then the bonus rows' values.
        private static GameObject ScoreStand()
        {
            GameObject go = SceneParts.Template("Ending Scores");
            BG_EndingScores scores = go.AddComponent<BG_EndingScores>();
            scores.trophies = SceneParts.Text(SceneParts.Child(go, "Trophies", Vector3.zero), "Count", Vector3.zero);
            scores.score = SceneParts.Text(SceneParts.Child(go, "Money", Vector3.down), "Count", Vector3.zero);
            scores.bonusTrophyData = SceneParts.Text(go, "Bonus", Vector3.up);
            scores.bonusTrophyData.gameObject.AddComponent<TextScaler>().curve = SceneParts.Line(0f, 24f, 1f, 36f);
            scores.bonusTrophyData.gameObject.SetActive(false);
            return go;
        }
    }

    /// <summary>
    /// Watches a board for the report: each seat's money and trophies once the board has paid the last minigame out (or,
    /// on its first load, handed out the starting money), and the winner once the ending has named one.
    /// </summary>
    public sealed class BoardReport : MonoBehaviour
    {
        public GameManagerBase game;
        private bool reported, announced;

        private void LateUpdate()
        {
            dynamic board = game;
            if (!reported && (game.gameStarted || board.winner != -1))
            {
                reported = true;
                Report.Board(GamesManager.instance.boardGameTurn, PlayerManager.instance.networkData.state.boardNumTurns);
            }
            if (!announced && board.winner != -1)
            {
                announced = true;
                Report.BoardWinner(board.winner, game.bonusTrophies);
            }
        }
    }
}
