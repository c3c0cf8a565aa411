/*
 * At start, re-applies the localized font to every SetLocalizedFont under the chat manager by
 * calling their Awake again; does nothing when there is no chat manager.
 */
using UnityEngine;
using TMPro;

public class SetChatFont : MonoBehaviour
{

    // Use this for initialization
    void Start ()
    {
        DLog.Log("Set chat font -----------------------");
        if( ChatManager.instance != null )
        {
            // The default GetComponentsInChildren skips inactive objects.
            SetLocalizedFont[] fonts = ChatManager.instance.gameObject.GetComponentsInChildren<SetLocalizedFont>();
            for (int i = 0; i < fonts.Length; i++)
            {
                DLog.Log(fonts[i].gameObject.name + " ==============");
                fonts[i].Awake();
            }
        }
    }
}
