using UnityEngine;

/// <summary>
/// On spawn, asks the adventure manager to colour the podium whose name matches trophyName.
/// </summary>
public class Trophy : MonoBehaviour {
    public string trophyName = string.Empty;
    // Start is called before the first frame update
    public void Start() {
        // The cast requires the active game manager to be a GameManager_Adventure.
        GameManager_Adventure gm = ((GameManager_Adventure)GameManagerBase.instance);
        gm.SetPodiumColor(trophyName);
    }
}
