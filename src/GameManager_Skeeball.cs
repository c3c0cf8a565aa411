/*
 * Runs a networked minigame: the server spawns every enabled player at its spawn point, and
 * clients send local stick input to the server. Start also changes global gravity, Update
 * refreshes the scores once the game has started, and the timer text counts down the time left.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using RootMotion.Dynamics;

public class GameManager_Skeeball : GameManagerBase {

	public GameObject explosionPrefab;
	public List<GameObject> controllers = new List<GameObject> () {null, null, null, null};
	public float forceScale = 1;
	public float aiForceScale = 1;
	public List<float> dashTimer = new List<float> () { 0, 0, 0, 0 };
    public List<int> aiTargets = new List<int>() { -1, -1, -1, -1 };
    public List<bool> controlable = new List<bool>() { true, true, true, true };
    public List<Transform> goals = new List<Transform>();
    public Vector3 constForce = new Vector3();
	public override void Start () {
		base.Start();

        // Physics.gravity is global, so every rigidbody gets a strong downward pull plus a push
        // along +Z.
        Physics.gravity = new Vector3(0, -50, 5);
        if (BoltNetwork.isServer)
        {
            for (int i = 0; i < 4; i++)
            {
				if (PlayerManager.instance.players[i].isEnabled) {
					CreatePlayer(i, spawns[i]);
				}
            }
        }
	}

	public override void Update () {
		base.Update ();
        if (!gameStarted)
        {
            return;
        }

		UpdateScores();
	}
    public override void FixedUpdate()
    {
        if (BoltNetwork.isClient)
        {
            for (int i = 0; i < PlayerManager.instance.players.Count; i++)
            {
                if (PlayerManager.instance.players[i].isLocal)
                {
                    // Each local player's stick, read through its local index, goes only to the
                    // server, tagged with its online slot; a centred stick sends nothing.
                    NInputState input = NInputState.Create(Bolt.GlobalTargets.OnlyServer);
                    input.movement = new Vector2(ControllerInput.instance.GetAxis("Left Stick X", PlayerManager.instance.players[i].localPlayer), ControllerInput.instance.GetAxis("Left Stick Y", PlayerManager.instance.players[i].localPlayer));
                    input.onlineIndex = i;
                    if (input.movement.x != 0 || input.movement.y != 0)
                        input.Send();
                }
            }
        }
    }

    public override void UpdateGameTimeText(float time)
    {
        base.UpdateGameTimeText(Mathf.Max(0, timeLimit - time));
    }
}
