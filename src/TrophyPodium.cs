/*
 * Registers itself with the adventure game manager and shows white until SetColor restores the
 * material's original colour; the current manager must be a GameManager_Adventure.
 */
using UnityEngine;

public class TrophyPodium : MonoBehaviour {
    public Color storedColor;

    public string trophyName;

    private Material m;
    // Start is called before the first frame update
    void Start() {
        m = GetComponent<Renderer>().material;
        GameManager_Adventure gm = ((GameManager_Adventure)GameManagerBase.instance);


        gm.trophyPodiums.Add(this);

        // Stored before the white override so SetColor can put it back.
        storedColor = m.color;
        m.color = Color.white;
    }

    public void SetColor() {
        m.color = storedColor;
    }
}
