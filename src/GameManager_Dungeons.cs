/*
 * Runs a four-player mode on top of GameManagerBase. SetupPlayer stores each player's
 * PhysicalCharacterController in a four-slot list, and Update fills any slot still empty. Once the
 * game has started, Update calls GameOver when gameTime passes timeLimit. FixedUpdate points the
 * camera at the average ragdoll position of all four characters. AI players follow the controller
 * in slot 0, and scores come from the inherited scores list.
 */
using System.Collections.Generic;
using Chronos;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UpdateStage = Bolt.UpdateStage;

public class GameManager_Dungeons : GameManagerBase
{
    /// <summary>
    /// There is one slot for each player index 0–3, and each starts null.
    /// </summary>
    public List<PhysicalCharacterController> controllers = new List<PhysicalCharacterController>()
    {
        null,
        null,
        null,
        null
    };
    public bool lockCamera = true;
    public Vector3 camOffset;
    public Vector3 playerOffset;
    
    
    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();

        if (!gameStarted)
            return;

        float game_dTime = Timekeeper.instance.Clock("Global Time").deltaTime;

        for (var i = 0; i < 4; i++)
        {
            // Fills a null slot by looking the controller up through the player's Character
            // component.
            if (controllers[i] == null)
            {
                controllers[i] = PlayerManager.instance.players[i].player.GetComponent<Character>().character.GetComponent<PhysicalCharacterController>();
            }
            if (controllers[i] != null && !PlayerManager.instance.players[i].isAI)
            {
                continue;
            }
        }

        // The isLoadingLevel check keeps GameOver from firing during a level transition.
        if (gameTime > timeLimit && !TransitionManager.instance.isLoadingLevel)
        {
            GameOver(CalculateScores());
        }
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        if (lockCamera)
        {
            Vector3 center = new Vector3();
            // Assumes all four slots are filled, since each one's first ragdoll muscle is read.
            for (int i = 0; i < 4; i++)
                center += controllers[i].ragdoll.muscles[0].transform.position;
            center /= 4;

            Debug.DrawRay(center, Vector3.up * 10, Color.red);
            
            Camera.main.transform.root.transform.position = center + camOffset;
            Camera.main.transform.root.LookAt(center + playerOffset);
            
        }
    }

    public int GetRandomAlivePlayer()
    {
        List<int> alive = new List<int>();
        for (int i=0; i<4; i++)
        {
            // A player counts as alive only if its controller exists and is neither dead nor
            // ragdolling. The method returns -1 if no player qualifies.
            if (controllers[i] != null && !controllers[i].dead && !controllers[i].ragdolling)
                alive.Add(i);
        }

        if (alive.Count == 0)
            return -1;
        return alive[Random.Range(0, alive.Count)];

    }
    
    public override void UpdateGameTimeText(float time)
    {
        base.UpdateGameTimeText(Mathf.Max(0, timeLimit - time));        
        // The fill shrinks from 1 to 0. For example, time 30 with a timeLimit of 60 gives 0.5.
        gameTimerClock.fillAmount = Mathf.Clamp01(1 - time / timeLimit);
    }

    public List<int> CalculateScores()
    {
        return scores;
    }
    
    public override void ProcessCollisionEnter(GameObject gameObject, Collision other, string id)
    {
        base.ProcessCollisionEnter(gameObject, other, id);
    }

    public override void ProcessTriggerEnter(GameObject gameObject, Collider other, string id)
    {
        base.ProcessTriggerEnter(gameObject, other, id);        
    }
    
    public override void SetupPlayer(int i)
    {
        base.SetupPlayer(i);
        PhysicalCharacterController controller = PlayerManager.instance.players[i].player.GetComponent<Character>().character.GetComponent<PhysicalCharacterController>();

        controllers[i] = controller;
        if (PlayerManager.instance.players[i].isAI)
        {
            // Slot 0 must already be set before any AI player is set up.
            controllers[i].GetComponent<ControllerAI>().followThis = controllers[0].transform;
        }
}
}
