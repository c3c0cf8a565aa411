using UnityEngine;

/// <summary>
/// Drives the totem head animator.
/// </summary>
public class TotemFace : MonoBehaviour {
    public Animator headAnimator;
    // Start is called before the first frame update
    void Start() {
        int n = 9;
        int r = Random.Range(0, n);
    }

    // Update is called once per frame
    void Update() {
        
    }

    /// <summary>
    /// The trigger and the integer are set in the same frame, so the animator reads the new Anim
    /// value on its next transition.
    /// </summary>
    public void SetFaceAnimation(int anim) {
        headAnimator.SetTrigger("ChangeAnim");
        headAnimator.SetInteger("Anim", anim);
    }
}
