/*
 * Runs a timed four-player round. Start fills each slot's name and score label from the player
 * list, and SetupPlayer attaches the bat to each character. Update copies the base scores into the
 * labels every frame and ends the game once the time limit has passed. The timer text shows the
 * time remaining.
 */
using UnityEngine;
using UnityEngine.UI;
using BehaviorDesigner.Runtime.Tasks.Unity.UnityGameObject;
using Photon.Pun;
using System.Collections.Generic;

public class GameManager_PinataPanic : GameManagerBase
{
	public GameObject snowball;
	public GameObject bat;


	public List<Text> nameLabels = new List<Text>();
	public List<Text> scoreLabels = new List<Text>();

	public int scoreToWin = 25;

	public override void Start()
	{
		base.Start();

		for(int i = 0; i < 4; i++)
        {
			nameLabels[i].text = PlayerManager.instance.players[i].playerName;
			nameLabels[i].color = PlayerManager.instance.players[i].playerColor;
			scoreLabels[i].color = PlayerManager.instance.players[i].playerColor;
			scoreLabels[i].text = "000";
		}
	}

	public override void SetupPlayer(int i)
	{
		base.SetupPlayer(i);
		PlayerManager.instance.players[i].player.GetComponent<Character>().character.GetComponent<PhysicalCharacterController>().AttachWeapon(bat, new Vector3(0.18f, 0.08f, -0.67f));
	}

    public override void Update()
    {
        base.Update();

		for (int i = 0; i < scores.Count; i++)
		{
			// D3 pads to three digits, so 7 shows as 007 and 1234 shows in full.
			scoreLabels[i].text = scores[i].ToString("D3");
		}

		// The loading check stops GameOver from firing again on each frame while a level
		// transition is underway.
		if (gameTime > timeLimit && !TransitionManager.instance.isLoadingLevel)
		{
			GameOver(scores);
		}
	}

    public override void UpdateGameTimeText(float time)
    {
        // Shows the time remaining, floored at zero: with a 60 s limit and 65 s elapsed, it shows
        // 0 and not -5.
        base.UpdateGameTimeText(Mathf.Max(0, timeLimit - time));
    }
}
