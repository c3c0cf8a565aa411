/*
 * Runs the totem tower minigame. Each local, enabled player starts with a stack of ten networked
 * totems. Every input raises that player's animation speed and adds to an input count. Each time
 * the count passes 10, the bottom totem is destroyed, a replacement is stacked on top until 30
 * totems have spawned, and a score event is sent. Speeds decay each frame, and AI players press
 * jump whenever their input cooldown runs out.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameManager_TotemTower : GameManagerBase
{
    //For each player, we store a list of created totems.
    public List<List<BoltEntity>> totems;

    public List<NetworkedGooberTotemController> controller = new List<NetworkedGooberTotemController>() { null, null, null, null };

    public List<Transform> totemSpawns = new List<Transform>() { null, null, null, null };

    public int towerHeight = 20;

    /// <summary>
    /// Vertical spacing between stacked totems.
    /// </summary>
    public float heightDelta = 5;

    //This measures input counts for each player, and when it goes past 10, we decimate part of the tower.
    public List<int> inputCounts = new List<int>() { 0, 0, 0, 0 };

    /// <summary>
    /// The per-player animation speed, raised by speedIncrease on each local input and multiplied
    /// by speedDecay on every Update.
    /// </summary>
    public List<float> speeds = new List<float>() { 1, 1, 1, 1 };
    public float speedDecay = 0.9f;
    public float speedIncrease = 0.5f;

    public int pointsPerTotem = 35;

    public List<float> inputTimer = new List<float>() { 0, 0, 0, 0 };

    /// <summary>
    /// Counts every totem spawned per slot, including the first ten. ReceiveInput stops spawning
    /// replacements at 30.
    /// </summary>
    private List<int> totalSpawned = new List<int>() { 0, 0, 0, 0 };

    private Chronos.Clock clock;

    public override void Awake()
    {
        base.Awake();

        // Every slot gets its own empty list so Start and SpawnTotem can add to any index.
        totems = new List<List<BoltEntity>>() { null, null, null, null };

        totems[0] = new List<BoltEntity>();
        totems[1] = new List<BoltEntity>();
        totems[2] = new List<BoltEntity>();
        totems[3] = new List<BoltEntity>();

        clock = Chronos.Timekeeper.instance.Clock("Global Time");
    }

    public override void Start()
    {
        base.Start();

        for(int i = 0; i < 4; i++)
        {
            if (PlayerManager.instance.players[i].isEnabled && PlayerManager.instance.players[i].isLocal)
            {
                // Totem j is placed j × heightDelta above the slot's spawn, giving ten stacked
                // totems. The face index comes from Range(0, 9), which gives 0–8, and the yaw
                // falls between 135° and 225°.
                for (int j = 0; j < 10; j++)
                {
                    IntToken randomTotemFace = new IntToken();

                    randomTotemFace.value = UnityEngine.Random.Range(0, 9);

                    BoltEntity totem = BoltNetwork.Instantiate(BoltPrefabs.GooberTotem, randomTotemFace,
                    totemSpawns[i].position + Vector3.up * heightDelta * j, Quaternion.AngleAxis(UnityEngine.Random.Range(135f, 225f), Vector3.up));

                    totems[i].Add(totem);
                    totalSpawned[i]++;
                }
            }
        }
    }

    public void SpawnTotem(int onlineIndex)
    {
        int i = onlineIndex;
        if (PlayerManager.instance.players[i].isEnabled && PlayerManager.instance.players[i].isLocal)
        {
            IntToken randomTotemFace = new IntToken();

            randomTotemFace.value = UnityEngine.Random.Range(0, 9);

            // The height uses the current count, so the new totem goes directly on top. For
            // example, after one of ten totems is removed the count is 9, and the new totem lands
            // at 9 × heightDelta.
            BoltEntity totem = BoltNetwork.Instantiate(BoltPrefabs.GooberTotem, randomTotemFace,
            totemSpawns[i].position + Vector3.up * heightDelta * totems[i].Count, Quaternion.AngleAxis(UnityEngine.Random.Range(135f, 225f), Vector3.up));

            totems[i].Add(totem);
            totalSpawned[i]++;
        }
    }

    public void ReceiveInput(int onlineIndex, int input)
    {
        if (onlineIndex < 0 || onlineIndex >= inputCounts.Count)
            return;

        // The count and the sound happen for every player, but scoring and destruction happen only
        // on the peer where the player is local.
        inputCounts[onlineIndex]++;

        AudioManager.instance.PlayTotemSmash(transform, new Vector2(0, 0.1f));

        //Return early if the player is not flagged as local.
        if (!PlayerManager.instance.players[onlineIndex].isLocal)
            return;

        if (gameTime > timeLimit || TransitionManager.instance.isLoadingLevel)
            return;

        speeds[onlineIndex] += speedIncrease;

        // The loop runs on the 11th input. Subtracting 10 leaves the count at 1, so each later
        // destruction needs ten more inputs. For example, a count of 11 destroys the bottom totem
        // and drops back to 1.
        while (inputCounts[onlineIndex] > 10 && totems[onlineIndex].Count > 0)
        {
            BoltNetwork.Destroy(totems[onlineIndex][0]);
            totems[onlineIndex].RemoveAt(0);
            // Ten starting totems plus twenty replacements reach the cap of 30. After that the
            // tower only shrinks.
            if(totalSpawned[onlineIndex] < 30)
            {
                SpawnTotem(onlineIndex);
            }
            inputCounts[onlineIndex] -= 10;

            Game_ScoreEvent evnt = Game_ScoreEvent.Create();
            evnt.score = pointsPerTotem;
            evnt.onlineIndex = onlineIndex;
            evnt.Send();
        }
    }

    public override void ReceiveScoreEvent(int onlineIndex, int score)
    {
        if (gameTime > timeLimit)
            return;

        if (onlineIndex < 0 || onlineIndex >= controller.Count)
            return;

        AddScore(onlineIndex, score);

        scoresText.CreatePopupEvent(score, onlineIndex);
    }

    public override void Update()
    {
        base.Update();

        float deltaTime = clock.deltaTime;

        for (int i = 0; i < 4; i++)
        {
            if (PlayerManager.instance.players[i].isEnabled && PlayerManager.instance.players[i].isLocal)
            {
                // With speedDecay 0.9, a speed of 1.5 falls to 1.35 on the next frame, so it tends
                // toward 0 between inputs.
                speeds[i] *= speedDecay;
                if (speeds[i] < 0)
                    speeds[i] = 0;

                if (controller[i] != null)
                {
                    controller[i].GetComponent<Animator>().SetFloat("Speed", speeds[i]);
                }
            } 
        }

        // The input timers keep falling below zero. RunAI treats any value at or under 0 as ready.
        for (int i = 0; i < inputTimer.Count; i++)
        {
            inputTimer[i] -= deltaTime;
        }

        if (gameTime > timeLimit)
        {
            GameOver(CalculateScores());
            return;
        }

        UpdateScores();
    }

    public override void RunAI(GameObject ai)
    {
        if (gameTime > timeLimit || TransitionManager.instance.isLoadingLevel)
            return;

        base.RunAI(ai);

        ControllerLogicBase logic = ai.GetComponent<ControllerLogicBase>();

        logic.Reset();

        NetworkedGooberTotemController controller = ai.GetComponent<NetworkedGooberTotemController>();
        int index = controller.onlineIndex;

        float cooldown = aiCurve.Evaluate(PlayerManager.instance.players[index].aiDifficulty);

        // The AI presses jump once per cooldown, and the cooldown comes from aiCurve at that
        // player's difficulty.
        if (inputTimer[index] <= 0)
        {
            logic._jump = true;
            inputTimer[index] = cooldown;
        }
    }

    public override void SetupPlayer(int i)
    {
        base.SetupPlayer(i);

        NetworkedGooberTotemController gooberController = PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberTotemController>();
        
        controller[i] = gooberController;
    }

    public override void SetMusicTimescale()
    {
        AudioManager.instance.SetMusicSpeed(1 + ((gameTime / timeLimit) * 0.5f));
    }

    public override void UpdateGameTimeText(float time)
    {
        base.UpdateGameTimeText(Mathf.Max(0, timeLimit - time));
        gameTimerClock.fillAmount = Mathf.Clamp01(1 - (time / timeLimit));
    }

    public List<int> CalculateScores()
    {
        return scores;
    }

    public override void ProcessTriggerStay(GameObject gameObject, Collider other, string id)
    {
        base.ProcessTriggerEnter(gameObject, other, id);
    }
}
