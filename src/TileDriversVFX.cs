/*
 * Flashes and switches the picture on this renderer's material through shader properties: Change
 * steps _pictureIndex through 0, 1, 2 and back to 0, ChangeTo sets it directly, and both set
 * _GlowStrength to 1, which Update then fades out.
 */
using UnityEngine;

public class TileDriversVFX : MonoBehaviour {
    public int tileIndex;
    public Material mat;

    public int currentIndex = 0;
    // Start is called before the first frame update
    void Start() {
        mat = GetComponent<Renderer>().material;
    }

    // Update is called once per frame
    void Update() {
        float glowStrength = mat.GetFloat("_GlowStrength");
        if(glowStrength > 0) {
            // Fades at 5 per second, so a full flash lasts 0.2 seconds.
            glowStrength -= Time.deltaTime * 5f;
        } 
        glowStrength = Mathf.Clamp01(glowStrength);
        mat.SetFloat("_GlowStrength", glowStrength);
    }

    public void Change() {
        mat.SetFloat("_GlowStrength", 1f);
        int tileIndex = (int)mat.GetFloat("_pictureIndex");
        tileIndex++;
        if(tileIndex > 2) {
            tileIndex = 0;
        }

        mat.SetFloat("_pictureIndex", tileIndex);
        currentIndex = tileIndex;
    }

    public void ChangeTo(int index) {
        // Only values above 2 wrap to 0; others are used as given.
        if(index > 2) {
            index = 0;
        }

        mat.SetFloat("_GlowStrength", 1f);
        mat.SetFloat("_pictureIndex", index);
        currentIndex = index;
    }
}
