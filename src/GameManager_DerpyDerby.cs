/*
 * Runs a timed round on top of GameManagerBase. Each Update ends the round with the current scores
 * once gameTime passes timeLimit and no level load is under way; otherwise it refreshes the
 * scores. SetupPlayer retunes every player's recovery and movement. The music speed and the clock
 * display follow how much of the limit has passed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Bolt;
using Chronos;

public class GameManager_DerpyDerby : GameManagerBase
{
    public GameObject dinoPrefab;

    public List<PhysicalCharacterController> controller = new List<PhysicalCharacterController>() { null, null, null, null };

	// Use this for initialization
	public override void Awake () {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    public override void Update() {
        base.Update();

        if(gameTime>timeLimit&&TransitionManager.instance.isLoadingLevel==false)
        {
            GameOver(CalculateScores());
            return;
        }

        float deltaTime = Timekeeper.instance.Clock("Global Time").deltaTime;

        //calculate scores
        UpdateScores();
    }

    public override void RunAI(GameObject ai)
    {
        base.RunAI(ai);
    }

    public override void SetupPlayer(int i)
    {
        base.SetupPlayer(i);

        NetworkedGooberController pcc = PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberController>();

        //all players can respawn faster in this gamemode
        pcc.ragdollingGetUpDelay = 1;
        pcc.decel = 2;
        pcc.accel = 35;
    }

    public override void SetMusicTimescale()
    {
        // Music speed rises linearly from 1.0 to 1.5 over the round; at half of timeLimit it is
        // 1.25.
        AudioManager.instance.SetMusicSpeed(1.0f + ((gameTime / timeLimit) * 0.5f));
    }

    public override void UpdateGameTimeText(float time)
    {
        // The base receives the time left, floored at zero, and the clock fill drains from 1 to 0.
        // For example, 15 s into a 60 s limit shows 45 s with a fill of 0.75.
        base.UpdateGameTimeText(Mathf.Max(0, timeLimit - time));

        gameTimerClock.fillAmount = Mathf.Clamp01(1 - (time / timeLimit));
    }

    public List<int> CalculateScores()
    {
        // Returns the shared scores list itself, not a copy.
        return scores;
    }

    public override void ProcessTriggerStay(GameObject gameObject, Collider other, string id)
    {
        // Trigger-stay events are routed into the base class's enter handling.
        base.ProcessTriggerEnter(gameObject, other, id);
    }
}
