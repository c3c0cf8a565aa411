/*
 * Colours a Head's head mesh and both eyelids, and keeps its animator switching between random
 * animations. The start colour comes from a fixed player if player is set, otherwise from a random
 * player if usePlayerColors is on, otherwise from a random palette entry. The two SetColor
 * overloads recolour later, either by player or by an explicit colour.
 */
using UnityEngine;

public class SetHeadColor : MonoBehaviour
{
    private Animator headAnim;
    private float timer = 0;
    private float speed = 1;

    public bool usePlayerColors;
    public int player = -1;
    public bool setOnStart = true;

    public Color currentColor;

    void Start()
    {
        Head head = GetComponent<Head>();
        // Cached before the setOnStart check, so Update can drive the animator either way.
        headAnim = head.headAnimator;

        if (setOnStart == false)
        {
            return;
        }

        Color c = PlayerManager.instance.colors[Random.Range(0, PlayerManager.instance.colors.Count)].color;
        int randomPlayer = Random.Range(0, PlayerManager.instance.players.Count);

        if ( usePlayerColors )
        {
            c = PlayerManager.instance.players[randomPlayer].playerColor; 
        }

        if (player != -1)
        {
            c = PlayerManager.instance.players[player].playerColor;
        }
        else
        {
            // A random player number is stored even when the colour came from the palette.
            player = randomPlayer;
        }

        head.head.GetComponent<Renderer>().material.SetColor("_Color", c );
        head.leftEyelid.GetComponent<Renderer>().material.SetColor("_Color", c);
        head.rightEyelid.GetComponent<Renderer>().material.SetColor("_Color", c);
    }

    public void SetColor(int playerNum)
    {
        player = playerNum;
        Head head = GetComponent<Head>();

        // playerNum indexes a player, whose colour the head takes, as in Start.
        Color c = PlayerManager.instance.players[ playerNum ].playerColor;
        head.head.GetComponent<Renderer>().material.SetColor("_Color", c );
        head.leftEyelid.GetComponent<Renderer>().material.SetColor("_Color", c );
        head.rightEyelid.GetComponent<Renderer>().material.SetColor("_Color", c );
    }

    public void SetColor(Color c)
    {
        // Only this overload updates currentColor; SetColor(int) changes player but leaves
        // currentColor as it was.
        currentColor = c;
        Head head = GetComponent<Head>();

        head.head.GetComponent<Renderer>().material.SetColor("_Color", c );
        head.leftEyelid.GetComponent<Renderer>().material.SetColor("_Color", c );
        head.rightEyelid.GetComponent<Renderer>().material.SetColor("_Color", c );
    }

	// Update is called once per frame
	void Update ()
    {
        timer -= Time.deltaTime * speed;

        if( timer <= 0 )
        {
            // The timer starts at 0, so the first frame already switches; after that each switch
            // waits 1 to 6 seconds of scaled time.
            timer = 1 + Random.value * 5;
            int numAnims = 9;

            // Integer Random.Range excludes the maximum, so r runs from 0 to 8.
            int r = Random.Range(0, numAnims);
            headAnim.SetTrigger("ChangeAnim");
            headAnim.SetInteger("Anim", r);
        }
	}
}
