/*
 * Lets any of four controllers choose how many local players will play, from 1 to 4, and confirms
 * the choice when one of them holds A. Update steps the count with the left stick, shows it, and
 * tracks per-controller hold times on the Global Time clock. Submit stores the count in
 * PlayerManager, plays the sequencer from its start, flags OnlineSetup when present, and sets done
 * so that later frames ignore input.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;

public class PlayersPopupController : MonoBehaviour
{
    public MovementSequencer sequencer;
    public TextMeshProUGUI numberText;
    public int numPlayers = 1;
    public TextMeshProUGUI readyText;
    public Image panel;
    public bool done;

    /// <summary>
    /// Seconds each controller has held A; reset to 0 as soon as the button is released.
    /// </summary>
    public List<float> holdTimers = new List<float>() { 0f, 0f, 0f, 0f };

    /// <summary>
    /// Repeat guard for stick steps; it counts down every frame, even while no stick is pushed.
    /// </summary>
    private float axisDelay = 0.2f;
    
    public void Start()
    {
    }

    public void Update()
    {
        float deltaTime = Chronos.Timekeeper.instance.Clock("Global Time").deltaTime;
        if (done == true)
        {
            return;
        }

        int adjust = 0;
        float axis = 0;
        axisDelay -= deltaTime;
        for (int i = 0; i < 4; i++)
        {
            // Once one controller steps the count, axisDelay is set again, so later controllers in
            // the same frame are skipped and the lowest-numbered one wins.
            if (axisDelay <= 0f)
            {
                axis = ControllerInput.instance.GetAxis("Left Stick X", i);
                // Pushing left yields adjust 1, which lowers the count below; pushing right raises
                // it.
                if (axis <= -0.75f)
                {
                    adjust = 1;
                    axisDelay = 0.2f;
                }
                if (axis >= 0.75f)
                {
                    adjust = -1;
                    axisDelay = 0.2f;
                }
            }
        }

        numPlayers -= adjust;
        // Wraps around: 4 plus one becomes 1, and 1 minus one becomes 4.
        if (numPlayers >= 5) { numPlayers = 1; }
        if (numPlayers <= 0) { numPlayers = 4; }

        numberText.text = "< " + numPlayers.ToString() + " >";

        bool pressing = false;
        for (int i = 0; i < 4; i++)
        {
            pressing = ControllerInput.instance.GetButton("A", i);
            if (pressing == true)
            {
                holdTimers[i] += deltaTime;
            }
            else
            {
                holdTimers[i] = 0;
            }

            // Holding A for more than half a second on any controller submits the count.
            if (holdTimers[i] > 0.5f)
            {
                Submit();
            }
        }
    }

    public void Submit()
    {
        PlayerManager.instance.localPlayers = numPlayers;
        sequencer.GotoAndPlay(0f);
        done = true;

        if (OnlineSetup.instance != null)
        {
            OnlineSetup.instance.numPlayersSet = true;
        }
    }
}
