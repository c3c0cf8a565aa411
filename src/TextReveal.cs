/*
 * Reveals a TextMeshPro text a few characters at a time by raising maxVisibleCharacters each
 * frame, with optional one-off pauses at chosen character counts. Call Reset, then
 * StartRevealCoroutine; the coroutine advances the count through UpdateText until revealDone is
 * set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;
public class TextReveal : MonoBehaviour {
    public TextMeshProUGUI tmp;

    /// <summary>
    /// Fractional so slow speeds still accumulate between frames; the shown count is this value
    /// rounded.
    /// </summary>
    public float charactersVisible = 0;

    public bool revealDone;
    /// <summary>
    /// Characters per second; at 10 and 60 frames per second each frame adds about 0.17.
    /// </summary>
    public float revealSpeed = 10f;

    /// <summary>
    /// Key is the rounded character count at which to pause, Value the pause in seconds.
    /// </summary>
    public List<IntFloatPair> delayTimes = new List<IntFloatPair>();
    [System.Serializable]
    public class IntFloatPair {
        public int Key;
        public float Value;
    }
    public void Awake() {
   
    }

    /// <summary>
    /// A pause is taken once, on the frame the rounded count first reaches its Key, even when a
    /// slow reveal speed keeps the count there for later frames.
    /// </summary>
    IEnumerator StartR() {
        int lastCount = -1;
        while (!revealDone) {
            int count = Mathf.RoundToInt(charactersVisible);
            foreach (IntFloatPair dt in delayTimes) {
                if (dt.Key == count && count != lastCount) {
                    yield return new WaitForSeconds(dt.Value);
                }
            }
            lastCount = count;

            UpdateText();
            yield return new WaitForEndOfFrame();
        }
    }

    public void UpdateText() {
        charactersVisible += revealSpeed * Time.deltaTime ;

        int totalVisibleCharachters = tmp.textInfo.characterCount;
        // Clamping to the laid-out character count ends the reveal and stops the coroutine loop.
        if (charactersVisible > totalVisibleCharachters) {
            charactersVisible = totalVisibleCharachters;
            revealDone = true;
        }

        tmp.maxVisibleCharacters = Mathf.RoundToInt(charactersVisible);
    }

    public void Reset() {
        charactersVisible = 0f;
        revealDone = false;
        tmp.maxVisibleCharacters = 0;
    }

    public void StartRevealCoroutine() {
        StartCoroutine(StartR());
    }
}
