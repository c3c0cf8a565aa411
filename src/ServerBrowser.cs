/*
 * Runs a four-pad lobby screen. Any pad can move the highlighted lobby with the left stick, press
 * X, B or A to create, leave or join, and hold Y to swap between two canvases. Start makes player
 * 0 the only human, shows dashes in every other-server entry, and flips the canvases once.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Rewired;
using Bolt.Matchmaking;
using UdpKit;
using UdpKit.Platform.Photon;
using Bolt;

public class ServerBrowser : MonoBehaviour
{
	public Canvas      canvas;
    public Canvas other;

    public TextMeshProUGUI currentServer;
    public List<TextMeshProUGUI> otherServers;

    /// <summary>
    /// Holds one Y-hold countdown for each pad.
    /// </summary>
    public List<float> holdTimer = new List<float>(){0, 0, 0, 0};
    public float holdThreshold = 0;
    public int currentLobbyIndex = 0;

    public Color selectedColor;
    public Color unselectedColor;
   
    /// <summary>
    /// All four pads share this delay, so the selection moves at most one step every 0.2 seconds.
    /// </summary>
    private float axisDelay = 0.2f;
    // Use this for initialization
    void Start () 
    {
        for (int i = 0; i < 4; i++)
        {
            PlayerManager.instance.players[i].isAI = true;
        }
        PlayerManager.instance.players[0].isAI = false;
        ToggleCanvas();

        for( int i = 0; i < otherServers.Count; i++ )
        {
            SetTextEmpty( otherServers[i], "-----" );
        }
	}
	
	// Update is called once per frame
	void Update () 
    {   
        float d = Chronos.Singleton<Chronos.Timekeeper>.instance.Clock("Global Time").deltaTime;


        axisDelay -= d;
        int axisValue = 0;
        for(int i = 0; i < 4; i++)
        {
            // Once a pad moves the selection, the delay is reset, so later pads in the same frame
            // are ignored and the lowest-numbered pad wins.
            if( axisDelay <= 0 )
            {
                float v = ControllerInput.instance.GetAxis("Left Stick Y", i);
                if (v <= -0.75f)
                {
                    axisValue = 1;
               
                    axisDelay = 0.2f;
                }
                else if (v >= 0.75f )
                {
                    axisValue = -1;
               
                    axisDelay = 0.2f;
                }
            }
        }

        currentLobbyIndex += axisValue;
        // Wraps the index into 0 to 3: stepping past 3 gives 4, which becomes 0, and stepping
        // below 0 gives -1, which becomes 3.
        currentLobbyIndex =(int)Mathf.Repeat(currentLobbyIndex, 4);

        for (int i = 0; i < 4; i++)
        {
            if (ControllerInput.instance.GetButton("Y", i))
            {
                // holdThreshold is the hold time in seconds per toggle; at 0, the canvases toggle
                // on every frame that Y stays held.
                holdTimer[i] -= d;
            }
            else
            {
                holdTimer[i] = holdThreshold;
            }

            if (ControllerInput.instance.GetButtonDown("X", i))
            {
                CreateServer();
            }

            if (ControllerInput.instance.GetButtonDown("B", i))
            {
                LeaveServer();
            }

            if (ControllerInput.instance.GetButtonDown("A", i))
            {
                JoinServer(currentLobbyIndex);
            }
        }

        for (int i = 0; i < 4; i ++)
        {
            if (holdTimer[i] <= 0 && ControllerInput.instance.GetButton("Y", i))
            {
                holdTimer[i] = holdThreshold;
                ToggleCanvas();
            }
        }
    }

    /// <summary>
    /// Needs a TextMeshProUGUI on the first child, whose text is cleared.
    /// </summary>
    public void SetTextEmpty(TextMeshProUGUI t, string text, bool setPlayers = true)
    {
        t.text = text;
        t.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = string.Empty;
    }

    public void SetTextColor( TextMeshProUGUI t, Color c)
    {
        t.color = c;
        t.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = c;
    }

    public void JoinServer(int index)
    {
        Debug.Log("Join server: " + index);
    }

    public void CreateServer()
    {
        
    }

    public void LeaveServer()
    {
        
    }

    public void ToggleCanvas()
    {
        // The other canvas takes this canvas's old state and this canvas flips, so afterwards the
        // two are always in opposite states.
        other.gameObject.SetActive(canvas.gameObject.activeSelf);
        canvas.gameObject.SetActive(!canvas.gameObject.activeSelf);
    }
}
