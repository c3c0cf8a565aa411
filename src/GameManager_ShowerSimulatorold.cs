/*
 * Runs a shower minigame in which each player's dirt value drives how dirty they look. Staying
 * inside a "Shower" trigger lowers a player's dirt over time. A "Particles" trigger turns that
 * player's dust emission on while they are inside it and off when they leave. On each frame Update
 * moves each dust system to its player's ragdoll and pushes the dirt value into the player's
 * materials and particle alpha. The game ends once time passes the limit and no level is loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using BehaviorDesigner;

public class GameManager_ShowerSimulatorold : GameManagerBase
{
    public GameObject dustPrefab;
    public GameObject bat;

    public List<PhysicalCharacterController> controllers = new List<PhysicalCharacterController> { null, null, null, null };

    /// <summary>
    /// Dirt starts at 1 for every slot and only ever goes down, through ProcessTriggerStay.
    /// </summary>
    public List<float> dirtAmount = new List<float> { 1, 1, 1, 1 };
    public float cleanSpeed = 1;

    public List<ParticleSystem> dustParticles = new List<ParticleSystem> { null, null, null, null };

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();
        for (int i = 0; i < 4; ++i)
        {
            if (controllers[i] != null)
            {
                // Keeps each dust system on the joint of the ragdoll's first muscle. This runs
                // before the game starts too.
                dustParticles[i].transform.position = controllers[i].ragdoll.muscles[0].joint.transform.position;
            }
        }
        if (!gameStarted)
            return;
        float d = Chronos.Timekeeper.instance.Clock("Global Time").deltaTime;
        for (int i = 0; i < 4; ++i)
        {
            // Fetches a controller lazily for any slot that SetupPlayer has not filled but that
            // now has a player object.
            if (controllers[i] == null && PlayerManager.instance.players[i].player != null)
            {
                controllers[i] = PlayerManager.instance.players[i].player.GetComponent<Character>().character.GetComponent<PhysicalCharacterController>();
            }
            if (controllers[i] != null)
            {
                SetShaderDirt(i);

                if (!PlayerManager.instance.players[i].isAI)
                {
                    continue;
                }
            }
        }
        // The isLoadingLevel check keeps GameOver from running while a level transition is in
        // progress.
        if (gameTime > timeLimit && !TransitionManager.instance.isLoadingLevel)
        {
            GameOver(CalculateScores());
        }
    }

    public void SetShaderDirt(int player)
    {
        Material mat;
        // Covers every renderer under the character's root, and then each costume's renderers, so
        // worn items get the same tint. Reading Renderer.material gives each renderer its own
        // material instance.
        Renderer[] n = controllers[player].transform.root.gameObject.GetComponentsInChildren<Renderer>();
        for (int j = 0; j < n.Length; ++j)
        {
            mat = n[j].material;
            mat.SetFloat("_TintAmount", dirtAmount[player]);
        }
        if (controllers[player].model.currentCostume != null)
        {
            for (int i = 0; i < controllers[player].model.currentCostume.Count; ++i)
            {
                if (controllers[player].model.currentCostume[i].costume != null)
                {
                    n = controllers[player].model.currentCostume[i].costume.GetComponentsInChildren<Renderer>();
                    for (int j = 0; j < n.Length; ++j)
                    {
                        mat = n[j].material;
                        mat.SetFloat("_TintAmount", dirtAmount[player]);
                    }
                }
            }
        }
        ParticleSystem[] childs = dustParticles[player].GetComponentsInChildren<ParticleSystem>();
        for (int j = 0; j < childs.Length; ++j)
        {
            // The dust fades as the player gets cleaner: dirt 1 gives alpha 0.8, and dirt 0.2 or
            // less gives 0.
            childs[j].GetComponent<Renderer>().material.color = new Color(childs[j].startColor.r, childs[j].startColor.g, childs[j].startColor.b, Mathf.Clamp01(dirtAmount[player] - 0.2f));
        }
    }

    public int GetRandomAlivePlayer()
    {
        List<int> alivePlayers = new List<int>();
        for (int i = 0; i < 4; ++i)
        {
            if (controllers[i] != null && !controllers[i].dead && !controllers[i].ragdolling)
            {
                alivePlayers.Add(i);
            }
        }
        if (alivePlayers.Count == 0)
            return -1;
        return alivePlayers[UnityEngine.Random.Range(0, alivePlayers.Count)];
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

    public override void ProcessCollisionEnter(GameObject gameObject, Collision other, string id)
    {
        base.ProcessCollisionEnter(gameObject, other, id);
    }

    /// <summary>
    /// While called once per physics step, a cleanSpeed of 1 takes dirt from 1 to 0 in about one
    /// second of global time. Nothing here stops it from going below zero.
    /// </summary>
    public override void ProcessTriggerStay(GameObject gameObject, Collider other, string id)
    {
        base.ProcessTriggerEnter(gameObject, other, id);
        if (id == "Shower")
        {
            Character c = other.transform.root.GetComponent<Character>();
            if (c != null)
            {
                int playerNum = c.character.GetComponent<ControllerLogicBase>().playerNum;
                dirtAmount[playerNum] -= Chronos.Timekeeper.instance.Clock("Global Time").fixedDeltaTime * cleanSpeed;
            }
        }
    }

    public override void ProcessTriggerEnter(GameObject caller, Collider other, string id)
    {
        base.ProcessTriggerEnter(caller, other, id);
        // Dust emission follows the player into and out of the "Particles" trigger;
        // ProcessTriggerExit turns it off again.
        if (id == "Particles")
        {
            Character c = other.transform.root.GetComponent<Character>();
            if (c != null)
            {
                int playerNum = c.character.GetComponent<ControllerLogicBase>().playerNum;
                var em = dustParticles[playerNum].emission;
                em.enabled = true;
            }
        }
    }

    public override void ProcessTriggerExit(GameObject caller, Collider other, string id)
    {
        base.ProcessTriggerExit(caller, other, id);
        if (id == "Particles")
        {
            Character c = other.transform.root.GetComponent<Character>();
            if (c != null)
            {
                int playerNum = c.character.GetComponent<ControllerLogicBase>().playerNum;
                var em = dustParticles[playerNum].emission;
                em.enabled = false;
            }
        }
    }

    public override void SetupPlayer(int i)
    {
        base.SetupPlayer(i);
        PhysicalCharacterController c = PlayerManager.instance.players[i].player.GetComponent<Character>().character.GetComponent<PhysicalCharacterController>();
        controllers[i] = c;
        // Uses the first ParticleSystem found under the ragdoll as this player's dust.
        dustParticles[i] = c.ragdoll.GetComponentInChildren<ParticleSystem>();
    }
}
