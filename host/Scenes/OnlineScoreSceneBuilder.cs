using System.Linq;
using TMPro;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// "OnlineScoreScene", the score scene between minigames: the seats' goobers on a stage, a podium behind each (its
    /// height is the seat's total, its sound plays while the total counts up), the totals and "ready" labels, the
    /// setup info and ping lines, the "press ready" and winner banners, the lights, tiebreaker and confetti, the rules
    /// panel, the drinking-game popups, and OnlineScoreScene, which waits for the round's confirmed scores
    /// (waitForPlayersTransition with its custom condition) before it tallies them.
    /// </summary>
    public static class OnlineScoreSceneBuilder
    {
        public static void Build()
        {
            SceneParts.Arena(new Vector3(16f, 1f, 10f));
            SceneParts.CameraRig(new Vector3(0f, 3f, -9f), Quaternion.Euler(10f, 0f, 0f));
            Canvas canvas = SceneParts.Canvas();
            GameObject ui = canvas.gameObject;

            var go = new GameObject("ScoreScene");
            ControllerPlayer player = go.AddComponent<ControllerPlayer>();
            ControllerAI ai = go.AddComponent<ControllerAI>();
            OnlineScoreScene scene = go.AddComponent<OnlineScoreScene>();
            scene.gamePlayerPrefab = PlayerType.GooberController;
            scene.audio = new System.Collections.Generic.List<AudioSource>();
            scene.playerController = player;
            scene.aiController = ai;
            scene.waitForPlayersTransition = true;
            scene.useCustomWaiting = true;
            scene.transition = SceneParts.Image(ui, "Transition");
            scene.canvas = canvas;
            scene.scoresText = SceneParts.Scores(canvas);

            scene.spawns = new Transform[4];
            scene.podiums = new System.Collections.Generic.List<GameObject>();
            var stage = new GameObject("Podiums");
            for (int i = 0; i < 4; i++)
            {
                float x = -3f + 2f * i;
                scene.spawns[i] = SceneParts.Point(go, "Respawn " + (i + 1), new Vector3(x, 0.05f, 0f), Quaternion.Euler(0f, 180f, 0f));
                var podium = new GameObject("Podium " + (i + 1));
                podium.transform.SetParent(stage.transform, false);
                podium.transform.position = new Vector3(x, 0f, 1f);
                podium.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Podium" };
                podium.AddComponent<AudioSource>().clip = Placeholders.Clip("Podium Rise");
                scene.podiums.Add(podium);
                scene.winsText[i] = SceneParts.Text(ui, "Total " + (i + 1), new Vector3(-450f + 300f * i, -300f, 0f));
                TextMeshProUGUI ready = SceneParts.Text(ui, "Ready " + (i + 1), new Vector3(-450f + 300f * i, -360f, 0f));
                ready.gameObject.AddComponent<SetLocalizedText>().id = "SCORE_READY";
                scene.readyTexts[i] = ready;
            }

            scene.ping = SceneParts.Text(ui, "Ping", new Vector3(-800f, 500f, 0f));
            scene.gameInfo = SceneParts.Text(ui, "Game Info", new Vector3(800f, 500f, 0f));
            scene.pressReady = Banner(ui, "Press Ready");
            scene.winnerText = Banner(ui, "Winner");
            scene.winnerNameText = SceneParts.Text(scene.winnerText.gameObject, "Winner Name", Vector3.zero);
            scene.lights = new GameObject("Lights");
            scene.partyLights = Off("Party Lights");
            scene.tiebreaker = Off("Tiebreaker");
            scene.confetti = Off("Confetti");

            var rules = new GameObject("Game Rules");
            rules.transform.SetParent(ui.transform, false);
            GameRulesController controller = rules.AddComponent<GameRulesController>();
            controller.sequencer = Banner(rules, "Rules Panel");
            controller.textSequencer = Banner(rules, "Rules Hint");
            controller.container = new GameObject("Rules Container");
            controller.container.transform.SetParent(rules.transform, false);
            scene.gameRules = controller;

            scene.drinkPrefab = DrinkPopup("Drink Popup");
            scene.drinkAllPrefab = DrinkPopup("Drink All Popup");

            new GameObject("Score Scene Report").AddComponent<ScoreSceneReport>().scene = scene;
        }

        // A banner that slides in: a MovementSequencer over its own transform.
        private static MovementSequencer Banner(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<MovementSequencer>();
        }

        private static GameObject Off(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        private static GameObject DrinkPopup(string name)
        {
            GameObject go = SceneParts.Prop(name);
            HydrationModePopup popup = go.AddComponent<HydrationModePopup>();
            popup.text = SceneParts.Text(go, "Name", Vector3.zero);
            popup.p1 = SceneParts.Image(go, "P1");
            popup.p2 = SceneParts.Image(go, "P2");
            popup.p3 = SceneParts.Image(go, "P3");
            popup.p4 = SceneParts.Image(go, "P4");
            return go;
        }
    }

    /// <summary>
    /// Watches the score scene for the report: the tally once every total has counted up (with the profile's experience
    /// it gave), the match's winner once the scene announces one, and in the drinking game the seats it picks to drink
    /// and each one's acknowledgement.
    /// </summary>
    public sealed class ScoreSceneReport : MonoBehaviour
    {
        public OnlineScoreScene scene;
        private bool tallied, announced, listed;
        private readonly bool[] drinking = new bool[4];

        private void LateUpdate()
        {
            if (OptionsManager.instance.hydrationMode && !listed && !scene.waitingForDrinkList)
            {
                listed = true;
                StatsManager stats = StatsManager.instance;
                Report.Out.WriteLine("   drinking game at {0:F1} s: drinkers {1}{2}; drank every round so far {3}, {4}, {5}, {6}", GameHost.Now,
                    string.Join(", ", Enumerable.Range(0, 4).Where(i => drinking[i] = scene.doDrink[i])), scene.allDrink ? " (all at once)" : "",
                    stats.PlayerOneDrankAll, stats.PlayerTwoDrankAll, stats.PlayerThreeDrankAll, stats.PlayerFourDrankAll);
            }
            for (int i = 0; i < 4; i++)
            {
                if (drinking[i] && !scene.waitingForDrinker[i])
                {
                    drinking[i] = false;
                    Report.Out.WriteLine("   seat {0} drank at {1:F1} s", i, GameHost.Now);
                }
            }
            if (!tallied && scene.doneScores)
            {
                tallied = true;
                Report.Tally(scene.gameScores);
                Report.Profile("profile");
            }
            if (!announced && scene.startedWinnerText)
            {
                announced = true;
                Report.Winner(scene.winner);
            }
        }
    }
}
