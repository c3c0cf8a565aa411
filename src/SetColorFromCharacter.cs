/*
 * At start, tints this object's renderer, or every renderer in its hierarchy, with player
 * playerNum's colour, unless that player is disabled.
 */
using UnityEngine;

public class SetColorFromCharacter : MonoBehaviour 
{
    public int playerNum;
    public string matProperty = "_Color";
    public bool doChildren = true;

    public void Start()
    {
        if ( PlayerManager.instance.players[playerNum].isEnabled == false )
        {
            return;
        }

        if ( doChildren )
        {
            // GetComponentsInChildren also returns this object's own renderer.
            Renderer[] renderers = GetComponentsInChildren<Renderer>();
            for (int i = 0; i < renderers.Length; i++)
            {
                if( matProperty == "_Color" )
                {
                    renderers[i].material.color = PlayerManager.instance.players[playerNum].playerColor;
                }
                else
                {
                    renderers[i].material.SetColor(matProperty, PlayerManager.instance.players[playerNum].playerColor);
                }
                
            }
        }
        else
        {
            Renderer r = GetComponent<Renderer>();
            // This branch always sets the main colour and ignores matProperty, and it needs a
            // Renderer on this object.
            r.material.color = PlayerManager.instance.players[playerNum].playerColor;
        }
    }
}
